/*
 * Checks whether the caller's admin login is still live and writes a numeric status code. It
 * writes 20001 with no Member cookie, 20002 when the cookie's session ID differs from the current
 * session, 20003 with no matching Mimero_MOnline row, and 20004 when that row's UpdateTime is more
 * than 3155 seconds from now.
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
public partial class admin_SecurityOnlines : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FVersion.Copyright();
        // A missing id only writes a redirect script, and the checks below still run.
        if (Request["id"] == null)
        {
            Response.Write("<script type=\"text/javascript\">alert(\"对不起，此网页不能在这里打开，请登录后台操作。\");window.location.href=\"Default.aspx\";</script>");
        }

        if (Request.Cookies["Member"] == null)
        {
            Response.Write("20001");
            Response.End();
            return;
        }

        // Response.End stops the request, so a session mismatch never reaches the database lookup.
        if (String.Compare(Session.SessionID.ToString(), Request.Cookies["Member"]["loginSessionID"].ToString()) != 0)
        {
            Response.Write("20002");
            Response.End();
        }

        SqlDataReader r = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text,
            "SELECT * FROM [Mimero_MOnline] where [Email]=@Email and [OSessionID]=@OSessionID",
            new SqlParameter[] {
                new SqlParameter("@Email", Request.Cookies["Member"]["loginEmail"].ToString()),
                new SqlParameter("@OSessionID", Request.Cookies["Member"]["loginSessionID"].ToString()) });
        if (!r.Read())
        {
            Response.Write("20003");
            r.Close();
            Response.End();
        }
        else
        {
            // Math.Abs makes the result independent of which time is later. For example, an
            // UpdateTime 3200 seconds ago gives 3200, which is above 3155, so 20004 is written.
            int seconds = Math.Abs(FFunction.TimeDiffer(System.DateTime.Now, (DateTime)r["UpdateTime"]));
            if (seconds > 3155)
                Response.Write("20004");
        }
        r.Close();
        r.Dispose();
    }
}

}
