/*
 * Admin list page for Mimero_Label that renders one page of FInfo.LabelList and deletes labels by
 * id. A delete can come from a delID query value on any load, or from the LabelID values posted
 * with Button1. Both paths clean the ids through ToIdList and then redirect to the same page
 * number.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Mimero.CMS
{
    public partial class admin_Info_LabelShow : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlTableCell show_content;
        protected Button Button1;
        protected HtmlForm form1;

        #region 载入
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            // Page defaults to 1 when the request has no Page value.
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }

            // The list is built before any delete runs. The redirect that follows a delete
            // replaces this response, so the next load shows the updated list.
            show_content.InnerHtml = FInfo.LabelList(Page);

            if (Request["delID"] != null)
            {
                // Response.Redirect ends the request here. When delID is present, Button1_Click
                // does not run on that request.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "delete from [Mimero_Label] where [LabelID] in (" + ToIdList(Request["delID"].ToString()) + ")", null);
                Response.Redirect("LabelShow.aspx?page=" + Page);
            }
        }
        #endregion

        #region 删除
        protected void Button1_Click(object sender, EventArgs e)
        {
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }

            // Several checked boxes that share the name LabelID arrive as one comma-joined string,
            // which ToIdList splits.
            if (Request["LabelID"] != null)
            {
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "delete from [Mimero_Label] where [LabelID] in (" + ToIdList(Request["LabelID"].ToString()) + ")", null);
                Response.Redirect("LabelShow.aspx?page=" + Page);
            }
        }
        #endregion

        /// <summary>
        /// Splits the input on commas and keeps only entries that parse as integers, normalised by
        /// int.ToString, then rejoins them. For example, "4, x,007" becomes "4,7". If nothing
        /// parses, it returns "0" so the IN list is never empty.
        /// </summary>
        private static string ToIdList(string value)
        {
            List<string> ids = new List<string>();
            foreach (string s in value.Split(','))
            {
                int id;
                if (int.TryParse(s.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return ids.Count > 0 ? string.Join(",", ids.ToArray()) : "0";
        }
    }
}
