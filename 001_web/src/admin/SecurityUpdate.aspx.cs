/*
 * Sets UpdateTime to now on the Mimero_Online row that matches the Admin cookie's loginEmail and
 * loginSessionID. This keeps the age check in SecurityOnlines.aspx passing. With no Admin cookie
 * nothing is updated, and a missing id only writes the alert script.
 */
using System;
using System.Data;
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
    public class admin_SecurityUpdate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            if (Request["id"] == null) { Response.Write("<script type=\"text/javascript\">alert(\"对不起，此网页不能在这里打开，请登录后台操作。\");window.location.href=\"Default.aspx\";</script>"); }
            if (Request.Cookies["Admin"] != null)
            {
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Online] set [UpdateTime]=@UpdateTime  where  [Email]=@Email and  [OSessionID]=@OSessionID", new SqlParameter[] { new SqlParameter("@UpdateTime", DateTime.Now), new SqlParameter("@Email", Request.Cookies["Admin"]["loginEmail"].ToString()), new SqlParameter("@OSessionID", Request.Cookies["Admin"]["loginSessionID"].ToString()) });
            }
        }
    }
}
