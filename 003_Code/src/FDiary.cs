/*
 * Builds the HTML fragments and performs the file and database actions behind a blog's admin
 * pages: template files under /Template/, categories, pages, diaries and comments. The list
 * methods append table markup to a string while reading rows from FSQLHelper.ExecuteReader or
 * files from disk, and return it for the page to write. Their edit and delete links call the
 * page's client-side tRedirect with query strings such as delID or Page. Errors inside each
 * method's try block are written to the current response as a short code plus the exception
 * message, and the response is then ended. The two delete methods pass their comma-separated input
 * through SafeIdList before building SQL, and call FCreate afterwards. The class holds no state of
 * its own; it reads only HttpContext.Current, the disk and the database.
 */
using System;
using System.Web;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace Mimero.Blog
{
    /// <summary>
    /// FDiary 日志管理模块
    /// </summary>
    public class FDiary
    {
        /// <summary>
        /// Every member is static, so an instance made with this constructor has nothing to use.
        /// </summary>
        public FDiary()
        {
        }

        /// <summary>
        /// 读取模板文件
        /// </summary>
        /// <param name="TemplatePath">模板文件路径与名称</param>
        public static string TemplateRead(string TemplatePath)
        {
            // Stays empty when reading fails; the catch then ends the response, so callers
            // normally never see that empty result.
            string strTpl = "";
            try
            {
                StreamReader objStreamReader = null;
                // TemplatePath is a virtual path, mapped to disk by Server.MapPath, and the whole
                // file is read as UTF-8.
                objStreamReader = new StreamReader(HttpContext.Current.Server.MapPath(TemplatePath), Encoding.GetEncoding("utf-8"));
                strTpl = objStreamReader.ReadToEnd();
                objStreamReader.Close();
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or a path MapPath rejects, is shown as a
                // short code and the exception message, then the request stops.
                HttpContext.Current.Response.Write("IF_B01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return strTpl;
        }
        /// <summary>
        /// 保存模板文件
        /// </summary>
        /// <param name="mTemplateDir">模板文件目录</param>
        /// <param name="mTemplateName">模板文件名称</param>
        /// <param name="mTemplateContent">模板文件内容</param>
        public static void TemplateAdd(string mTemplateDir, string mTemplateName, string mTemplateContent)
        {
            // The directory is checked and created before the try block, so a failure here reaches
            // the caller instead of the message written in the catch.
            if (!Directory.Exists(HttpContext.Current.Server.MapPath(mTemplateDir)))
            {
                Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mTemplateDir));
            }
            try
            {
                StreamWriter objStreamWriter = null;
                // The name is appended directly to the mapped directory with no separator added.
                // Append is false, so an existing file of that name is replaced by the new UTF-8
                // content.
                objStreamWriter = new StreamWriter(HttpContext.Current.Server.MapPath(mTemplateDir) + mTemplateName, false, Encoding.GetEncoding("utf-8"));
                objStreamWriter.Write(mTemplateContent);
                objStreamWriter.Flush();
                objStreamWriter.Close();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_B02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// 模板列表
        /// </summary>
        public static string TemplateList()
        {
            string rt = "";
            try
            {
                // Only this fixed folder is listed, and the same path prefixes each file's link in
                // the first column.
                string templatePath = "/Template/";
                DirectoryInfo dir = new DirectoryInfo(HttpContext.Current.Server.MapPath(templatePath));
                // GetFiles is not recursive, so files in subfolders do not appear.
                FileInfo[] fileArray = dir.GetFiles();
                rt += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                rt += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rt += "<td class=\"t_title\" width=\"205\">文件名称</td>";
                rt += "<td class=\"t_title\" width=\"100\">文件大小</td>";
                rt += "<td class=\"t_title\" width=\"155\" >修改时间</td>";
                rt += "<td class=\"t_title\" >操作</td>";
                rt += "</tr>";
                foreach (FileInfo file in fileArray)
                {
                    // The extension is everything after the last dot: for "index.shtml"
                    // LastIndexOf gives 5, Substring starts at 6 with length 11 - 5 - 1 = 5,
                    // giving "shtml". A name with no dot gives -1, so the whole name becomes the
                    // extension.
                    string ext = file.Name.Substring(file.Name.LastIndexOf('.') + 1, file.Name.Length - file.Name.LastIndexOf('.') - 1);
                    // string.Compare is case-sensitive here, so "Page.HTML" is skipped, and files
                    // with any other extension are left out of the table without notice. The
                    // single | evaluates all three comparisons, which changes nothing since none
                    // has side effects.
                    if (string.Compare(ext, "html") == 0 | string.Compare(ext, "htm") == 0 | string.Compare(ext, "shtml") == 0)
                    {
                        rt += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                        rt += "<td class=\"t_row\"><a href=\"" + templatePath + file.Name.ToString() + "\" target=\"_blank\">" + file.Name.ToString() + "</a></td>\n";
                        // The byte count is turned into a string and back into a double before
                        // FFunction.FeileSizeFormat receives it.
                        rt += "<td class=\"t_row\">" + FFunction.FeileSizeFormat(Convert.ToDouble(file.Length.ToString())) + "</td>\n";
                        rt += "<td class=\"t_row\">" + file.LastWriteTime.ToString() + "</td>\n";
                        rt += "<td class=\"t_row\" >";
                        // The delete link sends the bare file name to the current page as delFile;
                        // the edit link below sends it to TemplateModify.aspx as TemplateFile.
                        rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?delFile=" + file.Name.ToString() + "');return false;\" >彻底删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                        rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('TemplateModify.aspx?TemplateFile=" + file.Name.ToString() + "');return false;\" >修改</a>]";
                        rt += "</td>\n";
                        rt += "</tr>\n";
                    }
                }
                rt += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_B03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return rt;
        }
        /// <summary>
        /// 分类列表
        /// </summary>
        public static string CategoryList()
        {
            string rt = "";
            try
            {
                // Rows come out in OrderID order with CategoryID breaking ties, the same order
                // CategoryDrop uses.
                string sqlStr = "select * from [Mimero_Category]  order by [OrderID],[CategoryID] ";
                rt += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                rt += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rt += "<td class=\"t_title\" >名称</td>";
                rt += "<td class=\"t_title\" >目录</td>";
                rt += "<td class=\"t_title\" >操作</td>";
                rt += "</tr>";
                // The header row is built before the query runs, so if the query fails the catch
                // ends the response and this partial markup is never returned.
                SqlDataReader objReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, sqlStr, null);
                while (objReader.Read())
                {
                    rt += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";

                    rt += "<td class=\"t_row\">" + FFunction.OutputText(objReader["CategoryName"].ToString()) + "</td>\n";
                    // The directory is shown wrapped in slashes, so a stored "news" displays as
                    // /news/.
                    rt += "<td class=\"t_row\">/" + FFunction.OutputText(objReader["CategoryDir"].ToString()) + "/</td>\n";
                    rt += "<td class=\"t_row\" >";
                    // Both links carry the row's CategoryID: delete as delID on the current page,
                    // edit as CategoryID on CategoryModify.aspx.
                    rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?delID=" + objReader["CategoryID"].ToString() + "');return false;\" >彻底删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('CategoryModify.aspx?CategoryID=" + objReader["CategoryID"].ToString() + "');return false;\" >修改</a>]";
                    rt += "</td>\n";
                    rt += "</tr>\n";
                }
                objReader.Close();
                objReader.Dispose();
                rt += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return rt;
        }

        /// <summary>
        /// 日志页面列表
        /// </summary>
        public static string PageList()
        {
            string rt = "";
            try
            {
                // Pages are listed in ascending PageID order.
                string sqlStr = "select * from [Mimero_Page]  order by [PageID]";
                rt += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                rt += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rt += "<td class=\"t_title\" >名称</td>";
                rt += "<td class=\"t_title\" >目录文件</td>";
                rt += "<td class=\"t_title\" >操作</td>";
                rt += "</tr>";
                SqlDataReader objReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, sqlStr, null);
                while (objReader.Read())
                {
                    rt += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";

                    rt += "<td class=\"t_row\"><a href=\"" + objReader["VisitURL"].ToString() + "\" target=\"_blank\">" + FFunction.OutputText(objReader["Title"].ToString()) + "</td>\n";
                    // HtmlDir and HtmlFile are joined with nothing between them, so a stored
                    // directory needs its own trailing separator to read as a path.
                    rt += "<td class=\"t_row\">" + FFunction.OutputText(objReader["HtmlDir"].ToString()) + FFunction.OutputText(objReader["HtmlFile"].ToString()) + "</td>\n";
                    rt += "<td class=\"t_row\" >";
                    // Delete goes to the current page as delID, edit to PageModify.aspx as PageID,
                    // both with the numeric PageID.
                    rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?delID=" + objReader["PageID"].ToString() + "');return false;\" >彻底删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('PageModify.aspx?PageID=" + objReader["PageID"].ToString() + "');return false;\" >修改</a>]";
                    rt += "</td>\n";
                    rt += "</tr>\n";
                }
                objReader.Close();
                objReader.Dispose();
                rt += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return rt;
        }

        /// <summary>
        /// 分类下拉列表
        /// </summary>
        /// <returns></returns>
        public static string CategoryDrop(int currentID)
        {
            string rt = "";
            try
            {
                // The select is named CategoryID, so a posted form sends the chosen option's value
                // under that key.
                rt += "<select name=\"CategoryID\" id=\"CategoryID\">";

                // When the table is empty, a single selected placeholder with value 0 is the only
                // option, because the reader loop below then adds nothing.
                if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Category] ", null) < 1)
                {
                    rt += "<option value=\"0\" selected=\"selected\">请先添加日志分类</option>";
                }

                SqlDataReader objReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Category] order by [OrderID],[CategoryID]", null);
                while (objReader.Read())
                {
                    // The option whose ID equals currentID is preselected; if none matches, for
                    // example currentID 0 with categories 1 and 2, no option carries selected and
                    // the browser shows the first one.
                    if (Convert.ToInt32(objReader["CategoryID"].ToString()) == currentID)
                    {
                        // The pair of &nbsp; indents each category name inside the list.
                        rt += "<option value=\"" + objReader["CategoryID"].ToString() + "\" selected=\"selected\">&nbsp;&nbsp;" + FFunction.OutputText(objReader["CategoryName"].ToString()) + "</option>";
                    }
                    else
                    {
                        rt += "<option value=\"" + objReader["CategoryID"].ToString() + "\" >&nbsp;&nbsp;" + FFunction.OutputText(objReader["CategoryName"].ToString()) + "</option>";
                    }
                }
                objReader.Close();
                objReader.Dispose();
                rt += "</select>";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_E01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return rt;
        }

        /// <summary>
        /// 列表日志
        /// </summary>
        public static string DiaryList(int currentPage)
        {
            string rt = "";
            // Fifteen diaries per page; the same value drives the page count and both TOP clauses.
            int pagesize = 15;
            try
            {
                // The page count rounds up: 31 diaries give (31 + 14) / 15 = 3 pages, and an empty
                // table gives 0.
                int pagecount = ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Mimero_Diary]", null) + pagesize - 1) / pagesize;
                // The NOT IN subquery skips the newest pagesize * (currentPage - 1) IDs and the
                // outer TOP takes the next 15, newest first: page 3 skips the top 30 IDs. Page 1
                // gives TOP 0, so nothing is skipped; a page below 1 gives a negative TOP, which
                // SQL Server rejects, and the catch ends the response. The join keeps only diaries
                // whose CategoryID matches a category row, which supplies CategoryName.
                string sqlStr = "SELECT TOP " + pagesize + " [Mimero_Diary].*,[Mimero_Category].[CategoryName] FROM [Mimero_Diary],[Mimero_Category] WHERE [Mimero_Category].[CategoryID]=[Mimero_Diary].[CategoryID]  and [DiaryID] NOT IN (SELECT TOP " + pagesize * (currentPage - 1) + " [DiaryID] FROM [Mimero_Diary]  ORDER BY [DiaryID] DESC) ORDER BY  [DiaryID] DESC";
                rt += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                rt += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rt += "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
                rt += "<td class=\"t_title\" >分类</td>";
                rt += "<td class=\"t_title\" >标题</td>";
                rt += "<td class=\"t_title\" >发布时间</td>";
                rt += "<td class=\"t_title\" >操作</td>";
                rt += "</tr>";
                SqlDataReader objReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, sqlStr, null);
                while (objReader.Read())
                {
                    rt += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    // Every row checkbox shares the name DiaryID, so a form post sends the checked
                    // IDs as one comma-separated value, the shape SafeIdList accepts.
                    rt += "<td class=\"t_row\"><input name=\"DiaryID\" type=\"checkbox\" id=\"DiaryID\" value=\"" + objReader["DiaryID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    rt += "<td class=\"t_row\" >" + FFunction.OutputText(objReader["CategoryName"].ToString()) + "</td>\n";
                    string Istop = "";
                    // IsTop equal to 1 marks a pinned diary: its title gets a red prefix and the
                    // action link below offers to clear it with IsTop=0; any other value offers
                    // IsTop=1.
                    if (Convert.ToInt32(objReader["IsTop"].ToString()) == 1)
                    {
                        Istop += "<font color=\"#ff0000\">置</font>&nbsp;";
                    }
                    rt += "<td class=\"t_row\" ><a href=\"" + objReader["VisitURL"] + "\"  target=\"_blank\">" + Istop + FFunction.OutputText(objReader["Title"].ToString()) + "</a>&nbsp;<span style=\"color: #999999;\">(浏览：" + objReader["ViewNum"].ToString() + "次)</span></td>\n";
                    // AddTime goes through a string into a DateTime and is printed with the
                    // general G format of the server's current culture.
                    rt += "<td class=\"t_row\" >" + string.Format("{0:G}", Convert.ToDateTime(objReader["AddTime"].ToString())) + "</td>\n";
                    rt += "<td class=\"t_row\" >";
                    // Each action link carries the current Page along with the diary's ID.
                    rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&delID=" + objReader["DiaryID"].ToString() + "');return false;\" >彻底删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    if (Convert.ToInt32(objReader["IsTop"].ToString()) == 1)
                    {
                        rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&DiaryID=" + objReader["DiaryID"].ToString() + "&IsTop=0');return false;\" >取消</a>]";
                    }
                    else
                    {
                        rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&DiaryID=" + objReader["DiaryID"].ToString() + "&IsTop=1');return false;\" >推荐</a>]";
                    }
                    rt += "&nbsp;&nbsp;&nbsp;&nbsp;[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('DiaryModify.aspx?DiaryID=" + objReader["DiaryID"].ToString() + "');return false;\" >修改</a>]";
                    rt += "</td>\n";
                    rt += "</tr>\n";
                }
                objReader.Close();
                objReader.Dispose();

                // A footer row spanning all five columns holds the selection shortcuts and the
                // pager from FFunction.PageShow, given the base "?", the page count and the
                // current page.
                rt += "<tr>\n";
                rt += "<td colspan=\"5\" class=\"t_choose\" >\n";
                rt += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                rt += "<tr>\n";
                rt += "<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
                rt += "<td  align=\"right\">" + FFunction.PageShow("?" , pagecount, currentPage) + "&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
                rt += "</tr>\n";
                rt += "</table>\n";
                rt += "</td>\n";
                rt += "</tr>\n";

                rt += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_D01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return rt;
        }
        /// <summary>
        /// 删除日志
        /// </summary>
        /// <param name="ADiaryID"></param>
        public static void DiaryDel(string ADiaryID)
        {
            try
            {
                // Input like "3, x,5" becomes "3,5"; with no valid ID it becomes "0", which keeps
                // the IN list valid SQL.
                string idList = SafeIdList(ADiaryID);
                SqlDataReader objReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Diary] where [DiaryID] in (" + idList + ")", null);
                while (objReader.Read())
                {
                    // For each matched diary the file at its VisitURL is deleted first, then its
                    // row, and FCreate.HtmlCategory runs for its category only after the row is
                    // gone.
                    FFunction.FileDelete(objReader["VisitURL"].ToString());
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "delete from  [Mimero_Diary] where [DiaryID]=" + Convert.ToInt32(objReader["DiaryID"].ToString()), null);
                    FCreate.HtmlCategory(Convert.ToInt32(objReader["CategoryID"].ToString()));
                }
                objReader.Close();
                objReader.Dispose();
                // After the reader is closed, one statement deletes every ID in the list in a
                // single pass.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "delete from  [Mimero_Diary] where [DiaryID] in (" + idList + ")", null);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 列表评论
        /// </summary>
        public static string CommentList(int currentPage)
        {
            string rt = "";
            int pagesize = 15;
            try
            {
                // Same paging as DiaryList: 15 per page by descending CommentID, with the page
                // count rounded up the same way.
                int pagecount = ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Mimero_Comment]", null) + pagesize - 1) / pagesize;
                // The join to Mimero_Diary keeps only comments whose diary row exists and adds
                // that diary's Title and VisitURL for the first column.
                string sqlStr = "SELECT TOP " + pagesize + " [Mimero_Comment].*,[Mimero_Diary].[Title],[Mimero_Diary].[VisitURL] FROM [Mimero_Comment],[Mimero_Diary] WHERE [Mimero_Comment].[DiaryID]=[Mimero_Diary].[DiaryID]  and [CommentID] NOT IN (SELECT TOP " + pagesize * (currentPage - 1) + " [CommentID] FROM [Mimero_Comment]  ORDER BY [CommentID] DESC) ORDER BY  [CommentID] DESC";
                rt += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                rt += "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                rt += "<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
                rt += "<td class=\"t_title\" >日志</td>";
                rt += "<td class=\"t_title\" >昵称</td>";
                rt += "<td class=\"t_title\" >邮箱</td>";
                rt += "<td class=\"t_title\" >发布时间</td>";
                rt += "<td class=\"t_title\" >操作</td>";
                rt += "</tr>";
                SqlDataReader objReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, sqlStr, null);
                while (objReader.Read())
                {
                    rt += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
                    // Every row checkbox shares the name CommentID, so checked IDs post as one
                    // comma-separated value.
                    rt += "<td class=\"t_row\"><input name=\"CommentID\" type=\"checkbox\" id=\"CommentID\" value=\"" + objReader["CommentID"].ToString() + "\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
                    rt += "<td class=\"t_row\" ><a href=\"" + objReader["VisitURL"].ToString() + "\" target=\"_blank\">" + FFunction.OutputText(objReader["Title"].ToString()) + "</td>\n";
                    rt += "<td class=\"t_row\" title=\"说：" + objReader["Content"].ToString() + "\">" + FFunction.OutputText(objReader["Nickname"].ToString()) + "</td>\n";
                    rt += "<td class=\"t_row\" >" + FFunction.OutputText(objReader["Email"].ToString()) + "</td>\n";
                    rt += "<td class=\"t_row\" >" + string.Format("{0:G}", Convert.ToDateTime(objReader["AddTime"].ToString())) + "</td>\n";
                    rt += "<td class=\"t_row\" >";
                    // Comments offer only deletion, which carries the current Page and the
                    // CommentID as delID.
                    rt += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page=" + currentPage + "&delID=" + objReader["CommentID"].ToString() + "');return false;\" >彻底删除</a>]";
                    rt += "</td>\n";
                    rt += "</tr>\n";
                }
                objReader.Close();
                objReader.Dispose();

                rt += "<tr>\n";
                // The footer spans six columns to match the six header cells of this table.
                rt += "<td colspan=\"6\" class=\"t_choose\" >\n";
                rt += "<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                rt += "<tr>\n";
                rt += "<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
                rt += "<td  align=\"right\">" + FFunction.PageShow("?", pagecount, currentPage) + "&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
                rt += "</tr>\n";
                rt += "</table>\n";
                rt += "</td>\n";
                rt += "</tr>\n";

                rt += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_E04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return rt;
        }
        /// <summary>
        /// 删除评论
        /// </summary>
        /// <param name="ACommentID"></param>
        public static void CommentDel(string ACommentID)
        {
            try
            {
                // Duplicates in the list, such as "5,5", still match comment 5 once in the IN
                // clause, so each existing comment is handled once.
                SqlDataReader objReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Comment] where [CommentID] in (" + SafeIdList(ACommentID) + ")", null);
                while (objReader.Read())
                {
                    // Per comment, the row is deleted and its diary's CommentNum drops by 1 before
                    // FCreate.HtmlDiary runs for that diary; a diary losing two comments is
                    // decremented and passed to HtmlDiary twice.
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "delete from  [Mimero_Comment] where [CommentID]=" + Convert.ToInt32(objReader["CommentID"].ToString()), null);
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Diary] set [CommentNum]=[CommentNum]-1 where [DiaryID]=" + Convert.ToInt32(objReader["DiaryID"].ToString()), null);
                    FCreate.HtmlDiary(Convert.ToInt32(objReader["DiaryID"].ToString()));
                }
                objReader.Close();
                objReader.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("IF_E05<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 将逗号分隔的编号转换为只含整数的列表
        /// </summary>
        /// <param name="ids"></param>
        private static string SafeIdList(string ids)
        {
            // Splits on commas, trims each part, keeps only those int.TryParse accepts and rejoins
            // them with commas: "12, ab, 7" gives "12,7".
            string rt = "";
            if (ids != null)
            {
                foreach (string item in ids.Split(','))
                {
                    int id;
                    // Parsing and printing the int normalizes each ID, so " 007" becomes "7";
                    // items outside the int range fail TryParse and are dropped.
                    if (int.TryParse(item.Trim(), out id))
                    {
                        rt += (rt == "" ? "" : ",") + id;
                    }
                }
            }
            // An empty result, from null, "" or no valid items, returns "0", so the value is never
            // empty and always fits inside IN (...).
            return rt == "" ? "0" : rt;
        }
    }
}
