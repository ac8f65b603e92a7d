/*
 * Handles the admin login form: it looks up the member by email, refuses once too many failed
 * attempts are counted, and compares the stored password with the MD5 of the typed one. On success
 * it records the login and redirects to main.aspx with a security ID.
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
public partial class admin_Default : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // On first load only, the email box is prefilled from the remEmail cookie when the browser
        // sent one.
        if (!IsPostBack)
        {
            if (Request.Cookies["remEmail"] != null)
            {
                Email.Text = Request.Cookies["remEmail"].Value.ToString();
            }
        }
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        string userEmail, userPassword, sqlString;
        userEmail = FFunction.InputText(Email.Text.ToString());
        userPassword = FFunction.MD5(Password.Text.ToString());
        FFunction.GetClientIP();

        // The failure count is read before the lookup and is passed back to LoginFailAdd when the
        // password is wrong.
        int countNum = FSystem.LoginFailNum(userEmail);

        sqlString = "select * from [Mimero_Member] where [Email]=@Email";
        SqlDataReader r = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, sqlString,
            new SqlParameter[] { new SqlParameter("@Email", userEmail) });
        // Because of this order, an unknown email reports a missing account before the attempt
        // limit is checked. The limit blocks only above five failures, so a count of 6 is refused
        // and 5 is still allowed.
        if (!r.Read())
        {
            Label1.Text = "帐号不存在";
        }
        else if (countNum > 5)
        {
            Label1.Text = "尝试次数太多，请稍后";
        }
        else if (String.Compare(r["Password"].ToString(), userPassword) != 0)
        {
            Label2.Text = "密码不正确";
            FSystem.LoginFailAdd(userEmail, countNum);
        }
        else
        {
            FSystem.LoginSuccess(userEmail, CheckBox1.Checked);
            // The reader is closed here because Response.Redirect ends the response, so the
            // closing steps below never run on this path.
            r.Close();
            Response.Redirect("main.aspx?ID=" + FSystem.LoginSecurityID());
        }

        r.Close();
        r.Dispose();
    }
}

}
