/*
 * Generates static HTML files by filling site templates with rows from the blog's SQL Server
 * tables and values from /xml/Config.xml, then writing the results under the web root. The public
 * Html* methods each read one template from /Template, expand its block tags, replace the
 * page-level placeholders, resolve the {blog:export(...)} conditionals last, and write the file
 * through HtmlCreate. Block tags ({blog:loop}, {blog:about}, {blog:category}, {blog:comment},
 * {blog:list}, {blog:index}) repeat their inner body once per selected row, filling each copy
 * through DiaryReplace, CategoryReplace or CommentReplace. No static state is kept; everything
 * goes through HttpContext.Current, so a live request is required. Most helpers catch their own
 * exceptions, write a short code plus the message to the response and end it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Mimero.Blog;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;

namespace Mimero.Blog
{
    /// <summary>
    /// Every member is static and no field exists, so an instance carries nothing; callers use the
    /// static Html* entry points directly.
    /// </summary>
    public class FCreate
    {
        public FCreate()
        { }


        /// <summary>
        /// Loads a template file from an application-relative path as UTF-8 text, returning the
        /// preset fallback text assigned below when the file is missing or unreadable, so a bad
        /// template yields a page containing that text rather than an exception.
        /// </summary>
        private static string HtmlRead(string HtmlPath)
        {

            // Left unchanged when any step in the try block throws, because the empty catch
            // swallows the error.
            string tempStr = "模板不存在!";

            try
            {
                StreamReader sr = null;
                // MapPath resolves the virtual path against the current request's application, so
                // this only works inside an HTTP request.
                sr = new StreamReader(HttpContext.Current.Server.MapPath(HtmlPath), Encoding.GetEncoding("utf-8"));
                tempStr = sr.ReadToEnd();
                sr.Close();
                // Removing "\n" is what lets the block-tag regexes match across lines: they use
                // ".*?" without Singleline, and in .NET "." matches every character except "\n".
                // Any "\r" characters stay in the text, which "." does match.
                tempStr = tempStr.Replace("\n", "");
            }
            catch
            {

            }
            return tempStr;
        }

        /// <summary>
        /// Writes generated HTML to dirHtml + fileHtml under the web root, creating the directory
        /// first. An existing file is overwritten, not appended to.
        /// </summary>
        private static void HtmlCreate(string strHtml, string dirHtml, string fileHtml)
        {
            // The directory check and creation sit outside the try block, so a failure there
            // reaches the caller instead of being written to the response.
            if (!Directory.Exists(HttpContext.Current.Server.MapPath(dirHtml)))
            {
                Directory.CreateDirectory(HttpContext.Current.Server.MapPath(dirHtml));
            }
            try
            {
                StreamWriter sw = null;
                // The file name is appended straight onto the mapped directory string, so the
                // result is only inside that directory when the string ends in a separator;
                // HtmlDiary and HtmlCategory build directories ending in "/".
                sw = new StreamWriter(HttpContext.Current.Server.MapPath(dirHtml) + fileHtml, false, Encoding.GetEncoding("utf-8"));
                sw.Write(strHtml);
                sw.Flush();
                sw.Close();
            }
            catch (Exception e)
            {
                // A write failure is reported in the response, and the request ends there.
                HttpContext.Current.Response.Write(e.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Builds the pager links (previous, a window of up to ten page numbers, next, and a
        /// page-count summary) and swaps them in for {blog:page} in the given HTML; the links are
        /// PageURL followed by index.htm for page 1 and index_N.htm for page N.
        /// </summary>
        private static string ReplacePage(string strHtml, string PageURL, int PageCount, int CurrentPage)
        {
            string returnString = "";
            try
            {
                string strPage = "";
                // Rounds CurrentPage up to the next multiple of ten to find the window's last
                // page: CurrentPage 13 gives (13+9)/10*10 = 20, so the window is 11..20;
                // CurrentPage 10 gives 19/10*10 = 10, window 1..10.
                int LoopEnd = (CurrentPage + 9) / 10 * 10;
                int LoopStart = LoopEnd - 9;

                if (LoopStart < 1)
                {
                    LoopStart = 1;
                }

                // Trims the window to the real page count: with PageCount 14 and CurrentPage 13
                // the window becomes 11..14.
                if (LoopEnd > PageCount)
                {
                    LoopEnd = PageCount;
                }

                // Page 2's previous link points to index.htm because the first page is never named
                // index_1.htm.
                if (CurrentPage > 1)
                {
                    if (CurrentPage == 2)
                    {
                        strPage = strPage + "<a href=\"" + PageURL + "index.htm\">上一页</a>&nbsp;";
                    }
                    else
                    {
                        strPage = strPage + "<a href=\"" + PageURL + "index_" + (CurrentPage - 1) + ".htm\">上一页</a>&nbsp;";
                    }
                }
                // The current page is shown as a plain span, not a link; every other page in the
                // window links to its file, again using index.htm for page 1.
                for (int i = LoopStart; i < (LoopEnd + 1); i++)
                {
                    if (i == 1)
                    {
                        if (i == CurrentPage)
                        {
                            strPage = strPage + "<span>" + i.ToString() + "</span>&nbsp;";
                        }
                        else
                        {
                            strPage = strPage + "<a href=\"" + PageURL + "index.htm\">" + i.ToString() + "</a>&nbsp;";
                        }
                    }
                    else
                    {
                        if (i == CurrentPage)
                        {
                            strPage = strPage + "<span>" + i.ToString() + "</span>&nbsp;";
                        }
                        else
                        {
                            strPage = strPage + "<a href=\"" + PageURL + "index_" + i.ToString() + ".htm\">" + i.ToString() + "</a>&nbsp;";
                        }
                    }
                }
                // The next link appears only before the last page, so the last page shows only
                // previous and numbered links.
                if (CurrentPage < PageCount)
                {
                    strPage = strPage + "<a href=\"" + PageURL + "index_" + (CurrentPage + 1) + ".htm\">下一页</a>";
                }
                strPage = strPage + "&nbsp;&nbsp;&nbsp;第" + CurrentPage + "页/总" + PageCount + "页";
                // Returns "" if anything above threw, since returnString is only set on success.
                returnString = strHtml.Replace("{blog:page}", strPage);
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_A03<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        /// <summary>
        /// Fills the site-wide name, keywords and description placeholders from /xml/Config.xml;
        /// the file is read once per key, three times per call.
        /// </summary>
        private static string BlogReplace(string strHtml)
        {
            string returnString = "";
            try
            {
                strHtml = strHtml.Replace("{blog:name}", FFunction.XMLRead("/xml/Config.xml", "BlogInfo.BlogName"));
                strHtml = strHtml.Replace("{blog:keywords}", FFunction.XMLRead("/xml/Config.xml", "BlogInfo.Keywords"));
                strHtml = strHtml.Replace("{blog:description}", FFunction.XMLRead("/xml/Config.xml", "BlogInfo.Description"));
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_B01<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            // Returns strHtml even after an exception, with whatever replacements completed before
            // the failure.
            returnString = strHtml;
            return returnString;
        }


        /// <summary>
        /// Fills the {page:*} placeholders from the Mimero_Page row with the given ID; title and
        /// content go through OutputText, while the link is inserted as stored.
        /// </summary>
        private static string PageReplace(string strHtml, int mPageID)
        {
            string returnString = "";
            try
            {
                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Page] where [PageID]=" + mPageID + "", null);
                // A while loop over rows for one ID: after the first row no {page:*} placeholder
                // is left, so any later row changes nothing. With no row, the placeholders stay in
                // the output.
                while (mSDR.Read())
                {
                    strHtml = strHtml.Replace("{page:title}", FFunction.OutputText(mSDR["Title"].ToString()));
                    strHtml = strHtml.Replace("{page:content}", FFunction.OutputText(mSDR["Content"].ToString()));
                    strHtml = strHtml.Replace("{page:link}", mSDR["VisitURL"].ToString());
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_B02<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            returnString = strHtml;
            return returnString;
        }

        /// <summary>
        /// Fills {category:id}, {category:name} and {category:link} from one Mimero_Category row;
        /// if the ID has no row the placeholders are left untouched for a later pass or the final
        /// file.
        /// </summary>
        private static string CategoryReplace(string strHtml, int mCategoryID)
        {
            string returnString = "";
            try
            {
                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Category] where [CategoryID]=" + mCategoryID + "", null);

                if (mSDR.Read())
                {
                    strHtml = strHtml.Replace("{category:id}", mSDR["CategoryID"].ToString());
                    strHtml = strHtml.Replace("{category:name}", FFunction.OutputText(mSDR["CategoryName"].ToString()));
                    strHtml = strHtml.Replace("{category:link}", mSDR["VisitURL"].ToString());

                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_B03<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            returnString = strHtml;
            return returnString;
        }

        /// <summary>
        /// Fills every {diary:*} placeholder from one Mimero_Diary row, with title, intro, content
        /// and tag passed through OutputText and pic and link inserted as stored. Block expanders
        /// call it once per listed diary; HtmlDiary calls it once for the page's own diary.
        /// </summary>
        private static string DiaryReplace(string strHtml, int mDiaryID, int TitleLen)
        {
            string returnString = "";
            try
            {
                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Diary] where [DiaryID]=" + mDiaryID + "", null);

                if (mSDR.Read())
                {
                    strHtml = strHtml.Replace("{diary:id}", mSDR["DiaryID"].ToString());
                    // TitleLen 0 keeps the whole title; any other value is handed to stringCut
                    // with the already-processed title, so lists can shorten titles while the
                    // article page passes 0.
                    if (TitleLen == 0)
                    {
                        strHtml = strHtml.Replace("{diary:title}", FFunction.OutputText(mSDR["Title"].ToString()));
                    }
                    else
                    {
                        strHtml = strHtml.Replace("{diary:title}", FFunction.stringCut(FFunction.OutputText(mSDR["Title"].ToString()), TitleLen));
                    }
                    strHtml = strHtml.Replace("{diary:pic}", mSDR["DiaryPic"].ToString());
                    strHtml = strHtml.Replace("{diary:intro}", FFunction.OutputText(mSDR["Intro"].ToString()));
                    strHtml = strHtml.Replace("{diary:content}", FFunction.OutputText(mSDR["Content"].ToString()));
                    strHtml = strHtml.Replace("{diary:tag}", FFunction.OutputText(mSDR["KeyTag"].ToString()));
                    // "G" and "d" formatting follow the current thread culture, so the rendered
                    // time and date text depends on the server's culture settings.
                    strHtml = strHtml.Replace("{diary:time}", string.Format("{0:G}", Convert.ToDateTime(mSDR["AddTime"].ToString())));
                    strHtml = strHtml.Replace("{diary:date}", string.Format("{0:d}", Convert.ToDateTime(mSDR["AddTime"].ToString())));
                    strHtml = strHtml.Replace("{diary:link}", mSDR["VisitURL"].ToString());
                    strHtml = strHtml.Replace("{diary:comment}", "<script type=\"text/javascript\" src=\"/common/Diary_CommentNum.aspx?ID=" + mSDR["DiaryID"].ToString() + "\"></script>");
                    // "{diary:point}" is not a substring of "{diary:point_tj}" (the next character
                    // differs), so this replacement leaves the _tj variant for the following line.
                    strHtml = strHtml.Replace("{diary:point}", "<script type=\"text/javascript\" src=\"/common/Diary_ViewNum.aspx?ID=" + mSDR["DiaryID"].ToString() + "\"></script>");
                    // The _tj variant passes tj=true to the view-count script; HtmlDiary rewrites
                    // {diary:point} to this form on the article page itself.
                    strHtml = strHtml.Replace("{diary:point_tj}", "<script type=\"text/javascript\" src=\"/common/Diary_ViewNum.aspx?ID=" + mSDR["DiaryID"].ToString() + "&tj=true\"></script>");
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_B04<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            returnString = strHtml;
            return returnString;
        }

        /// <summary>
        /// Fills the {comment:*} placeholders from one Mimero_Comment row; nickname and content go
        /// through OutputText and the time and date use the same culture-dependent formats as
        /// DiaryReplace.
        /// </summary>
        private static string CommentReplace(string strHtml, int mCommentID)
        {
            string returnString = "";
            try
            {
                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Comment] where [CommentID]=" + mCommentID + "", null);

                if (mSDR.Read())
                {
                    strHtml = strHtml.Replace("{comment:nickname}", FFunction.OutputText(mSDR["Nickname"].ToString()));
                    strHtml = strHtml.Replace("{comment:content}", FFunction.OutputText(mSDR["Content"].ToString()));
                    strHtml = strHtml.Replace("{comment:time}", string.Format("{0:G}", Convert.ToDateTime(mSDR["AddTime"].ToString())));
                    strHtml = strHtml.Replace("{comment:date}", string.Format("{0:d}", Convert.ToDateTime(mSDR["AddTime"].ToString())));
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_B05<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            returnString = strHtml;
            return returnString;
        }

        /// <summary>
        /// Returns only the fixed no-comments message, with no template involved; FcommentReplace
        /// emits it in place of the whole comment block when a diary has no comments.
        /// </summary>
        private static string CommentReplace()
        {
            string returnString = "";
            try
            {
                returnString = "还没有人发表评论&nbsp;&nbsp;来坐第一个沙发吧";
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_B05<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        /// <summary>
        /// Builds the comment-entry form for one diary and puts it in place of {blog:commentform};
        /// returnURL is written into a hidden field so the posted form carries the page's own path.
        /// </summary>
        private static string CommentFormReplace(string strHtml, int mDiaryID, string returnURL)
        {
            string returnString = "";
            try
            {
                string outString = "";
                // Loads /js/comment.js, which must define check_comment used by the submit button
                // below.
                outString = outString + "<script type=\"text/javascript\" src=\"/js/comment.js\"></script>\n";
                outString = outString + "<table width=\"99%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" style=\"font-size:12px;\">\n";
                // The form posts to CommentSave.aspx with the diary ID in the query string, so the
                // target knows which diary the comment belongs to.
                outString = outString + "<form id=\"comment_form\" name=\"comment_form\" method=\"post\" action=\"/common/CommentSave.aspx?id=" + mDiaryID + "\">\n";
                outString = outString + "<tr>\n";
                outString = outString + "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;昵称：</td>\n";
                outString = outString + "<td><input name=\"comment_nickname\" type=\"text\" id=\"comment_nickname\" size=\"28\" /></td>\n";
                outString = outString + "</tr>\n";
                outString = outString + "<tr>\n";
                outString = outString + "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;邮箱：</td>\n";
                outString = outString + "<td><input name=\"comment_email\" type=\"text\" id=\"comment_email\" size=\"28\" maxlength=\"64\" /></td>\n";
                outString = outString + "</tr>\n";
                outString = outString + "<tr>\n";
                outString = outString + "<td width=\"100\" height=\"55\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;评论：</td>\n";
                // returnURL goes into the value attribute exactly as given; HtmlDiary passes the
                // generated page path, e.g. "/dir/2/name12.htm".
                outString = outString + "<td><textarea name=\"comment_content\" id=\"comment_content\" cols=\"35\" rows=\"5\" title=\"200个字以内\"></textarea><input name=\"returnURL\" type=\"hidden\" id=\"returnURL\" value=\"" + returnURL + "\" /></td>\n";
                outString = outString + "</tr>\n";
                outString = outString + "<tr>\n";
                outString = outString + "<td width=\"100\" height=\"28\" align=\"right\"><span style=\"color:#FF0000\">*</span>&nbsp;验&nbsp;证&nbsp;码：</td>\n";
                // The image source ends with "?", and clicking appends Math.random() to it, so
                // each click requests a new URL and the browser fetches a fresh code image instead
                // of a cached one.
                outString = outString + "<td><input name=\"comment_code\" type=\"text\" id=\"comment_code\" size=\"10\" />&nbsp;<img src=\"/common/SecurityCode.aspx?\"  Style=\"cursor : pointer;\" title=\"给我换一个\" onclick=\"this.src+=Math.random()\" align=\"absmiddle\" /></td>\n";
                outString = outString + "</tr>\n";
                outString = outString + "<tr>\n";
                outString = outString + "<td height=\"38\">&nbsp;</td>\n";
                // Returning the result of check_comment lets that script cancel submission by
                // returning false.
                outString = outString + "<td><input type=\"submit\" name=\"button\" id=\"button\" value=\"提交评论\"  onclick=\"return check_comment();\"  /></td>\n";
                outString = outString + "</tr>\n";
                outString = outString + "</form>\n";
                outString = outString + "</table>\n";
                // If building the form threw, returnString stays "" and the caller receives an
                // empty page body.
                strHtml = strHtml.Replace("{blog:commentform}", outString);
                returnString = strHtml;
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_B06<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        #region 标签过程

        //标签循环
        private static string blog_loop(string returnStr)
        {
            // Expands every {blog:loop(...)}...{/blog:loop} block in the template into a list of
            // the newest or top-ranked diaries, one filled copy of the block body per row.
            try
            {
                // The lazy ".*?" ends each match at the first closing tag, so a loop block nested
                // inside another loop block would close at the inner tag.
                string patternTable = @"\{blog:loop\(.*?\{\/blog:loop\}";
                MatchCollection mc = Regex.Matches(returnStr, patternTable);
                foreach (Match m in mc)
                {
                    // String.Replace swaps every identical copy at once; when the template holds
                    // the same block twice, the second match finds nothing left to replace and its
                    // query result is simply not used.
                    returnStr = returnStr.Replace(m.ToString(), FloopReplace(m.ToString()));
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C01<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        /// <summary>
        /// Turns one matched loop block into HTML: reads up to three parameters (count, title
        /// length, order type) from the parentheses, then repeats the body for each selected diary.
        /// </summary>
        private static string FloopReplace(string TagStr)
        {
            string returnString = "";

            try
            {
                string strParameter = "";
                string strOut = "";
                // "{blog:loop(" is eleven characters, so "(" sits at index 10 and IndexOf(")") -
                // 11 is exactly the text length between the parentheses: for
                // "{blog:loop(5,20,1)}..." the ")" is at 17, giving Substring(11, 6) = "5,20,1".
                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 11).Trim();
                string[] Parameter = strParameter.Split(',');
                // The count goes through ExportNumber, which is handed 5 as its second argument;
                // title length and order type get 0 the same way.
                int num = FFunction.ExportNumber(Parameter[0].ToString(), 5);
                int TitleLength = 0;
                if (Parameter.Length > 1)
                {
                    TitleLength = FFunction.ExportNumber(Parameter[1].ToString(), 0);
                }
                // DiaryID is the last sort key in every ordering, so rows tied on the main key
                // always come out in a fixed order.
                string strOrder = " [AddTime] DESC,[DiaryID] DESC";
                if (Parameter.Length > 2)
                {
                    int orderType = FFunction.ExportNumber(Parameter[2].ToString(), 0);
                    // Order type 1 puts IsTop rows first, 2 sorts by ViewNum, 3 by CommentNum; any
                    // other value keeps the newest-first order.
                    switch (orderType)
                    {
                        case 1:
                            strOrder = " [IsTop] DESC,[AddTime] DESC,[DiaryID] DESC";
                            break;
                        case 2:
                            strOrder = " [ViewNum] DESC,[DiaryID] DESC";
                            break;
                        case 3:
                            strOrder = " [CommentNum] DESC,[DiaryID] DESC";
                            break;
                    }
                }
                // +2 skips both ")" and "}", so the parameter list must be closed with ")}" for
                // the body to start at the right character.
                strOut = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/blog:loop}", "");

                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select top " + num + " * from [Mimero_Diary] order by" + strOrder + "", null);

                while (mSDR.Read())
                {
                    // Every row triggers two more queries, DiaryReplace by DiaryID and
                    // CategoryReplace by that row's CategoryID, so a list of N diaries costs 2N
                    // extra database round trips.
                    string outString = DiaryReplace(strOut, Convert.ToInt32(mSDR["DiaryID"].ToString()), TitleLength);
                    outString = CategoryReplace(outString, Convert.ToInt32(mSDR["CategoryID"].ToString()));
                    returnString = returnString + outString;
                }
                mSDR.Close();
                mSDR.Dispose();

            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C01<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        //标签相关日志
        private static string blog_about(string returnStr, int mDiaryID)
        {
            // Expands each {blog:about(...)}...{/blog:about} block into a list of diaries related
            // to mDiaryID by shared tags, using the same lazy-match and replace-all behaviour as
            // blog_loop.
            try
            {
                string patternTable = @"\{blog:about\(.*?\{\/blog:about\}";
                MatchCollection mc = Regex.Matches(returnStr, patternTable);
                foreach (Match m in mc)
                {
                    returnStr = returnStr.Replace(m.ToString(), FaboutReplace(m.ToString(), mDiaryID));
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C02<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        /// <summary>
        /// Builds the related-diaries list: finds other diaries whose Title or KeyTag contains any
        /// of this diary's tags, then fills the block body once per match.
        /// </summary>
        private static string FaboutReplace(string TagStr, int mDiaryID)
        {
            string returnString = "";

            try
            {
                string strWhere = "";
                List<SqlParameter> tagParameters = new List<SqlParameter>();
                // A NULL KeyTag cannot be cast to string and throws, landing in the catch below,
                // so that diary gets no related list.
                string strKeyTag = (string)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [KeyTag] from [Mimero_Diary] where [DiaryID]=" + mDiaryID + "", null);
                // Full-width commas are turned into ASCII commas so tags typed with either
                // separator split the same way.
                strKeyTag = strKeyTag.Trim().Replace("，", ",");
                // With an empty tag string no tag filter is added, and the query below returns any
                // other diaries in the chosen order.
                if (string.Compare("", strKeyTag) != 0)
                {
                    string[] KeyTags = strKeyTag.Split(',');
                    for (int j = 0; j < KeyTags.Length; j++)
                    {
                        string tagName = "@Tag" + j;
                        if (j == 0)
                        {
                            // For tags "a,b" the finished filter reads " and (  ([Title] like
                            // @Tag0) or ([KeyTag] like @Tag0)  or ([Title] like @Tag1) or
                            // ([KeyTag] like @Tag1)  )", with @Tag0 = "%a%" and @Tag1 = "%b%".
                            strWhere = strWhere + " ([Title] like " + tagName + ") or ([KeyTag] like " + tagName + ") ";
                        }
                        else
                        {
                            strWhere = strWhere + " or ([Title] like " + tagName + ") or ([KeyTag] like " + tagName + ") ";
                        }
                        // Tag values travel as SQL parameters rather than as text in the query.
                        // Split pieces are not trimmed, so "a, b" searches for " b" with its
                        // leading space.
                        tagParameters.Add(new SqlParameter(tagName, "%" + KeyTags[j].ToString() + "%"));
                    }
                    strWhere = " and ( " + strWhere + " )";
                }

                string strParameter = "";
                string strOut = "";
                // "{blog:about(" is twelve characters, hence the 12 in the length arithmetic;
                // parameters follow the same count, title length, order type scheme as loop
                // blocks, with 4 given as the count argument.
                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 12).Trim();
                string[] Parameter = strParameter.Split(',');
                int num = FFunction.ExportNumber(Parameter[0].ToString(), 4);
                int TitleLength = 0;
                if (Parameter.Length > 1)
                {
                    TitleLength = FFunction.ExportNumber(Parameter[1].ToString(), 0);
                }
                string strOrder = " [AddTime] DESC,[DiaryID] DESC";
                if (Parameter.Length > 2)
                {
                    int orderType = FFunction.ExportNumber(Parameter[2].ToString(), 0);
                    switch (orderType)
                    {
                        case 1:
                            strOrder = " [IsTop] DESC,[AddTime] DESC,[DiaryID] DESC";
                            break;
                        case 2:
                            strOrder = " [ViewNum] DESC,[DiaryID] DESC";
                            break;
                        case 3:
                            strOrder = " [CommentNum] DESC,[DiaryID] DESC";
                            break;
                    }
                }
                strOut = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/blog:about}", "");

                // [DiaryID]<>mDiaryID keeps the diary itself out of its own related list.
                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select top " + num + " * from [Mimero_Diary] where [DiaryID]<>" + mDiaryID + strWhere + " order by" + strOrder + "", tagParameters.ToArray());

                while (mSDR.Read())
                {
                    string outString = DiaryReplace(strOut, Convert.ToInt32(mSDR["DiaryID"].ToString()), TitleLength);
                    outString = CategoryReplace(outString, Convert.ToInt32(mSDR["CategoryID"].ToString()));
                    returnString = returnString + outString;
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C02<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        //标签栏目
        private static string blog_category(string returnStr)
        {
            // Expands each {blog:category(...)}...{/blog:category} block into one copy of its body
            // per category.
            try
            {
                string patternTable = @"\{blog:category\(.*?\{\/blog:category\}";
                MatchCollection mc = Regex.Matches(returnStr, patternTable);
                foreach (Match m in mc)
                {
                    returnStr = returnStr.Replace(m.ToString(), FcategoryReplace(m.ToString()));
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C03<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        /// <summary>
        /// Repeats the block body for every row of Mimero_Category, filling each copy with
        /// CategoryReplace.
        /// </summary>
        private static string FcategoryReplace(string TagStr)
        {
            string returnString = "";

            try
            {
                string strParameter = "";
                string strOut = "";
                // "{blog:category(" is fifteen characters, hence the 15; the body then starts two
                // characters after the first ")".
                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 15).Trim();
                strOut = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/blog:category}", "");

                // No TOP limit: every category is listed, ordered by OrderID and then CategoryID.
                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select  * from [Mimero_Category] order by [OrderID],[CategoryID]", null);
                while (mSDR.Read())
                {
                    // CategoryReplace queries the same row again by ID, so each category costs one
                    // more round trip.
                    string outString = CategoryReplace(strOut, Convert.ToInt32(mSDR["CategoryID"].ToString()));
                    returnString = returnString + outString;
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C03<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        //标签评论
        private static string blog_comment(string returnStr, int mDiaryID)
        {
            // Expands each {blog:comment(...)}...{/blog:comment} block into the latest comments on
            // mDiaryID.
            try
            {
                string patternTable = @"\{blog:comment\(.*?\{\/blog:comment\}";
                MatchCollection mc = Regex.Matches(returnStr, patternTable);
                foreach (Match m in mc)
                {
                    returnStr = returnStr.Replace(m.ToString(), FcommentReplace(m.ToString(), mDiaryID));
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C04<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        /// <summary>
        /// Fills the comment block for one diary, or returns the fixed no-comments message when the
        /// diary has none.
        /// </summary>
        private static string FcommentReplace(string TagStr, int mDiaryID)
        {
            string returnString = "";

            try
            {
                string strParameter = "";
                string strOut = "";
                // "{blog:comment(" is fourteen characters, hence the 14; only the first parameter
                // (count, with 5 given to ExportNumber) is read.
                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 14).Trim();
                string[] Parameter = strParameter.Split(',');
                int num = FFunction.ExportNumber(Parameter[0].ToString(), 5);
                strOut = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/blog:comment}", "");

                // With zero comments the block body is discarded and CommentReplace() supplies the
                // whole replacement text, so the template's per-comment markup does not appear at
                // all.
                if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Comment] where [DiaryID]=" + mDiaryID + "", null) < 1)
                {
                    returnString = returnString + CommentReplace();
                }
                else
                {
                    // Newest comments come first, with CommentID breaking ties between comments
                    // added at the same time.
                    SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select top " + num + " * from [Mimero_Comment] where [DiaryID]=" + mDiaryID + " order by [AddTime] DESC,[CommentID] DESC", null);

                    while (mSDR.Read())
                    {
                        string outString = CommentReplace(strOut, Convert.ToInt32(mSDR["CommentID"].ToString()));
                        returnString = returnString + outString;
                    }
                    mSDR.Close();
                    mSDR.Dispose();
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C04<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }
        //标签导出
        private static string blog_export(string returnStr)
        {
            // Resolves every {blog:export(...)} conditional tag; it runs last in the generators so
            // its arguments can already contain substituted values.
            try
            {
                // The match ends at the first ")}", so an output value containing ")}" would cut
                // the tag short.
                string patternTable = @"\{blog:export\(.*?\)\}";
                MatchCollection mc = Regex.Matches(returnStr, patternTable);
                foreach (Match m in mc)
                {
                    returnStr = returnStr.Replace(m.ToString(), FexportReplace(m.ToString()));
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C03<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

        /// <summary>
        /// Evaluates one conditional tag of the form
        /// {blog:export(options,value,output[,elseOutput])} and returns the chosen output text.
        /// </summary>
        private static string FexportReplace(string TagStr)
        {
            string returnString = "";
            try
            {
                string strParameter = "";

                // "{blog:export(" is thirteen characters, hence the 13 in the length arithmetic.
                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 13).Trim();
                string[] Parameter = strParameter.Split(',');
                // Options are separated by "|": for {blog:export(1|2|3,2,yes,no)} Options is
                // ["1","2","3"], Value "2" matches, and the tag becomes "yes"; with Value "5" it
                // becomes "no".
                string[] Options = Parameter[0].ToString().Split('|');
                string Value = Parameter[1].ToString();
                // Fewer than three comma-separated parts throws IndexOutOfRangeException into the
                // catch below. Because the parts are split on every comma, an output cannot itself
                // contain a comma.
                string Output = Parameter[2].ToString();
                string OutputNot = "";
                // Without a fourth part a non-matching tag simply disappears, since OutputNot
                // stays empty.
                if (Parameter.Length > 3)
                {
                    OutputNot = Parameter[3].ToString();
                }

                // Array.IndexOf uses string equality, so the match is exact and case-sensitive,
                // with no trimming around the parts.
                if (Array.IndexOf(Options, Value) > -1)
                {
                    returnString = Output;
                }
                else
                {
                    returnString = OutputNot;
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_C05<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        #endregion

        /// <summary>
        /// Writes the static article page for one diary and records its path in VisitURL. Passing 0
        /// means the newest diary of the member named in the "Member" cookie, and in that case its
        /// category listing is rebuilt as well. There is no try/catch here, so failures reach the
        /// caller.
        /// </summary>
        public static void HtmlDiary(int mDiaryID)
        {
            string TempURL = "/Template/blog_end.html";

            int memberID = 0;
            // The member is identified by the loginEmail value of the "Member" cookie; without the
            // cookie memberID stays 0.
            if (HttpContext.Current.Request.Cookies["Member"] != null)
            {
                memberID = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [MemberID] from [Mimero_Member] where [Email]=@Email", new SqlParameter[] { new SqlParameter("@Email", HttpContext.Current.Request.Cookies["Member"]["loginEmail"].ToString()) });

            }
            int temp_mDiaryID = mDiaryID;

            if (mDiaryID == 0)
            {
                // ExecuteScalar takes the first column of the first row, and the DESC order makes
                // that the member's highest DiaryID.
                mDiaryID = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [DiaryID] from [Mimero_Diary] where [MemberID]=" + memberID + " order by [DiaryID] DESC", null);
            }

            string html = "";
            string htmlDir = "";
            string htmlFile = "";

            // Only CategoryID and AddTime are needed here; the full diary row is read later by
            // DiaryReplace.
            SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "Select [CategoryID],[AddTime] from [Mimero_Diary] where [DiaryID]=" + mDiaryID + "", null);

            if (mSDR.Read())
            {
                string CategoryDir = (string)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [CategoryDir] from [Mimero_Category] where [CategoryID]=" + Convert.ToInt32(mSDR["CategoryID"].ToString()) + "", null);

                html = HtmlRead(TempURL);
                // The path is category folder, then year, then month, with the month as a plain
                // integer: month 3 gives "3", not "03", for example "/news/<year>/3/".
                htmlDir = "/" + CategoryDir + "/" + DateTime.Parse(mSDR["AddTime"].ToString()).Year + "/" + DateTime.Parse(mSDR["AddTime"].ToString()).Month + "/";
                // Adding the DiaryID to the date-based name keeps two diaries from the same date
                // in separate files.
                htmlFile = FFunction.GetDateName(Convert.ToDateTime(mSDR["AddTime"].ToString())) + mDiaryID + ".htm";
                // VisitURL is saved before rendering, so the {diary:link} values filled below, and
                // in any later list, already use this new path.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Diary] set [VisitURL]=@VisitURL where [DiaryID]=" + mDiaryID + "", new SqlParameter[] { new SqlParameter("@VisitURL", htmlDir + htmlFile) });

                // Only a zero argument (publishing the newest diary) rebuilds the category pages;
                // HtmlAll passes real IDs and rebuilds all categories once at the end instead.
                if (temp_mDiaryID == 0)
                {
                    HtmlCategory(Convert.ToInt32(mSDR["CategoryID"].ToString()));
                }

                // On its own page a diary's view-count script gets the tj=true form.
                html = html.Replace("{diary:point}", "{diary:point_tj}");

                // Order matters: the block expanders run before the page-level DiaryReplace,
                // because that call replaces every remaining {diary:*} with this diary's values;
                // run earlier, it would overwrite the placeholders inside loop and related-list
                // bodies before each row could fill its own copy.
                html = CommentFormReplace(html, mDiaryID, htmlDir + htmlFile);
                html = blog_loop(html);
                html = blog_about(html, mDiaryID);
                html = blog_category(html);
                html = blog_comment(html, mDiaryID);
                html = BlogReplace(html);
                // These page-level passes fill whatever category and diary placeholders remain
                // outside the blocks with the current diary and its category.
                html = CategoryReplace(html, Convert.ToInt32(mSDR["CategoryID"].ToString()));
                html = DiaryReplace(html, mDiaryID, 0);
                // Conditionals resolve last, so an argument such as a {diary:*} placeholder has
                // already become its real value.
                html = blog_export(html);
                HtmlCreate(html, htmlDir, htmlFile);
            }

            // The reader is closed whether or not the diary row existed; with no row nothing is
            // written.
            mSDR.Close();
            mSDR.Dispose();
        }
        /// <summary>
        /// Rebuilds the paged listing for one category: sets the category's VisitURL to
        /// /CategoryDir/index.htm, then writes index.htm, index_2.htm and so on, one file per page
        /// of its diaries.
        /// </summary>
        public static void HtmlCategory(int mCategoryID)
        {
            string TempURL = "/Template/blog_list.html";

            try
            {
                string html = "";

                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Category] where  [CategoryID]=" + mCategoryID + "", null);

                if (mSDR.Read())
                {
                    html = HtmlRead(TempURL);
                    string htmlDir = "";
                    string htmlFile = "";
                    htmlDir = "/" + mSDR["CategoryDir"].ToString() + "/";
                    // VisitURL is updated even when the template lacks a list block and no page
                    // file is produced.
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Category] set [VisitURL]=@VisitURL where [CategoryID]=" + mCategoryID + "", new SqlParameter[] { new SqlParameter("@VisitURL", htmlDir + "index.htm") });

                    // Only the first {blog:list(...)} block is paged; any later list block is left
                    // as literal text.
                    string patternTable = @"\{blog:list\(.*?\{\/blog:list\}";
                    MatchCollection mc = Regex.Matches(html, patternTable);
                    if (mc.Count > 0)
                    {
                        string tableTag = mc[0].ToString();
                        // At least one page is always generated, even for an empty category,
                        // because GetDiaryNum never returns less than 1.
                        int PageCount = GetDiaryNum(tableTag, mCategoryID);
                        for (int j = 0; j < PageCount; j++)
                        {
                            // Page j+1 is written as index_(j+1).htm, except the first page, which
                            // is index.htm so the category's VisitURL stays valid.
                            htmlFile = "index_" + (j + 1) + ".htm";
                            if (j == 0) { htmlFile = "index.htm"; }
                            string outString = html;
                            // Loop and category blocks are expanded again for every page; their
                            // output is the same on every page but costs fresh queries each time.
                            outString = blog_loop(outString);
                            outString = blog_category(outString);
                            // The matched block text is replaced with just this page's slice of
                            // diaries.
                            outString = outString.Replace(tableTag, loop_list(tableTag, mCategoryID, j + 1));
                            // ShowHtmlPage produces relative links, which resolve within the
                            // category folder where every page file lives.
                            outString = outString.Replace("{blog:page}", ShowHtmlPage(htmlDir, PageCount, j + 1));
                            outString = BlogReplace(outString);
                            outString = CategoryReplace(outString, mCategoryID);
                            outString = blog_export(outString);
                            HtmlCreate(outString, htmlDir, htmlFile);
                        }
                    }
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("HB02" + e.Message);
                HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// Returns one page of a category's diaries for a {blog:list(...)} block, with the same
        /// count, title length and order-type parameters as loop blocks.
        /// </summary>
        private static string loop_list(string TagStr, int mCategoryID, int currentPage)
        {
            string returnString = "";
            try
            {
                string strParameter = "";
                string strOut = "";

                // "{blog:list(" is eleven characters, hence the 11 in the length arithmetic.
                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 11).Trim();
                string[] Parameter = strParameter.Split(',');
                // Unlike the other blocks, the count uses Convert.ToInt32, so a non-numeric count
                // throws into the catch and the page gets an empty list.
                int num = Convert.ToInt32(Parameter[0].ToString());
                int TitleLength = 0;
                if (Parameter.Length > 1)
                {
                    TitleLength = FFunction.ExportNumber(Parameter[1].ToString(), 0);
                }
                string strOrder = " [AddTime] DESC,[DiaryID] DESC";
                if (Parameter.Length > 2)
                {
                    int orderType = FFunction.ExportNumber(Parameter[2].ToString(), 0);
                    switch (orderType)
                    {
                        case 1:
                            strOrder = " [IsTop] DESC,[AddTime] DESC,[DiaryID] DESC";
                            break;
                        case 2:
                            strOrder = " [ViewNum] DESC,[DiaryID] DESC";
                            break;
                        case 3:
                            strOrder = " [CommentNum] DESC,[DiaryID] DESC";
                            break;
                    }
                }
                strOut = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/blog:list}", "");
                // Paging skips the first num*(page-1) rows of the same ordering: with num 10 and
                // page 3 the subquery takes the top 20 IDs, and the outer query returns the next
                // 10. On page 1 the subquery is TOP 0, so nothing is excluded.
                string strSQL = "SELECT TOP " + num + " * FROM [Mimero_Diary] WHERE  [CategoryID]=" + mCategoryID + " and ([DiaryID] NOT IN (SELECT TOP " + num * (currentPage - 1) + " [DiaryID] FROM [Mimero_Diary] where  [CategoryID]=" + mCategoryID + "  ORDER BY" + strOrder + ")) ORDER BY" + strOrder + "";

                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, strSQL, null);
                while (mSDR.Read())
                {
                    string outString = DiaryReplace(strOut, Convert.ToInt32(mSDR["DiaryID"].ToString()), TitleLength);
                    outString = CategoryReplace(outString, Convert.ToInt32(mSDR["CategoryID"].ToString()));
                    returnString = returnString + outString;
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("HF02" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }
        /// <summary>
        /// Returns how many list pages a category needs for the block's page size, falling back to
        /// 1 on any error.
        /// </summary>
        private static int GetDiaryNum(string TagStr, int mCategoryID)
        {
            int returnNumber = 1;
            try
            {
                string strParameter = "";
                // No Trim here, but Convert.ToInt32 accepts surrounding spaces, so " 10" still
                // parses as 10.
                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 11);
                string[] Parameter = strParameter.Split(',');
                int num = Convert.ToInt32(Parameter[0].ToString());
                int mCount = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Mimero_Diary] WHERE  [CategoryID]=" + mCategoryID + "", null);
                // Ceiling division: 23 diaries with 10 per page gives (23+9)/10 = 3 pages; 0
                // diaries gives 9/10 = 0, raised to 1 below. A count of 0 divides by zero and the
                // catch leaves the initial 1.
                returnNumber = (mCount + num - 1) / num;
                //没有日志的分类也生成首页
                if (returnNumber < 1) returnNumber = 1;
            }
            catch
            {

            }
            return returnNumber;
        }

        /// <summary>
        /// Writes one standalone page from Mimero_Page into the directory and file name stored on
        /// its row; 0 means the page with the highest PageID. With no try/catch, failures reach the
        /// caller.
        /// </summary>
        public static void HtmlPage(int mPageID)
        {
            string TempURL = "/Template/blog_page.html";

            if (mPageID == 0)
            {
                mPageID = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [PageID] from [Mimero_Page]  order by [PageID] DESC", null);
            }

            string html = "";
            string htmlDir = "";
            string htmlFile = "";

            SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "Select * from [Mimero_Page] where [PageID]=" + mPageID + "", null);

            if (mSDR.Read())
            {
                html = HtmlRead(TempURL);
                // HtmlCreate joins these two values directly, so the stored HtmlDir must end with
                // "/" for the file to land inside that directory.
                htmlDir = mSDR["HtmlDir"].ToString();
                htmlFile = mSDR["HtmlFile"].ToString();

                // Shared blocks expand before the {page:*} fill and the conditionals, as in
                // HtmlDiary; this template gets no comment form or diary fields.
                html = blog_loop(html);
                html = blog_category(html);
                html = BlogReplace(html);
                html = PageReplace(html, mPageID);
                html = blog_export(html);
                HtmlCreate(html, htmlDir, htmlFile);
            }

            mSDR.Close();
            mSDR.Dispose();
        }
        /// <summary>
        /// Rebuilds the site front page and its numbered continuations in the root directory,
        /// paging through all diaries with the first {blog:index(...)} block.
        /// </summary>
        public static void HtmlIndex()
        {
            string TempURL = "/Template/blog_index.html";

            try
            {
                string html = "";

                html = HtmlRead(TempURL);
                string outString = "";
                string htmlDir = "";
                string htmlFile = "";
                htmlDir = "/";

                string patternTable = @"\{blog:index\(.*?\{\/blog:index\}";
                MatchCollection mc = Regex.Matches(html, patternTable);
                // With no index block in the template, nothing is written, not even index.htm.
                if (mc.Count > 0)
                {
                    string tableTag = mc[0].ToString();
                    // GetIndexNum returns at least 1, so index.htm is written even when there are
                    // no diaries.
                    int PageCount = GetIndexNum(tableTag);
                    for (int j = 0; j < PageCount; j++)
                    {
                        htmlFile = "index_" + (j + 1) + ".htm";
                        if (j == 0) { htmlFile = "index.htm"; }

                        outString = html;
                        outString = blog_loop(outString);
                        outString = blog_category(outString);
                        // Each page's copy gets its own slice of diaries in place of the index
                        // block.
                        outString = outString.Replace(tableTag, index_list(tableTag, j + 1));
                        outString = outString.Replace("{blog:page}", ShowHtmlPage(htmlDir, PageCount, j + 1));
                        outString = BlogReplace(outString);
                        outString = blog_export(outString);
                        // The update script is appended after the entire rendered template, past
                        // any closing tags it contains, and requests IndexUpdate.aspx each time a
                        // front page is viewed.
                        outString += "<script type=\"text/javascript\" src=\"/common/IndexUpdate.aspx\"></script>";
                        HtmlCreate(outString, htmlDir, htmlFile);
                    }
                }
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("HB04" + e.Message);
                HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// Returns one page of all diaries for a {blog:index(...)} block; it matches loop_list
        /// except that no category filter applies.
        /// </summary>
        private static string index_list(string TagStr, int currentPage)
        {
            string returnString = "";
            try
            {
                string strParameter = "";
                string strOut = "";

                // "{blog:index(" is twelve characters, hence the 12.
                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 12).Trim();
                string[] Parameter = strParameter.Split(',');
                int num = Convert.ToInt32(Parameter[0].ToString());
                int TitleLength = 0;
                if (Parameter.Length > 1)
                {
                    TitleLength = FFunction.ExportNumber(Parameter[1].ToString(), 0);
                }
                string strOrder = " [AddTime] DESC,[DiaryID] DESC";
                if (Parameter.Length > 2)
                {
                    int orderType = FFunction.ExportNumber(Parameter[2].ToString(), 0);
                    switch (orderType)
                    {
                        case 1:
                            strOrder = " [IsTop] DESC,[AddTime] DESC,[DiaryID] DESC";
                            break;
                        case 2:
                            strOrder = " [ViewNum] DESC,[DiaryID] DESC";
                            break;
                        case 3:
                            strOrder = " [CommentNum] DESC,[DiaryID] DESC";
                            break;
                    }
                }
                strOut = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/blog:index}", "");
                // Same NOT IN paging as loop_list: page p skips the first num*(p-1) diaries in the
                // chosen order.
                string strSQL = "SELECT TOP " + num + " * FROM [Mimero_Diary] WHERE  ([DiaryID] NOT IN (SELECT TOP " + num * (currentPage - 1) + " [DiaryID] FROM [Mimero_Diary]   ORDER BY" + strOrder + ")) ORDER BY" + strOrder + "";

                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, strSQL, null);
                while (mSDR.Read())
                {
                    string outString = DiaryReplace(strOut, Convert.ToInt32(mSDR["DiaryID"].ToString()), TitleLength);
                    outString = CategoryReplace(outString, Convert.ToInt32(mSDR["CategoryID"].ToString()));
                    returnString = returnString + outString;
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_D04" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }
        /// <summary>
        /// Returns how many front pages are needed for all diaries at the block's page size, at
        /// least 1.
        /// </summary>
        private static int GetIndexNum(string TagStr)
        {
            int returnNumber = 1;
            try
            {
                string strParameter = "";

                strParameter = TagStr.Substring(TagStr.IndexOf("(") + 1, TagStr.IndexOf(")") - 12);
                string[] Parameter = strParameter.Split(',');
                int num = Convert.ToInt32(Parameter[0].ToString());
                int mCount = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Mimero_Diary] ", null);
                // With 45 diaries and 10 per page this gives (45+9)/10 = 5 pages.
                returnNumber = (mCount + num - 1) / num;
                //没有日志时也生成首页
                if (returnNumber < 1) returnNumber = 1;
            }
            catch
            {

            }
            return returnNumber;
        }


        /// <summary>
        /// Regenerates the whole site while reporting progress: clears old category and page
        /// folders, rebuilds every diary, every standalone page, every category listing and the
        /// front pages, then hands returnURL to the progress bar's finish step.
        /// </summary>
        public static void HtmlAll(string returnURL)
        {
            try
            {
                FProgressBar.beginProgress();
                int num_Length = 0; //计算生成网站的数量
                // The diary count is the progress denominator; it is raised to 1 when there are no
                // diaries so the percentage never divides by zero.
                int num_allLenth = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Diary]", null);
                if (num_allLenth < 1) num_allLenth = 1;

                // Percentages use integer arithmetic: diary 3 of 8 reports 3*100/8 = 37.
                FProgressBar.setProgress((num_Length * 100 / num_allLenth).ToString(), "正在清空垃圾文件");
                // Deleting first means files for diaries that moved or no longer exist are not
                // left behind; the root folder is not deleted.
                AllHtmlDelete();

                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Diary]", null);
                while (mSDR.Read())
                {
                    num_Length = num_Length + 1;
                    // The path shown comes from this reader's row, read before HtmlDiary rewrites
                    // VisitURL, so it is the previously stored path.
                    FProgressBar.setProgress((num_Length * 100 / num_allLenth).ToString(), "正在生成：&nbsp;" + mSDR["VisitURL"].ToString());
                    // Real IDs are passed, so HtmlDiary does not also rebuild each diary's
                    // category; HtmlAllCategory covers every category once below.
                    HtmlDiary(Convert.ToInt32(mSDR["DiaryID"].ToString()));
                }
                mSDR.Close();
                mSDR.Dispose();

                SqlDataReader mSDRP = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Page]", null);
                while (mSDRP.Read())
                {
                    // The percentage stays at the value reached after the last diary, since pages
                    // and categories do not advance the counter.
                    FProgressBar.setProgress((num_Length * 100 / num_allLenth).ToString(), "正在创建网站单页");
                    HtmlPage(Convert.ToInt32(mSDRP["PageID"].ToString()));
                }
                mSDRP.Close();
                mSDRP.Dispose();

                FProgressBar.setProgress((num_Length * 100 / num_allLenth).ToString(), "正在创建栏目列表");
                HtmlAllCategory();
                // The front pages are built last, after every diary and category has its new
                // VisitURL.
                HtmlIndex();
                FProgressBar.finishProgress(returnURL);
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_D05<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Rebuilds the listing pages of every category.
        /// </summary>
        private static void HtmlAllCategory()
        {
            try
            {
                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select [CategoryID] from [Mimero_Category]", null);
                while (mSDR.Read())
                {
                    // A failure in one category is swallowed here so the loop goes on to the
                    // remaining categories.
                    try
                    {
                        HtmlCategory(Convert.ToInt32(mSDR["CategoryID"].ToString()));
                    }
                    catch
                    {
                    }
                }
                mSDR.Close();
                mSDR.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_D04.1<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Builds the same pager markup as ReplacePage but returns it directly, and every link is a
        /// bare file name relative to the page that contains it.
        /// </summary>
        private static string ShowHtmlPage(string PageURL, int PageCount, int CurrentPage)
        {
            string returnString = "";
            try
            {
                string strPage = "";
                // Clearing PageURL discards the caller's directory, so links read "index_2.htm"
                // rather than a full path; this works because all pages of a listing share one
                // folder.
                PageURL = "";
                // Example with PageCount 3 and CurrentPage 2: LoopEnd is 11/10*10 = 10, clamped to
                // 3, and LoopStart is 1, giving a previous link to index.htm, link 1, span 2, link
                // to index_3.htm, and a next link to index_3.htm.
                int LoopEnd = (CurrentPage + 9) / 10 * 10;
                int LoopStart = LoopEnd - 9;

                if (LoopStart < 1)
                {
                    LoopStart = 1;
                }

                if (LoopEnd > PageCount)
                {
                    LoopEnd = PageCount;
                }

                if (CurrentPage > 1)
                {
                    if (CurrentPage == 2)
                    {
                        strPage = strPage + "<a href=\"" + PageURL + "index.htm\">上一页</a>&nbsp;";
                    }
                    else
                    {
                        strPage = strPage + "<a href=\"" + PageURL + "index_" + (CurrentPage - 1) + ".htm\">上一页</a>&nbsp;";
                    }
                }
                for (int i = LoopStart; i < (LoopEnd + 1); i++)
                {
                    if (i == 1)
                    {
                        if (i == CurrentPage)
                        {
                            strPage = strPage + "<span>" + i.ToString() + "</span>&nbsp;";
                        }
                        else
                        {
                            strPage = strPage + "<a href=\"" + PageURL + "index.htm\">" + i.ToString() + "</a>&nbsp;";
                        }
                    }
                    else
                    {
                        if (i == CurrentPage)
                        {
                            strPage = strPage + "<span>" + i.ToString() + "</span>&nbsp;";
                        }
                        else
                        {
                            strPage = strPage + "<a href=\"" + PageURL + "index_" + i.ToString() + ".htm\">" + i.ToString() + "</a>&nbsp;";
                        }
                    }
                }
                if (CurrentPage < PageCount)
                {
                    strPage = strPage + "<a href=\"" + PageURL + "index_" + (CurrentPage + 1) + ".htm\">下一页</a>";
                }
                strPage = strPage + "&nbsp;&nbsp;&nbsp;第" + CurrentPage + "页/总" + PageCount + "页";
                // Only the pager fragment is returned; the caller puts it in place of {blog:page}.
                returnString = strPage;
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_E01<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
            return returnString;
        }

        /// <summary>
        /// Removes every category folder and every standalone-page folder except the root, so
        /// HtmlAll starts from empty output directories.
        /// </summary>
        private static void AllHtmlDelete()
        {
            try
            {
                SqlDataReader mSDR = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Category] ", null);
                while (mSDR.Read())
                {
                    // A folder that cannot be deleted is skipped silently, and deletion continues
                    // with the other categories.
                    try
                    {
                        FFunction.FolderDelete("/" + mSDR["CategoryDir"].ToString() + "/");
                    }
                    catch
                    {

                    }
                }
                mSDR.Close();
                mSDR.Dispose();

                SqlDataReader mSDR_Page = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Page] ", null);
                while (mSDR_Page.Read())
                {
                    try
                    {
                        //网站根目录中的单页不删除整个目录
                        if (mSDR_Page["HtmlDir"].ToString() != "/") FFunction.FolderDelete(mSDR_Page["HtmlDir"].ToString());
                    }
                    catch
                    {

                    }
                }
                mSDR_Page.Close();
                mSDR_Page.Dispose();
            }
            catch (Exception e)
            {
                HttpContext.Current.Response.Write("CH_E02<br/>" + e.Message);
                HttpContext.Current.Response.End();
            }
        }
    }
}
