/*
 * Lists the info items of one column and handles two actions on them, selected by request values:
 * setting an elite flag on a set of items and deleting items. Both actions read ColumnID and Page
 * from the request and pass comma-separated id lists through SafeIdList before putting them into a
 * SQL IN clause. After each change the handler redirects back to the same column and page.
 * Deletions read the affected column first and then regenerate that column's HTML through
 * FHtml.HtmlColumn.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
namespace Mimero.CMS
{
    public partial class admin_Info_InfoShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            // ColumnID is used in the column-name query, in the add link and in every redirect.
            int ColumnID = FFunction.RequestIsNumber("ColumnID");
            
            // The breadcrumb and title are built only on the first request, not on postbacks.
            if (!IsPostBack)
            {
                string ColumnName = (string)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnName] from [Mimero_Column] where [ColumnID]=" + ColumnID, null);
                pLocation.InnerHtml = "当前位置：信息管理&nbsp;&gt;&gt;&nbsp;" + ColumnName;
                pTitle.InnerHtml = ColumnName + "&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect('InfoAdd.aspx?ColumnID=" + ColumnID + "');return false;\"><strong>+</strong>添加" + ColumnName + "</a>";
            }
            int Pages = 1;
            if (Request["Page"] != null)
            {
                // Page defaults to 1 when absent. With ?Page=3, Pages is 3 and is passed both to
                // InfoList and to the redirect URL.
                Pages = Convert.ToInt32(Request["Page"].ToString());
            }
            // The list is rendered before the actions below run, but each action redirects, so the
            // page that is finally shown is a fresh load with the updated list.
            show_content.InnerHtml = FInfo.InfoList(ColumnID, Pages);
            if (Request["IsElite"] != null)
            {
                // The flag value is converted to an int. The ids are filtered first, so InfoID=5,
                // x,7 updates items 5 and 7.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Info] set [IsElite]=" + Convert.ToInt32(Request["IsElite"].ToString()) + " where [InfoID] in (" + SafeIdList(Request["InfoID"].ToString()) + ")", null);
                Response.Redirect("InfoShow.aspx?ColumnID=" + ColumnID + "&page=" + Pages);
            }
            if (Request["delID"] != null)
            {
                // The column is read before the delete because the rows no longer exist
                // afterwards. With several ids, the column of whichever row comes back first is
                // used.
                int InfoColumnID = Convert.ToInt32(FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [Mimero_Info] where [InfoID] in (" + SafeIdList(Request["delID"].ToString()) + ")", null));
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "delete from  [Mimero_Info] where [InfoID] in (" + SafeIdList(Request["delID"].ToString()) + ")", null);
                // Regenerates the column's HTML so it no longer contains the deleted items.
                FHtml.HtmlColumn(InfoColumnID);
                Response.Redirect("InfoShow.aspx?ColumnID=" + ColumnID + "&page=" + Pages);
            }
        }

        /// <summary>
        /// Runs the same delete, regenerate and redirect sequence as the delID branch, but takes
        /// its ids from the InfoID request value.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            int ColumnID = FFunction.RequestIsNumber("ColumnID");
            int Pages = 1;
            if (Request["Page"] != null)
            {
                Pages = Convert.ToInt32(Request["Page"].ToString());
            }
            if (Request["InfoID"] != null)
            {
                int InfoColumnID = Convert.ToInt32(FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [Mimero_Info] where [InfoID] in (" + SafeIdList(Request["InfoID"].ToString()) + ")", null));
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "delete from  [Mimero_Info] where [InfoID] in (" + SafeIdList(Request["InfoID"].ToString()) + ")", null);
                FHtml.HtmlColumn(InfoColumnID);
                Response.Redirect("InfoShow.aspx?ColumnID=" + ColumnID + "&page=" + Pages);
            }
        }

        // Keeps only the integer entries of a comma-separated id list.
        private static string SafeIdList(string ids)
        {
            ArrayList list = new ArrayList();
            foreach (string part in ids.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    // Parsed ids are written back through ToString, so " 07" becomes "7".
                    list.Add(id.ToString());
                }
            }
            //没有有效编号时返回0，使in()仍是合法的SQL
            if (list.Count == 0) list.Add("0");
            // For example, "3,a,4" yields "3,4", and an input with no valid ids yields "0".
            return string.Join(",", (string[])list.ToArray(typeof(string)));
        }
    }
}
