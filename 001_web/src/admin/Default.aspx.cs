/*
 * Handles the admin sign-in form. On first load it fills the email box from the remEmail cookie.
 * On submit it finds the Mimero_Admin row for the typed email and compares its Password column
 * with FFunction.MD5 of the typed password. It then either records a failure or records the login
 * and redirects to main.aspx with the value from FSystem.LoginSecurityID.
 */
using System;
using System.Data;
using System.Linq;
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
    public partial class admin_Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if ((!IsPostBack) && (Request.Cookies["remEmail"] != null)) Email.Text = Request.Cookies["remEmail"].Value.ToString();
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            String MyEmail = FFunction.InputText(Email.Text.ToString());
            String MyKey = FFunction.MD5(Password.Text.ToString());
            String MyIP = FFunction.GetClientIP();

            // The failure count is read before this attempt is judged. A count above 5 blocks even
            // a correct password.
            int LoginNum = FSystem.LoginFailNum(MyEmail);

            SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Admin] where [Email]=@Email", new SqlParameter[] { new SqlParameter("@Email", MyEmail) });
            if (dr.Read())
            {
                if (LoginNum > 5)
                {
                    Label1.Text = "尝试次数太多，请稍后";
                }
                else if (String.Compare(dr["Password"].ToString(), MyKey) != 0)
                {
                    Label2.Text = "密码不正确";
                    FSystem.LoginFailAdd(MyEmail, LoginNum);
                }
                else
                {
                    FSystem.LoginSuccess(MyEmail, CheckBox1.Checked);
                    // The reader is closed here because Response.Redirect ends the request, so the
                    // Close calls after the if block would not run on this path.
                    dr.Close();
                    Response.Redirect("main.aspx?ID=" + FSystem.LoginSecurityID());
                }
            }
            else
            {
                Label1.Text = "帐号不存在";
            }
            dr.Close();
            dr.Dispose();
        }
    }
}
