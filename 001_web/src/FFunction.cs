/*
 * Static helpers for the site's ASP.NET pages: reading and writing one child element of a site XML
 * file, quote escaping for stored text, trimming and tag stripping, number extraction from text
 * and request values, time-based names, the password hash, client address lookup, file and folder
 * deletion under the site root, size labels and the admin pager. Most of them go through
 * HttpContext.Current, so they need a live request. On failure they write a short code such as
 * FF_A01 with the exception message and call Response.End, which stops the page instead of passing
 * the exception to the caller.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Xml;
using System.Text.RegularExpressions;

namespace Mimero
{
    public class FFunction
    {
        /// <summary>
        /// All members are static; the class carries no state.
        /// </summary>
        public FFunction()
        {

        }

        //------------------------------------------------------------------
        /// <summary>
        /// 读取站点XML文件中的节点：Root.Node
        /// </summary>
        public static string XMLRead(string mFile, string mNode)
        {
            string returnStr = "";
            try
            {
                // mNode must be two names joined by a dot, as "Site.Name": the first selects the
                // document's root element, the second its child. Without a dot nodeArray[1] throws
                // and the error page follows; parts after a second dot are ignored.
                string[] nodeArray = mNode.Split('.');
                XmlDocument xmldoc = new XmlDocument();
                // MapPath resolves mFile as a virtual path, relative to the current request unless
                // it starts with "~/" or "/".
                xmldoc.Load(HttpContext.Current.Server.MapPath(mFile));
                // A missing element makes SelectSingleNode return null, so the next call throws
                // and ends in the catch.
                returnStr = xmldoc.SelectSingleNode(nodeArray[0]).SelectSingleNode(nodeArray[1]).InnerText;
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("FF_A01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 修改站点XML文件中的节点：Root.Node
        /// </summary>
        public static void XMLUpdate(string mFile, string mNode, string mValue)
        {
            try
            {
                string[] nodeArray = mNode.Split('.');
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(HttpContext.Current.Server.MapPath(mFile));
                xmldoc.SelectSingleNode(nodeArray[0]).SelectSingleNode(nodeArray[1]).InnerText = mValue;
                // The whole document is written back to the same file; a missing element has
                // already thrown above, so this never adds one.
                xmldoc.Save(HttpContext.Current.Server.MapPath(mFile));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("FF_A02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 输入文本：去掉首尾空白，单引号存为&#39;
        /// </summary>
        public static string InputText(string mText)
        {
            if (mText == null)
            {
                return "";
            }
            // Trim runs first, so " it's " is stored as "it&#39;s"; OutputText turns it back.
            return mText.Trim().Replace("'", "&#39;");
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 输出文本：还原InputText存入的单引号
        /// </summary>
        public static string OutputText(string mText)
        {
            if (mText == null)
            {
                return "";
            }
            // Only this one entity is reversed; other entities and the trimmed whitespace stay as
            // stored.
            return mText.Replace("&#39;", "'");
        }
        //------------------------------------------------------------------
        public static string stringCut(string mText, int mLength)
        {
            // Null gives an empty string; the length counts UTF-16 characters, so ("abcdef", 3)
            // gives "abc". A negative mLength reaches Substring and throws.
            if (mText == null || mText.Length <= mLength)
            {
                return mText ?? "";
            }
            return mText.Substring(0, mLength);
        }
        //------------------------------------------------------------------
        public static string HTMLRemove(string mHtml)
        {
            // Everything from a "<" to the next ">" goes, so "a<b>c</b>" gives "ac"; a "<" with no
            // closing ">" is left, and entities are not decoded.
            return Regex.Replace(mHtml ?? "", "<[^>]*>", "");
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 取出文本中的第一个整数，没有则返回默认值
        /// </summary>
        public static int ExportNumber(string mText, int mDefault)
        {
            int returnInt = mDefault;
            // The match holds digits only, so "-5" yields 5 and "No.42a7" yields 42.
            Match m = Regex.Match(mText ?? "", @"\d+");
            // A digit run too long for int fails TryParse, which sets returnInt to 0, so the
            // default is put back here.
            if (m.Success && !int.TryParse(m.Value, out returnInt))
            {
                returnInt = mDefault;
            }
            return returnInt;
        }
        //------------------------------------------------------------------
        public static int RequestIsNumber(string mName)
        {
            int returnInt;
            // Request[...] looks in the query string, form, cookies and server variables in turn;
            // an absent or non-numeric value gives 0, so callers can't tell a real 0 from a
            // missing value.
            if (!int.TryParse(HttpContext.Current.Request[mName], out returnInt))
            {
                returnInt = 0;
            }
            return returnInt;
        }
        //------------------------------------------------------------------
        public static string GetDateName(DateTime mTime)
        {
            // Fourteen digits on a 24-hour clock; two times within the same second give the same
            // name.
            return mTime.ToString("yyyyMMddHHmmss");
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 按当前时间(毫秒)生成新文件名，保留原扩展名
        /// </summary>
        public static string GetDateName(string mFileName)
        {
            // Adds milliseconds; GetExtension keeps the dot and the case, so "a.JPG" ends in
            // ".JPG" and a name without an extension gets none. Two calls in the same millisecond
            // give the same name.
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(mFileName);
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 时间差(秒)
        /// </summary>
        public static int TimeDiffer(DateTime mTimeA, DateTime mTimeB)
        {
            // Positive when mTimeA is later; the cast cuts fractions of a second toward zero.
            return (int)(mTimeA - mTimeB).TotalSeconds;
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 密码加密，与安装程序的MD5相同
        /// </summary>
        public static string MD5(string mText)
        {
            string returnStr = "";
            try
            {
                // HashPasswordForStoringInConfigFile gives 32 uppercase hex digits; the second
                // call hashes that text, not the raw digest bytes.
                returnStr = FormsAuthentication.HashPasswordForStoringInConfigFile(mText, "md5");
                returnStr = FormsAuthentication.HashPasswordForStoringInConfigFile(returnStr, "md5");
                int[] insertAt = { 1, 3, 5, 7, 11, 13, 15, 17, 1, 7, 15, 21, 23, 25, 27, 29 };
                string insertChar = "FOXZUTON12356789";
                // Each insert lengthens the string, so later positions count in the already-grown
                // string; 16 inserts make a 48-character result. Positions, characters and order
                // must stay as they are or stored passwords no longer match.
                for (int i = 0; i < insertAt.Length; i++)
                {
                    returnStr = returnStr.Insert(insertAt[i], insertChar.Substring(i, 1));
                }
                returnStr = returnStr.ToUpper();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("FF_B01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        public static string GetClientIP()
        {
            string returnStr = "";
            try
            {
                // X-Forwarded-For comes first and is returned whole, so it can hold several
                // comma-separated addresses; REMOTE_ADDR and then UserHostAddress are used only
                // when it is empty.
                returnStr = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (returnStr == null || returnStr == String.Empty)
                {
                    returnStr = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                if (returnStr == null || returnStr == String.Empty)
                {
                    returnStr = HttpContext.Current.Request.UserHostAddress;
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("FF_B02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        public static void FileDelete(string mPath)
        {
            try
            {
                // Null or blank paths return quietly; a file that does not exist is not an error
                // either.
                if (mPath == null || mPath.Trim() == "")
                {
                    return;
                }
                string mFile = HttpContext.Current.Server.MapPath(mPath);
                if (File.Exists(mFile))
                {
                    File.Delete(mFile);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("FF_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        //------------------------------------------------------------------
        public static void FolderDelete(string mPath)
        {
            try
            {
                string mFolder = HttpContext.Current.Server.MapPath(mPath);
                if (Directory.Exists(mFolder))
                {
                    // true removes the folder with all its files and subfolders.
                    Directory.Delete(mFolder, true);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("FF_C02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        //------------------------------------------------------------------
        public static string FeileSizeFormat(double mBytes)
        {
            if (mBytes < 1024)
            {
                // Below 1024 the raw number is printed, so 512 gives "512 B"; above that "0.#"
                // keeps at most one decimal, so 1536 gives "1.5 KB". Everything from 1 MiB up is
                // shown in MB.
                return mBytes + " B";
            }
            if (mBytes < 1024 * 1024)
            {
                return (mBytes / 1024).ToString("0.#") + " KB";
            }
            return (mBytes / 1024 / 1024).ToString("0.#") + " MB";
        }
        //------------------------------------------------------------------
        /// <summary>
        /// 后台列表分页：上一页、页码、下一页，第x页/总y页
        /// </summary>
        public static string PageShow(string PageURL, int PageCount, int CurrentPage)
        {
            string returnStr = "";
            try
            {
                // Pages come in blocks of ten and h is the last page of the block holding
                // CurrentPage. With CurrentPage 13 and PageCount 15: h = 22/10*10 = 20, t = 11, h
                // is cut to 15, so links 11 to 15 are written with 13 as plain text.
                int h = ((CurrentPage + 9) / 10) * 10;
                int t = h - 9;
                // t drops below 1 only when CurrentPage is 0 or less; then h is at most 0 and no
                // page numbers are written.
                if (t < 1)
                {
                    t = 1;
                }
                if (h > PageCount)
                {
                    h = PageCount;
                }
                if (CurrentPage > 1)
                {
                    // "Page=" is appended directly, so PageURL must already end in "?" or "&", as
                    // "list.aspx?cat=2&".
                    returnStr = returnStr + "<a href=\"" + PageURL + "Page=" + (CurrentPage - 1) + "\">上一页</a>&nbsp;";
                }
                for (int i = t; i < h + 1; i++)
                {
                    if (i == CurrentPage)
                    {
                        returnStr = returnStr + "<span>" + i + "</span>&nbsp;";
                    }
                    else
                    {
                        returnStr = returnStr + "<a href=\"" + PageURL + "Page=" + i + "\">" + i + "</a>&nbsp;";
                    }
                }
                if (CurrentPage < PageCount)
                {
                    returnStr = returnStr + "<a href=\"" + PageURL + "Page=" + (CurrentPage + 1) + "\">下一页</a>";
                }
                returnStr = returnStr + "&nbsp;&nbsp;&nbsp;第" + CurrentPage + "页/总" + PageCount + "页";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("FF_D01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
    }
}
