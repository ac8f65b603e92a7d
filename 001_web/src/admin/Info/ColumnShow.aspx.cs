/*
 * Renders the column list, then handles two query-string actions. delID deletes that column, and
 * SortStatus reorders the column named by ColumnID. Each action redirects back to this page
 * without parameters, so a refresh does not repeat it.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.Sql;
using Mimero.CMS;

namespace Mimero.CMS
{
    public partial class admin_Info_ColumnShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            show_content.InnerHtml = FInfo.ColumnList();

            if (Request["delID"] != null)
            {
                FInfo.ColumnDel(Convert.ToInt32(Request["delID"].ToString()));
                Response.Redirect("ColumnShow.aspx");
            }
            if (Request["SortStatus"] != null)
            {
                FInfo.ColumnSort(Convert.ToInt32(Request["ColumnID"].ToString()), Convert.ToInt32(Request["SortStatus"].ToString()));
                Response.Redirect("ColumnShow.aspx");
            }

        }
    }
}
