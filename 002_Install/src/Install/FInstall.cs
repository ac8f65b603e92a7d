/*
 * Static helpers for the install pages. Step 2 calls SetupCheck and SetupCheckStr, which test
 * three config files and five folders for write access through FileCheck and FolderCheck. Step 3
 * stores a connection string in Session, and ExecuteSql reads it to run scripts from
 * /Install/sqlscript. Step 4 hashes the admin password with MD5, records the client address from
 * GetClientIP and streams a progress page. The progress methods work only in order: beginProgress,
 * then any number of setProgress calls, then finishProgress.
 */
using System;
using System.IO;
using System.Text;
using System.Web.Security;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Mimero.Install
{
    public class FInstall
    {
        public FInstall()
        {
        }

        /// <summary>
        /// Tests a file for read and write access by rewriting it. Returns false when the file is
        /// missing or when any step throws, and true otherwise.
        /// </summary>
        private static bool FileCheck(string filename)
        {
            // Path mapping runs outside the try, so a path that cannot be mapped escapes to the
            // calling check method's catch instead of returning false.
            filename = System.Web.HttpContext.Current.Server.MapPath(filename);
            bool result;
            try
            {
                if ((filename.IndexOf("systemfile.aspx") == -1) && (!System.IO.File.Exists(filename)))
                {
                    result = false;
                    return result;
                }
                // For any mapped path containing systemfile.aspx (matched case-sensitively), the
                // file is deleted instead of tested. The check passes either way, since
                // File.Delete does not throw for a missing file.
                if ((filename.IndexOf("systemfile.aspx") != -1))
                {
                    System.IO.File.Delete(filename);
                    result = true;
                    return result;
                }
                // The write test reads the whole file, appends one space and writes it back, so a
                // 100-character file becomes 101. Step 2 runs both SetupCheckStr and SetupCheck,
                // so each load of that page adds two spaces to every checked file.
                System.IO.StreamReader srr = new System.IO.StreamReader(filename);
                string str = srr.ReadToEnd();
                srr.Close();
                str = str + " ";
                System.IO.StreamWriter swr = new System.IO.StreamWriter(filename, false);
                swr.Write(str);
                swr.Close();
                result = true;
                return result;

            }
            catch
            {
                // Any exception, such as denied access or a locked file, becomes a failed check
                // rather than propagating.
                result = false;
            }
            return result;

        }
        /// <summary>
        /// Tests a folder by creating a.txt in it and then deleting it; the check passes only if
        /// both the create and the delete succeed.
        /// </summary>
        private static bool FolderCheck(string foldername)
        {
            string fname = System.Web.HttpContext.Current.Server.MapPath(foldername);
            bool result;
            try
            {
                //先写后删(文件夹中没有此文件)
                using (System.IO.FileStream fs = new System.IO.FileStream(fname + "/a.txt", System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
                {
                    fs.Close();
                }
                // FileMode.Create truncates an existing a.txt, so any file of that name already in
                // a checked folder is removed by this check.
                if (System.IO.File.Exists(fname + "/a.txt"))
                {
                    System.IO.File.Delete(fname + "/a.txt");
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;

            }
            catch
            {
                result = false;
            }
            return result;

        }
    


        /// <summary>
        /// Runs the same eight checks as SetupCheckStr, in the same order. Returns true when at
        /// least one fails and false when all pass. Every check runs even after a failure, so all
        /// their side effects still happen.
        /// </summary>
        public static bool SetupCheck()
        {
            bool result = false;
            try
            {
                //基本配置文件
                if (!FileCheck("/Mimero.config"))
                {
                    result = true;
                }
                if (!FileCheck("/xml/Config.xml"))
                {
                    result = true;
                }
                if (!FileCheck("/Web.config"))
                {
                    result = true;
                }
                if (!FolderCheck("/"))
                {
                    result = true;
                }
                if (!FolderCheck("/bin/"))
                {
                    result = true;
                }

                if (!FolderCheck("/Install/"))
                {
                    result = true;
                }
                if (!FolderCheck("/Template/"))
                {
                    result = true;
                }
                if (!FolderCheck("/UploadFile/"))
                {
                    result = true;
                }

            }
            catch (Exception ex)
            {
                // Only errors outside the inner try blocks, such as an unmappable path, reach this
                // catch. Response.End stops the request, so the return below is not reached.
                System.Web.HttpContext.Current.Response.Write("[FI_A03]:<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return result;

        }
        /// <summary>
        /// Runs the checks again to build an HTML table with one row per check, each with an ok or
        /// error icon and a message; it shares no result with SetupCheck.
        /// </summary>
        public static string SetupCheckStr()
        {
            string result = "";
            try
            {
                result = result + "<table cellSpacing='0' cellPadding='0' width='100%' align='center' border='0'  style='font-size:12px'>";
                if (!FileCheck("/Mimero.config"))
                {
                    result = result + ("<tr style=\"height:25px\"><td width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Mimero.config 不可写或没有放置正确!</strong></td></tr>");
                }
                else
                {
                    result = result + ("<tr style=\"height:25px\"><td width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Mimero.config 验证通过!</strong></td></tr>");
                }
                if (!FileCheck("/xml/Config.xml"))
                {
                    result = result + ("<tr style=\"height:25px\"><td width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Config.xml 不可写或没有放置正确!</strong></td></tr>");
                }
                else
                {
                    result = result + ("<tr style=\"height:25px\"><td width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Config.xml 验证通过!</strong></td></tr>");
                }
                if (!FileCheck("/Web.config"))
                {
                    result = result + ("<tr style=\"height:25px\"><td width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Web.config 不可写或没有放置正确!</strong></td></tr>");
                }
                else
                {
                    result = result + ("<tr style=\"height:25px\"><td width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Web.config 验证通过!</strong></td></tr>");
                }
                if (!FolderCheck("/"))
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;安装 目录没有写入和删除权限!</strong></td></tr>");
                }
                else
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 安装 目录权限验证通过!</strong></td></tr>");
                }

                if (!FolderCheck("/bin/"))
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;bin 目录没有写入和删除权限!</strong></td></tr>");
                }
                else
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 bin 目录权限验证通过!</strong></td></tr>");
                }
                if (!FolderCheck("/Install/"))
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Install 目录没有写入和删除权限!</strong></td></tr>");
                }
                else
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Install 目录权限验证通过!</strong></td></tr>");
                }
                if (!FolderCheck("/Template/"))
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;Template 目录没有写入和删除权限!</strong></td></tr>");
                }
                else
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 Template 目录权限验证通过!</strong></td></tr>");
                }
                if (!FolderCheck("/UploadFile/"))
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/error.gif' ></td><td  width='95%'><strong>&nbsp;UploadFile 目录没有写入和删除权限!</strong></td></tr>");
                }
                else
                {
                    result = result + ("<tr style=\"height:25px\"><td  width='5%'><img src='images/ok.gif' ></td><td  width='95%'><strong>&nbsp;对 UploadFile 目录权限验证通过!</strong></td></tr>");
                }
                result = result + "</table>";
            }
            catch (Exception ex)
            {
                System.Web.HttpContext.Current.Response.Write("[FI_A04]:<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return result;

        }

        /// <summary>
        /// Reads one script from /Install/sqlscript as UTF-8 and runs it as a single command on the
        /// connection string that step 3 stored in Session. It catches nothing, so script and
        /// connection errors go to the caller.
        /// </summary>
        public static void ExecuteSql(string mFilePath)
        {
            string SqlText;
            using (StreamReader sr = new StreamReader(System.Web.HttpContext.Current.Server.MapPath("/Install/sqlscript/" + mFilePath), System.Text.Encoding.UTF8))
            {
                SqlText = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
            }
            // Throws a NullReferenceException if the session holds no ConnectionString, for
            // example when step 3 was skipped or the session expired.
            SqlConnection myconnection = new SqlConnection(System.Web.HttpContext.Current.Session["ConnectionString"].ToString());
            myconnection.Open();
            SqlCommand mycommand = new SqlCommand(SqlText, myconnection);
            // The whole file goes to the server as one batch, so it cannot contain GO separator
            // lines, which are a client-tool convention and not T-SQL.
            mycommand.ExecuteNonQuery();
            myconnection.Close();
            myconnection.Dispose();

        }
        /// <summary>
        /// 获得客户端IP
        /// </summary>
        /// <returns></returns>
        public static string GetClientIP()
        {
            string result = "";
            try
            {
                // Tries the X-Forwarded-For header first, then REMOTE_ADDR, then UserHostAddress.
                // A forwarded header can hold several comma-separated addresses and is returned
                // unchanged.
                result = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (result == null || result == String.Empty)
                {
                    result = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                if (result == null || result == String.Empty)
                {
                    result = System.Web.HttpContext.Current.Request.UserHostAddress;
                }

            }
            catch (Exception ex)
            {
                System.Web.HttpContext.Current.Response.Write("FI_D01:<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return result;
        }

        /// <summary>
        /// Hashes with MD5 twice, the second time over the hex text of the first, then inserts
        /// fixed characters at fixed positions. Step 4 stores the output as the administrator
        /// password, so any change here changes that stored value.
        /// </summary>
        public static string MD5(string md5content)
        {
            string result = "";
            try
            {
                result = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(md5content, "md5");
                result = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(result, "md5");
                // Each Insert shifts the characters after it, so every index refers to the string
                // as already modified; these eight inserts grow the 32-character digest to 40.
                result = result.Insert(1, "F");
                result = result.Insert(3, "O");
                result = result.Insert(5, "X");
                result = result.Insert(7, "Z");
                result = result.Insert(11, "U");
                result = result.Insert(13, "T");
                result = result.Insert(15, "O");
                result = result.Insert(17, "N");

                // This second group works on the 40-character string and leaves 48 characters;
                // changing any position or the order of the inserts changes every result.
                result = result.Insert(1, "1");
                result = result.Insert(7, "2");
                result = result.Insert(15, "3");
                result = result.Insert(21, "5");
                result = result.Insert(23, "6");
                result = result.Insert(25, "7");
                result = result.Insert(27, "8");
                result = result.Insert(29, "9");
                result = result.ToUpper();
            }
            catch (Exception ex)
            {
                System.Web.HttpContext.Current.Response.Write("FI_D02<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
            return result;
        }
        /// <summary>
        /// Loads /Install/ProgressBar.htm as UTF-8; any read error yields an empty string, and
        /// beginProgress then writes nothing.
        /// </summary>
        private static string ProgressRead()
        {
            string result = "";
            try
            {
                System.IO.StreamReader sr = null;
                sr = new StreamReader(System.Web.HttpContext.Current.Server.MapPath("/Install/ProgressBar.htm"), System.Text.Encoding.GetEncoding("utf-8"));
                result = sr.ReadToEnd();
                sr.Close();

            }
            catch
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// Writes the progress page and flushes it, so the browser shows the page while the long
        /// install work continues in the same request.
        /// </summary>
        public static void beginProgress()
        {
            string strNR = ProgressRead();
            System.Web.HttpContext.Current.Response.Write(strNR);
            System.Web.HttpContext.Current.Response.Flush();
        }

        /// <summary>
        /// Emits a call to SetPorgressBar, spelled as the page uses it, passing the percent and
        /// message as single-quoted JavaScript strings. The flush sends each update to the browser
        /// at once.
        /// </summary>
        public static void setProgress(string percent, string tipsStr)
        {
            string strNR = "<script>SetPorgressBar('" + percent.ToString() + "','" + tipsStr + "'); </script>";
            System.Web.HttpContext.Current.Response.Write(strNR);
            System.Web.HttpContext.Current.Response.Flush();
        }

        /// <summary>
        /// Emits the SetCompleted call with the return URL as the last output of the progress
        /// sequence.
        /// </summary>
        public static void finishProgress(string returnURL)
        {
            string strNR = "<script>SetCompleted('" + returnURL + "');</script>";
            System.Web.HttpContext.Current.Response.Write(strNR);
            System.Web.HttpContext.Current.Response.Flush();
        }

    }
}
