/*
 * Answers a session check by writing short numeric codes, and writes nothing when every check
 * passes. The Admin cookie must exist, and its loginSessionID must equal the current session ID. A
 * Mimero_Online row must match the cookie's email and session ID, and that row's UpdateTime must
 * be within 3155 of now as measured by FFunction.TimeDiffer.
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
    public class admin_SecurityOnlines : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            // Without an id value the alert script is written, but the checks below still run.
            if (Request["id"] == null) { Response.Write("<script type=\"text/javascript\">alert(\"对不起，此网页不能在这里打开，请登录后台操作。\");window.location.href=\"Default.aspx\";</script>"); }

            if (Request.Cookies["Admin"] == null)
            {
                Response.Write("20001");
                Response.End();
                return;
            }
            else
            {
                if (String.Compare(Session.SessionID.ToString(), Request.Cookies["Admin"]["loginSessionID"].ToString()) != 0)
                {
                    Response.Write("20002");
                    Response.End();
                }
            }

            SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT * FROM [Mimero_Online] where [Email]=@Email and [OSessionID]=@OSessionID", new SqlParameter[] { new SqlParameter("@Email", Request.Cookies["Admin"]["loginEmail"].ToString()), new SqlParameter("@OSessionID", Request.Cookies["Admin"]["loginSessionID"].ToString()) });
            if (dr.Read())
            {
                // Math.Abs makes the limit hold whichever way TimeDiffer subtracts.
                // SecurityUpdate.aspx refreshes UpdateTime, which keeps this value small.
                int TimeDiffer = Math.Abs(FFunction.TimeDiffer(DateTime.Now, (DateTime)dr["UpdateTime"]));
                if (TimeDiffer > 3155)
                {
                    Response.Write("20004");
                }
            }
            else
            {
                Response.Write("20003");
                dr.Close();
                Response.End();
            }
            dr.Close();
            dr.Dispose();
        }
    }
}
