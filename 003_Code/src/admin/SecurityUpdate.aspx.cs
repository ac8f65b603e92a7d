/*
 * Refreshes UpdateTime to server time on the Mimero_MOnline row that matches both the loginEmail
 * and loginSessionID keys of the Member cookie. If the id parameter is missing, a redirect script
 * is written, but the update still runs afterward.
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

namespace Mimero.Blog
{
public partial class admin_SecurityUpdate : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FVersion.Copyright();
        if (Request["id"] == null)
        {
            Response.Write("<script type=\"text/javascript\">alert(\"对不起，此网页不能在这里打开，请登录后台操作。\");window.location.href=\"Default.aspx\";</script>");
        }

        if (Request.Cookies["Member"] != null)
        {
            // When no row matches both values, nothing changes and nothing reports it. A Member
            // cookie lacking either key makes ToString throw before the update.
            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text,
                "update [Mimero_MOnline] set [UpdateTime]=@UpdateTime" +
                "  where  [Email]=@Email" +
                " and  [OSessionID]=@OSessionID",
                new SqlParameter[] {
                    new SqlParameter("@UpdateTime", System.DateTime.Now),
                    new SqlParameter("@Email", Request.Cookies["Member"]["loginEmail"].ToString()),
                    new SqlParameter("@OSessionID", Request.Cookies["Member"]["loginSessionID"].ToString()) });
        }
    }
}

}
