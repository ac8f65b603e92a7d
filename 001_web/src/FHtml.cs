/*
 * Builds static HTML pages from template files by filling placeholder tags with values from the
 * site config XML and from the Mimero_Label, Mimero_Column and Mimero_Info tables, then writes
 * each result under the site root. HtmlInfo renders one article page, HtmlColumn renders the
 * numbered list pages of a column whose ColumnType is 2, and HtmlIndex renders the home page.
 * HtmlAll deletes the folders of top-level columns, then rebuilds every article, every list column
 * and the home page, in that order, while reporting progress. Each page goes through a chain:
 * custom labels first, then block tags found by regex (loop, about, column, list), then column and
 * info fields, site fields, and export conditionals last. Most helpers report an error by writing
 * a labelled message to the current response and ending it, so all of this needs a live
 * HttpContext.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using FredCK.FCKeditorV2;
namespace Mimero.CMS
{
    /// <summary>
    /// Holds only static methods and keeps no state between calls; every value comes from the
    /// database, Config.xml or template files on each call.
    /// </summary>
    public class FHtml
    {
        public FHtml()
        {

        }

        //------------------------------------------------------------------
        /// <summary>
        /// HTML读取
        /// </summary>
        /// <param name="HtmlPath">HTML文件路径</param>
        /// <returns>HTML内容</returns>
        private static string HtmlRead(string HtmlPath)
        {
            // A missing or unreadable template gives this fixed message as the page text instead
            // of an exception, and that text then flows through the rest of the pipeline and is
            // written out.
            string returnStr = "模板不存在!";
            try
            {
                System.IO.StreamReader read = null;
                // MapPath resolves the virtual template path against the application root, and the
                // file is decoded as UTF-8.
                read = new System.IO.StreamReader(HttpContext.Current.Server.MapPath(HtmlPath), System.Text.Encoding.GetEncoding("utf-8"));
                returnStr = read.ReadToEnd();
                read.Close();
                // Only line feeds are removed, so carriage returns stay. Removing them lets the
                // block-tag patterns match tags that span several lines, because '.' in those
                // patterns does not match '\n'.
                returnStr = returnStr.Replace("\n", "");
            }
            catch
            {
                // Any read failure is ignored here, which leaves the placeholder message in
                // returnStr.
                ;
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static void HtmlCreate(string strHtml, string dirHtml, string fileHtml)
        {
            // CreateDirectory also creates any missing parent folders, so nested column paths such
            // as /a/b/ can be written on first use.
            if (!System.IO.Directory.Exists(HttpContext.Current.Server.MapPath(dirHtml)))
            {
                System.IO.Directory.CreateDirectory(HttpContext.Current.Server.MapPath(dirHtml));
            }
            try
            {
                System.IO.StreamWriter write = null;
                // fileHtml is appended straight onto the mapped directory path. Passing false for
                // append overwrites any existing file of that name.
                write = new System.IO.StreamWriter(HttpContext.Current.Server.MapPath(dirHtml) + fileHtml, false, System.Text.Encoding.GetEncoding("utf-8"));
                write.Write(strHtml);
                write.Flush();
                write.Close();
            }
            catch (Exception ex)
            {
                // A failed write puts the message in the response and ends it, so a batch run such
                // as HtmlAll stops at that file.
                HttpContext.Current.Response.Write(ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        //------------------------------------------------------------------
        private static string SiteReplace(string strHtml)
        {
            string returnStr = "";

            try
            {
                // Each of the three site values is read from Config.xml separately. string.Replace
                // changes every occurrence of a tag, not just the first.
                strHtml = strHtml.Replace("{site:name}", FFunction.XMLRead("/xml/Config.xml", "configuration.SiteName"));
                strHtml = strHtml.Replace("{site:keywords}", FFunction.XMLRead("/xml/Config.xml", "configuration.SiteKey"));
                strHtml = strHtml.Replace("{site:description}", FFunction.XMLRead("/xml/Config.xml", "configuration.SiteDes"));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_B01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string LabelReplace(string strHtml)
        {
            string returnStr = "";

            try
            {

                // Every row of Mimero_Label turns {custom:Name} into its content after
                // FFunction.OutputText. Because labels are applied first in every pipeline, a
                // label's content can itself hold site, column, info or block tags, and the later
                // steps expand them.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Label]", null);
                while (dr.Read())
                {
                    strHtml = strHtml.Replace("{custom:" + dr["LabelName"].ToString() + "}", FFunction.OutputText(dr["LabelContent"].ToString()));
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_B02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string ColumnReplace(string strHtml, int mColumnID)
        {
            string returnStr = "";
            try
            {
                // If no column has mColumnID, every {column:...} tag is left as it is.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Column] where [ColumnID]=" + mColumnID, null);
                if (dr.Read())
                {
                    strHtml = strHtml.Replace("{column:id}", dr["ColumnID"].ToString());
                    strHtml = strHtml.Replace("{column:name}", FFunction.OutputText(dr["ColumnName"].ToString()));
                    strHtml = strHtml.Replace("{column:keywords}", FFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{column:description}", FFunction.OutputText(dr["Description"].ToString()));
                    strHtml = strHtml.Replace("{column:link}", dr["VisitURL"].ToString());
                    // The parent is looked up by the current row's ParentID. If that lookup finds
                    // no row, {column:fid} and {column:fname} stay in the text unchanged. This
                    // reader is opened while dr is still open.
                    SqlDataReader drf = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Column] where [ColumnID]=" + Convert.ToInt32(dr["ParentID"].ToString()), null);
                    if (drf.Read())
                    {
                        strHtml = strHtml.Replace("{column:fid}", drf["ColumnID"].ToString());
                        strHtml = strHtml.Replace("{column:fname}", FFunction.OutputText(drf["ColumnName"].ToString()));
                    }
                    drf.Close(); drf.Dispose();
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_B03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string InfoReplace(string strHtml, int mInfoID, int TitleLen)
        {
            string returnStr = "";
            try
            {
                // Fills one article's fields into strHtml. If the InfoID has no row, the
                // {info:...} tags are returned untouched.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Info] where [InfoID]=" + mInfoID, null);
                if (dr.Read())
                {
                    strHtml = strHtml.Replace("{info:id}", dr["InfoID"].ToString());
                    // A TitleLen of 0 means the full title. Any other value passes the OutputText
                    // result to FFunction.stringCut with that length.
                    if (TitleLen == 0)
                    {
                        strHtml = strHtml.Replace("{info:title}", FFunction.OutputText(dr["Title"].ToString()));
                    }
                    else
                    {
                        strHtml = strHtml.Replace("{info:title}", FFunction.stringCut(FFunction.OutputText(dr["Title"].ToString()), TitleLen));
                    }
                    strHtml = strHtml.Replace("{info:pic}", dr["InfoPic"].ToString());
                    strHtml = strHtml.Replace("{info:intro}", FFunction.OutputText(dr["Intro"].ToString()));
                    strHtml = strHtml.Replace("{info:content}", FFunction.OutputText(dr["Content"].ToString()));
                    strHtml = strHtml.Replace("{info:author}", FFunction.OutputText(dr["Author"].ToString()));
                    strHtml = strHtml.Replace("{info:copyfrom}", FFunction.OutputText(dr["CopyFrom"].ToString()));
                    // PubTime is formatted twice: "G" gives the general date plus long time and
                    // "d" gives the short date, both following the current thread culture.
                    strHtml = strHtml.Replace("{info:time}", string.Format("{0:G}", Convert.ToDateTime(dr["PubTime"].ToString())));
                    strHtml = strHtml.Replace("{info:date}", string.Format("{0:d}", Convert.ToDateTime(dr["PubTime"].ToString())));
                    strHtml = strHtml.Replace("{info:keywords}", FFunction.OutputText(dr["Keywords"].ToString()));
                    strHtml = strHtml.Replace("{info:description}", FFunction.OutputText(dr["Description"].ToString()));
                    strHtml = strHtml.Replace("{info:link}", dr["VisitURL"].ToString());
                    // Replacing {info:point} does not touch {info:point_no}, because the shorter
                    // tag includes its closing brace. Both emit a script tag pointing at
                    // InfoPoint.aspx for this InfoID, and the _no variant adds tj=false.
                    strHtml = strHtml.Replace("{info:point}", "<script type=\"text/javascript\" src=\"/common/InfoPoint.aspx?ID=" + dr["InfoID"].ToString() + "\"></script>");
                    strHtml = strHtml.Replace("{info:point_no}", "<script type=\"text/javascript\" src=\"/common/InfoPoint.aspx?ID=" + dr["InfoID"].ToString() + "&tj=false\"></script>");
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_B04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            returnStr = strHtml;
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string mimero_loop(string returnStr)
        {
            try
            {
                // The lazy pattern runs from "{mimero:loop(" to the first "{/mimero:loop}", so
                // loop blocks cannot be nested. Replace swaps every identical copy at once, so
                // later matches of the same text find nothing left to replace.
                string mPattern = @"\{mimero:loop\(.*?\{\/mimero:loop\}";
                MatchCollection mc = Regex.Matches(returnStr, mPattern);
                foreach (Match m in mc)
                {
                    returnStr = returnStr.Replace(m.ToString(), loopReplace(m.ToString()));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string loopReplace(string TagStr)
        {
            string returnStr = "";
            try
            {
                string section = "";
                string tmpReturnStr = "";
                // Extracts the argument list by position. For "{mimero:loop(8,20)}…", "(" is at 12
                // and ")" at 17, so Substring(13, 17-13) gives "8,20". Arguments are the item
                // count, title length, order flag and column IDs.
                section = TagStr.Substring(TagStr.IndexOf("(") + 1, (TagStr.IndexOf(")") - 13)).Trim();
                string[] sectionArray = section.Split(',');
                // The count goes through FFunction.ExportNumber with 5 as its second argument, and
                // the result is concatenated into "select top".
                int listnum = FFunction.ExportNumber(sectionArray[0], 5);
                int titlelen = 0;
                if (sectionArray.Length > 1)
                {
                    titlelen = FFunction.ExportNumber(sectionArray[1], 0);
                }
                // Order flag 1 puts elite items first, flag 2 sorts by TotalPoint, and any other
                // value or a missing flag keeps newest-first by PubTime.
                string listby = "[PubTime] DESC,[InfoID] DESC";
                if (sectionArray.Length > 2)
                {
                    int listflag = FFunction.ExportNumber(sectionArray[2], 0);
                    if (listflag == 1)
                    {
                        listby = "[IsElite] DESC,[PubTime] DESC,[InfoID] DESC";
                    }
                    if (listflag == 2)
                    {
                        listby = "[TotalPoint] DESC,[InfoID] DESC";
                    }
                }
                // With no fourth argument, items come from every ColumnType 2 column listed by
                // GetAColumnID.
                string listcolumn = " and [ColumnID] in (" + GetAColumnID() + ") ";
                if (sectionArray.Length > 3)
                {
                    // A fourth argument of "" or "0" keeps that default. Otherwise it is a
                    // '|'-separated ID list, so "(10,0,1,3|7)" gives " and [ColumnID] in (3,7) ".
                    // Each part passes through ExportNumber before it is joined.
                    if (string.Compare("", sectionArray[3].ToString()) != 0 & string.Compare("0", sectionArray[3].ToString()) != 0)
                    {
                        string[] columnArray = sectionArray[3].ToString().Split('|');
                        for (int i = 0; i < columnArray.Length; i++)
                        {
                            columnArray[i] = FFunction.ExportNumber(columnArray[i], 0).ToString();
                        }
                        listcolumn = " and [ColumnID] in (" + string.Join(",", columnArray) + ") ";
                    }
                }
                // Skipping two characters past ")" also drops the "}" that closes the opening tag.
                // What remains, minus the closing tag, is the per-item template.
                tmpReturnStr = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/mimero:loop}", "");
                // Items inside a loop use the point_no form of the point script.
                tmpReturnStr = tmpReturnStr.Replace("{info:point}", "{info:point_no}");
                // Unlike loop_list, this query has no [IsAudit] condition.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select top " + listnum + " * from [Mimero_Info] where 1=1 " + listcolumn + " order by " + listby, null);
                while (dr.Read())
                {
                    // Each row is rendered by re-querying its article and column through
                    // InfoReplace and ColumnReplace, and the results are concatenated. With no
                    // rows, the block becomes an empty string.
                    string conStr = InfoReplace(tmpReturnStr, Convert.ToInt32(dr["InfoID"].ToString()), titlelen);
                    conStr = ColumnReplace(conStr, Convert.ToInt32(dr["ColumnID"].ToString()));
                    returnStr = returnStr + conStr;
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string mimero_about(string returnStr, int mInfoID)
        {
            try
            {
                // Same lazy matching as mimero_loop, but the block lists articles related to
                // mInfoID.
                string mPattern = @"\{mimero:about\(.*?\{\/mimero:about\}";
                MatchCollection mc = Regex.Matches(returnStr, mPattern);
                foreach (Match m in mc)
                {
                    returnStr = returnStr.Replace(m.ToString(), aboutReplace(m.ToString(), mInfoID));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_C02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string aboutReplace(string TagStr, int mInfoID)
        {
            string returnStr = "";
            try
            {
                string keywordstr = "";
                // Related items are found through the current article's Keywords. Full-width
                // commas are turned into ASCII commas before the list is split.
                string keywords = (string)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [Keywords] from [Mimero_Info] where [InfoID]=" + mInfoID, null);
                keywords = keywords.Trim().Replace("，", ",");
                // Empty keywords add no extra condition, so the query falls back to every other
                // article in the list columns.
                if (string.Compare("", keywords) != 0)
                {
                    string[] keywordsArray = keywords.Split(',');
                    for (int i = 0; i < keywordsArray.Length; i++)
                    {
                        // Single quotes are doubled so each keyword stays inside its SQL string
                        // literal.
                        string keyword = keywordsArray[i].ToString().Replace("'", "''");
                        if (i == 0)
                        {
                            keywordstr = keywordstr + " ([Title] like '%" + keyword + "%') or ([Keywords] like '%" + keyword + "%') ";
                        }
                        else
                        {
                            keywordstr = keywordstr + " or ([Title] like '%" + keyword + "%') or ([Keywords] like '%" + keyword + "%') ";
                        }
                    }
                    keywordstr = " and ( " + keywordstr + " )";
                }
                string aboutcolumn = GetAColumnID();
                string section = "";
                string tmpReturnStr = "";
                // The "{mimero:about(" prefix is one character longer than the loop prefix, so "("
                // is at 13 and the arguments start at 14.
                section = TagStr.Substring(TagStr.IndexOf("(") + 1, (TagStr.IndexOf(")") - 14)).Trim();
                string[] sectionArray = section.Split(',');
                // Arguments mirror the loop tag (count, title length, order flag), with
                // ExportNumber given 4 here. This tag has no column argument.
                int listnum = FFunction.ExportNumber(sectionArray[0], 4);
                int titlelen = 0;
                if (sectionArray.Length > 1)
                {
                    titlelen = FFunction.ExportNumber(sectionArray[1], 0);
                }
                string listby = "[PubTime] DESC,[InfoID] DESC";
                if (sectionArray.Length > 2)
                {
                    int listflag = FFunction.ExportNumber(sectionArray[2], 0);
                    if (listflag == 1)
                    {
                        listby = "[IsElite] DESC,[PubTime] DESC,[InfoID] DESC";
                    }
                    if (listflag == 2)
                    {
                        listby = "[TotalPoint] DESC,[InfoID] DESC";
                    }
                }
                tmpReturnStr = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/mimero:about}", "");
                // Excludes the article itself and limits results to list columns. Items are
                // rendered exactly as in loopReplace.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select top " + listnum + " * from [Mimero_Info] where [InfoID]<>" + mInfoID + " and [ColumnID] in (" + aboutcolumn + ") " + keywordstr + " order by " + listby, null);
                while (dr.Read())
                {
                    string conStr = InfoReplace(tmpReturnStr, Convert.ToInt32(dr["InfoID"].ToString()), titlelen);
                    conStr = ColumnReplace(conStr, Convert.ToInt32(dr["ColumnID"].ToString()));
                    returnStr = returnStr + conStr;
                }
                dr.Close(); dr.Dispose();

            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_C02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string mimero_export(string returnStr)
        {
            try
            {
                // An export tag ends at the first ")}", so its arguments cannot contain that pair.
                string mPattern = @"\{mimero:export\(.*?\)\}";
                MatchCollection mc = Regex.Matches(returnStr, mPattern);
                foreach (Match m in mc)
                {
                    returnStr = returnStr.Replace(m.ToString(), exportReplace(m.ToString()));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_C03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string exportReplace(string TagStr)
        {
            string returnStr = "";
            try
            {
                string section = "";
                // "{mimero:export(" puts "(" at 14, and the arguments start at 15. The arguments
                // are choices, value, output and an optional else-output.
                section = TagStr.Substring(TagStr.IndexOf("(") + 1, (TagStr.IndexOf(")") - 15)).Trim();
                string[] sectionarray = section.Split(',');
                string[] arrsel = sectionarray[0].ToString().Split('|');
                string replacestr = sectionarray[1].ToString();
                string exportstr = sectionarray[2].ToString();
                string elsestr = "";
                if (sectionarray.Length > 3)
                {
                    elsestr = sectionarray[3].ToString();
                }
                // Parts are not trimmed, so "{mimero:export(3|5,5,on,off)}" gives "on" but a space
                // before the 5 gives "off". Export runs after column and info replacement, so the
                // value can be an already-filled tag such as {column:id}. Fewer than three
                // arguments throw and end the response.
                if (Array.IndexOf(arrsel, replacestr) > -1)
                {
                    returnStr = exportstr;
                }
                else
                {
                    returnStr = elsestr;
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_C03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string mimero_column(string returnStr, int mColumnID)
        {
            try
            {
                // Column blocks are matched lazily up to the first "{/mimero:column}", as with
                // loops.
                string mPattern = @"\{mimero:column\(.*?\{\/mimero:column\}";
                MatchCollection mc = Regex.Matches(returnStr, mPattern);
                foreach (Match m in mc)
                {
                    returnStr = returnStr.Replace(m.ToString(), columnReplace(m.ToString(), mColumnID));
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_C04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string columnReplace(string TagStr, int mColumnID)
        {
            string returnStr = "";
            try
            {
                string cssname = "";
                // By default the block lists the siblings of mColumnID, meaning the children of
                // its ParentID.
                int ColumnID = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [ParentID] from [Mimero_Column] where [ColumnID]=" + mColumnID, null);
                string section = "";
                string tmpReturnStr = "";
                section = TagStr.Substring(TagStr.IndexOf("(") + 1, (TagStr.IndexOf(")") - 15)).Trim();
                // An optional first argument is the text placed into {column:current} for the
                // matching column. An optional second argument replaces the parent, so "(on,0)"
                // lists the children of 0.
                if (section.Length > 0)
                {
                    string[] sectionArray = section.Split(',');
                    cssname = sectionArray[0].ToString();
                    if (sectionArray.Length > 1)
                    {
                        ColumnID = FFunction.ExportNumber(sectionArray[1], 0);
                    }
                }
                tmpReturnStr = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/mimero:column}", "");
                // Children are ordered by OrderID, then ColumnID, and each one is rendered through
                // ColumnReplace.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Column] where  [ParentID]=" + ColumnID + " order by [OrderID],[ColumnID]", null);
                while (dr.Read())
                {
                    string conStr = ColumnReplace(tmpReturnStr, Convert.ToInt32(dr["ColumnID"].ToString()));
                    // Only the child whose ID equals mColumnID gets cssname. Every other child has
                    // {column:current} removed.
                    if (Convert.ToInt32(dr["ColumnID"].ToString()) == mColumnID)
                    {
                        conStr = conStr.Replace("{column:current}", cssname);
                    }
                    else
                    {
                        conStr = conStr.Replace("{column:current}", "");
                    }
                    returnStr = returnStr + conStr;
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_C04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        public static void HtmlInfo(int mInfoID)
        {
            /********************************************
			步骤：
			1、得到基本信息和模板信息。
			2、修改【文章】代码中的更新URL
			3、修改【栏目】代码中的更新URL
			4、替换模板信息中的标签
			5、保存该文章静态文件
			*********************************************/
            int mInfoIDFlag = mInfoID;
            //步骤1、得到基本信息和模板信息。
            if (mInfoID == 0)
            {
                mInfoID = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [InfoID] from [Mimero_Info] order by [InfoID] DESC", null);
            }
            string HtmlString = "";
            string HtmlDir = "";
            string HtmlFile = "";

            // Only ColumnID and AddTime are read. They decide the template, the output path and
            // the column-level tags.
            SqlDataReader didr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "Select [ColumnID],[AddTime] from [Mimero_Info] where [InfoID]=" + mInfoID, null);
            if (didr.Read())
            {
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Column] where [ColumnID]=" + Convert.ToInt32(didr["ColumnID"].ToString()), null);
                if (dr.Read())
                {
                    // The article template comes from the owning column's InfoTemplate path.
                    HtmlString = HtmlRead(dr["InfoTemplate"].ToString());
                    //步骤2、修改【文章】代码中的更新URL
                    if (Convert.ToInt32(dr["ColumnType"].ToString()) == 2)
                    {
                        // In list columns, articles go into year/month subfolders of the column
                        // directory. Month is appended as a plain integer with no leading zero.
                        // The file name is GetDateName(AddTime), then InfoID, then the configured
                        // suffix.
                        HtmlDir = GetDir(Convert.ToInt32(didr["ColumnID"].ToString())) + "" + System.Convert.ToDateTime(didr["AddTime"].ToString()).Year + "/" + System.Convert.ToDateTime(didr["AddTime"].ToString()).Month + "/";
                        HtmlFile = FFunction.GetDateName(System.Convert.ToDateTime(didr["AddTime"].ToString())) + "" + (mInfoID) + "" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                    }
                    else
                    {
                        // In any other column type, the article is the column's only page: it
                        // becomes index plus suffix in the column folder, and the column's
                        // VisitURL is updated to point at it.
                        HtmlDir = GetDir(Convert.ToInt32(didr["ColumnID"].ToString()));
                        HtmlFile = "index" + "" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                        FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [VisitURL]=@VisitURL where [ColumnID]=" + Convert.ToInt32(didr["ColumnID"].ToString()), new SqlParameter[] { new SqlParameter("@VisitURL", HtmlDir + "" + HtmlFile) });
                    }
                }
                // If the column row is missing, HtmlString, HtmlDir and HtmlFile stay empty for
                // the steps that follow.
                dr.Close(); dr.Dispose();
                //修改文章地址
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Info] set [VisitURL]=@VisitURL where [InfoID]=" + mInfoID, new SqlParameter[] { new SqlParameter("@VisitURL", HtmlDir + "" + HtmlFile) });

                //步骤4、替换模板信息中的标签
                HtmlString = LabelReplace(HtmlString);
                // Block tags are expanded before the page-level ColumnReplace and InfoReplace, so
                // each block item is filled from its own row. Any column or info tags left after
                // that refer to this article. Export runs last, after its value tags have been
                // filled.
                HtmlString = mimero_loop(HtmlString);
                HtmlString = mimero_about(HtmlString, mInfoID);
                HtmlString = mimero_column(HtmlString, Convert.ToInt32(didr["ColumnID"].ToString()));
                HtmlString = ColumnReplace(HtmlString, Convert.ToInt32(didr["ColumnID"].ToString()));
                HtmlString = InfoReplace(HtmlString, mInfoID, 0);
                HtmlString = SiteReplace(HtmlString);
                HtmlString = mimero_export(HtmlString);

                //步骤5、保存该文章静态文件
                HtmlCreate(HtmlString, HtmlDir, HtmlFile);

                // Only the "newest article" call also regenerates the list pages of its column.
                // HtmlAll passes real IDs and rebuilds the columns once at the end.
                if (mInfoIDFlag == 0)
                {
                    HtmlColumn(Convert.ToInt32(didr["ColumnID"].ToString()));
                }
            }
            didr.Close(); didr.Dispose();
        }
        //------------------------------------------------------------------
        public static void HtmlColumn(int mColumnID)
        {
            /********************************************
			步骤：
			1、得到该栏目模板信息
			2、分离标签
			3、循环生成各页面
			4、保存各列表静态文件
			*********************************************/
            try
            {
                string HtmlString = "";
                //步骤1、得到该栏目模板信息
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Column] where [ColumnType]=2 and [ColumnID]=" + mColumnID, null);
                if (dr.Read())
                {
                    HtmlString = HtmlRead(dr["ColumnTemplate"].ToString());
                    //步骤2、分离标签
                    string mListString = "", HtmlDir = "", HtmlFile = "";
                    HtmlDir = GetDir(mColumnID);
                    // Only the first list block is used. Any further list blocks are left in the
                    // text as they are.
                    string mPattern = @"\{mimero:list\(.*?\{\/mimero:list\}";
                    MatchCollection mc = Regex.Matches(HtmlString, mPattern);
                    // Without a list block no page file is written, yet the column's VisitURL is
                    // still set to index plus suffix in its folder after this branch.
                    if (mc.Count > 0)
                    {
                        mListString = mc[0].ToString();
                        // GetPageNum counts audited articles in this column to decide how many
                        // files to write.
                        int mPageNum = GetPageNum(mListString, mColumnID);
                        //步骤3、循环生成各页面
                        for (int i = 0; i < mPageNum; i++)
                        {
                            // Page 1 is written as index plus suffix, and page N as index_N plus
                            // suffix, matching the links HtmlPage builds.
                            HtmlFile = "index_" + (i + 1) + "" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                            if (i == 0)
                            {
                                HtmlFile = "index" + "" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                            }
                            // Each page starts again from the raw template, so label, loop and
                            // column expansion are repeated for every page.
                            string tmpHtmlString = HtmlString;
                            tmpHtmlString = LabelReplace(tmpHtmlString);
                            tmpHtmlString = mimero_loop(tmpHtmlString);
                            tmpHtmlString = mimero_column(tmpHtmlString, mColumnID);
                            // The list block is replaced with this page's slice, and {mimero:page}
                            // gets the pager. The 1-based page number is passed to both.
                            tmpHtmlString = tmpHtmlString.Replace(mListString, loop_list(mListString, mColumnID, i + 1));
                            tmpHtmlString = tmpHtmlString.Replace("{mimero:page}", HtmlPage(HtmlDir, mPageNum, i + 1));
                            tmpHtmlString = ColumnReplace(tmpHtmlString, mColumnID);
                            tmpHtmlString = SiteReplace(tmpHtmlString);
                            tmpHtmlString = mimero_export(tmpHtmlString);
                            HtmlCreate(tmpHtmlString, HtmlDir, HtmlFile);
                        }
                    }
                    //步骤4、保存各列表静态文件
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [VisitURL]=@VisitURL where [ColumnID]=" + mColumnID, new SqlParameter[] { new SqlParameter("@VisitURL", HtmlDir + "index" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix")) });
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("HB02" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        //------------------------------------------------------------------
        private static string loop_list(string TagStr, int mColumnID, int currentPage)
        {
            string returnStr = "";
            try
            {
                string section = "";
                string tmpReturnStr = "";
                // Same argument extraction as the loop tag, since "{mimero:list(" also has its "("
                // at 12.
                section = TagStr.Substring(TagStr.IndexOf("(") + 1, (TagStr.IndexOf(")") - 13)).Trim();
                string[] sectionArray = section.Split(',');
                // The count is parsed with Convert.ToInt32 rather than ExportNumber, so a
                // non-numeric count throws and is reported by the catch block.
                int listnum = Convert.ToInt32(sectionArray[0].ToString());
                int titlelen = 0;
                if (sectionArray.Length > 1)
                {
                    titlelen = FFunction.ExportNumber(sectionArray[1], 0);
                }
                string listby = "[PubTime] DESC,[InfoID] DESC";
                if (sectionArray.Length > 2)
                {
                    int listflag = FFunction.ExportNumber(sectionArray[2], 0);
                    if (listflag == 1)
                    {
                        listby = "[IsElite] DESC,[PubTime] DESC,[InfoID] DESC";
                    }
                    if (listflag == 2)
                    {
                        listby = "[TotalPoint] DESC,[InfoID] DESC";
                    }
                }
                tmpReturnStr = TagStr.Substring(TagStr.IndexOf(")") + 2).Replace("{/mimero:list}", "");
                // Pages by exclusion: with 10 items per page on page 3, the inner query takes the
                // first 20 IDs in the same order, and the outer query returns the next 10. Both
                // parts keep only audited articles of this column.
                string qStr = "SELECT TOP " + listnum + " * FROM [Mimero_Info] WHERE [IsAudit]=1 and [ColumnID]=" + mColumnID + " and ([InfoID] NOT IN (SELECT TOP " + (listnum * (currentPage - 1)) + " [InfoID] FROM [Mimero_Info] where [IsAudit]=1 and [ColumnID]=" + mColumnID + "  ORDER BY " + listby + ")) ORDER BY " + listby;
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, qStr, null);
                while (dr.Read())
                {
                    string conStr = InfoReplace(tmpReturnStr, Convert.ToInt32(dr["InfoID"].ToString()), titlelen);
                    conStr = ColumnReplace(conStr, Convert.ToInt32(dr["ColumnID"].ToString()));
                    returnStr = returnStr + conStr;
                }
                dr.Close(); dr.Dispose();

            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("HF03" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static int GetPageNum(string TagStr, int mColumnID)
        {
            int returnInt = 1;
            try
            {
                string section = "";
                // No Trim is applied here, but Convert.ToInt32 accepts surrounding white space.
                section = TagStr.Substring(TagStr.IndexOf("(") + 1, (TagStr.IndexOf(")") - 13));
                string[] sectionArray = section.Split(',');
                int listnum = Convert.ToInt32(sectionArray[0].ToString());
                // Ceiling division: 25 articles at 10 per page gives (25+9)/10 = 3 pages. 0
                // articles gives 0, which is then raised to 1. A count of zero or one that cannot
                // be parsed throws, and returnInt stays 1.
                returnInt = ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Mimero_Info] WHERE [IsAudit]=1 and [ColumnID]=" + mColumnID, null) + listnum - 1) / listnum;
                //没有信息的栏目也生成首页
                if (returnInt < 1) returnInt = 1;
            }
            catch
            {

            }
            return returnInt;
        }
        //------------------------------------------------------------------
        public static void HtmlIndex()
        {
            try
            {
                string HtmlString = "";
                string HtmlDir = "";
                string HtmlFile = "";
                // The home page template path comes from Config.xml, and the output is index plus
                // suffix at the site root.
                HtmlString = HtmlRead(FFunction.XMLRead("/xml/Config.xml", "configuration.IndexTemplate"));
                HtmlDir = "/";
                HtmlFile = "index" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix");
                // No column or info context exists here, so only labels, loop blocks, site tags
                // and export tags are processed.
                HtmlString = LabelReplace(HtmlString);
                HtmlString = mimero_loop(HtmlString);
                HtmlString = SiteReplace(HtmlString);
                HtmlString = mimero_export(HtmlString);
                // The IndexUpdate.aspx script tag is appended after the rendered HTML, outside any
                // closing tags the template contains.
                HtmlString = HtmlString + "<script type=\"text/javascript\" src=\"/common/IndexUpdate.aspx\"></script>";

                // Any failure while building the home page is swallowed, with no message.
                HtmlCreate(HtmlString, HtmlDir, HtmlFile);
            }
            catch
            {
            }
        }
        //------------------------------------------------------------------
        public static void HtmlAll(string returnURL)
        {
            try
            {
                // Progress goes through FProgressBar and ends with finishProgress, which receives
                // returnURL.
                FProgressBar.beginProgress();
                int mInfoNum = 0, mInfoCount = 0;
                mInfoCount = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Info]", null);
                // Raising the count to 1 keeps the percentage divisions from dividing by zero on
                // an empty table.
                if (mInfoCount < 1) mInfoCount = 1;
                FProgressBar.setProgress(System.Convert.ToString((mInfoNum * 100) / mInfoCount), "正在清空垃圾文件");
                // Folders of top-level columns are deleted before regeneration, together with the
                // article files under them.
                AllHtmlDelete();
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Info]", null);
                while (dr.Read())
                {
                    mInfoNum++;
                    // The message shows the article's stored VisitURL from before it is
                    // regenerated.
                    FProgressBar.setProgress(System.Convert.ToString((mInfoNum * 100) / mInfoCount), "正在生成：&nbsp;" + dr["VisitURL"].ToString());
                    // Every article is regenerated, audited or not, with its real ID, so HtmlInfo
                    // does not rebuild the column each time.
                    HtmlInfo(Convert.ToInt32(dr["InfoID"].ToString()));
                }
                dr.Close(); dr.Dispose();
                FProgressBar.setProgress(System.Convert.ToString((mInfoNum * 100) / mInfoCount), "正在创建栏目列表");
                // Column lists and the home page are built after all articles, so they pick up the
                // regenerated VisitURL values.
                HtmlAllColumn();
                HtmlIndex();
                FProgressBar.finishProgress(returnURL);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("HB05<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        //------------------------------------------------------------------
        private static void HtmlAllColumn()
        {
            try
            {
                // Regenerates every ColumnType 2 column. An exception escaping one column is
                // ignored, and the loop goes on to the next.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID] from [Mimero_Column] where [ColumnType]=2", null);
                while (dr.Read())
                {
                    try
                    {
                        HtmlColumn(Convert.ToInt32(dr["ColumnID"].ToString()));
                    }
                    catch
                    {
                        ;
                    }
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_D04.1<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        //------------------------------------------------------------------
        private static string GetAColumnID()
        {
            string returnStr = "";
            try
            {
                // Builds a comma list of list-column IDs for "in (…)" clauses, for example
                // "2,5,9".
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID] from [Mimero_Column] where [ColumnType]=2", null);
                while (dr.Read())
                {
                    returnStr = returnStr + dr["ColumnID"].ToString() + ",";
                }
                dr.Close(); dr.Dispose();
                // Removes the trailing comma. With no list columns, returnStr is empty and
                // Substring(0, -1) throws, which is reported and ends the response.
                returnStr = returnStr.Substring(0, (returnStr.Length - 1));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_E01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string GetDir(int mColumnID)
        {
            string returnStr = "";
            try
            {
                // GetDir_Rec yields directories from child to root, such as "news|site|". The
                // trailing '|' is cut, the parts are reversed and joined, giving "/site/news/".
                string tmpStr = GetDir_Rec("", mColumnID);
                // If the column is not found, tmpStr is empty, and this Substring throws and is
                // reported.
                tmpStr = tmpStr.Substring(0, (tmpStr.Length - 1));
                string[] tmpStrArray = tmpStr.Split('|');
                Array.Reverse(tmpStrArray);
                for (int i = 0; i < tmpStrArray.Length; i++)
                {
                    returnStr = returnStr + "/" + tmpStrArray[i].ToString();
                }
                returnStr = returnStr + "/";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_E02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string GetDir_Rec(string returnStr, int mColumnID)
        {
            try
            {
                // Walks up the tree one query per level and appends this column's ColumnDir before
                // its ancestors'. It stops at ParentID 0 or when no row is found.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select [ParentID],[ColumnDir] from [Mimero_Column] where [ColumnID]=" + mColumnID, null);
                if (dr.Read())
                {
                    returnStr = returnStr + dr["ColumnDir"].ToString() + "|";
                    if (Convert.ToInt32(dr["ParentID"].ToString()) != 0)
                    {
                        returnStr = returnStr + GetDir_Rec("", Convert.ToInt32(dr["ParentID"].ToString()));
                    }
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_E02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static string HtmlPage(string PageURL, int PageCount, int CurrentPage)
        {
            string returnStr = "";
            try
            {
                string LeftPage = "";
                // PageURL is reset to empty, so each link is a bare file name resolved against the
                // list page's own folder.
                PageURL = "";

                // Pages are shown in windows of ten. For CurrentPage 13, (13+9)/10 = 2, so h = 20
                // and t = 11. h is then capped at PageCount.
                int ShowPageNumberSet = (CurrentPage + 9) / 10;
                int h = ShowPageNumberSet * 10;
                int t = h - 9;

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
                    // Page 1 has no index_1 file, so the previous link from page 2 points at the
                    // index file.
                    if (CurrentPage == 2)
                    {
                        LeftPage = LeftPage + "<a href=\"" + PageURL + "index" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">上一页</a>&nbsp;";
                    }
                    else
                    {
                        LeftPage = LeftPage + "<a href=\"" + PageURL + "index_" + (CurrentPage - 1) + "" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">上一页</a>&nbsp;";
                    }
                }
                for (int i = t; i < h + 1; i++)
                {
                    // Inside the window, the current page is a plain span and the other pages are
                    // links. Page 1 links to index, and others link to index_N.
                    if (i == 1)
                    {
                        if (i == CurrentPage)
                        {
                            LeftPage = LeftPage + "<span>" + i + "</span>&nbsp;";
                        }
                        else
                        {
                            LeftPage = LeftPage + "<a href=\"" + PageURL + "index" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">" + i + "</a>&nbsp;";
                        }
                    }
                    else
                    {
                        if (i == CurrentPage)
                        {
                            LeftPage = LeftPage + "<span>" + i + "</span>&nbsp;";
                        }
                        else
                        {
                            LeftPage = LeftPage + "<a href=\"" + PageURL + "index_" + i + "" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">" + i + "</a>&nbsp;";
                        }
                    }
                }
                // A next link is added only before the last page.
                if (CurrentPage < PageCount)
                {
                    LeftPage = LeftPage + "<a href=\"" + PageURL + "index_" + (CurrentPage + 1) + "" + FFunction.XMLRead("/xml/Config.xml", "configuration.FileSuffix") + "\">下一页</a>";
                }
                // Ends with a summary of the current page against the total page count.
                LeftPage = LeftPage + "&nbsp;&nbsp;&nbsp;第" + CurrentPage + "页/总" + PageCount + "页";
                returnStr = LeftPage;
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_E03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }
        //------------------------------------------------------------------
        private static void AllHtmlDelete()
        {
            try
            {
                // Only columns with ParentID 0 are visited. Deleting each one's folder through
                // FFunction.FolderDelete removes nested columns and dated article folders with it.
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID] from [Mimero_Column] where [ParentID]=0", null);
                while (dr.Read())
                {
                    try
                    {
                        // A failure on one folder is ignored, so the remaining folders are still
                        // deleted. The root index file is not touched here.
                        FFunction.FolderDelete(GetDir(Convert.ToInt32(dr["ColumnID"].ToString())));
                    }
                    catch
                    {
                        ;
                    }
                }
                dr.Close(); dr.Dispose();
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("CH_E04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }


    }
}
