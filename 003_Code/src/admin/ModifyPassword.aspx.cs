/*
 * Changes the password of the member named in the "Member" cookie. Both the old and new entries
 * are hashed with FFunction.MD5, and the member row is read by the cookie's loginEmail. The stored
 * Password is compared with the hashed old entry, and only a match runs the UPDATE and writes a
 * script that alerts and goes to mainHome.aspx. Without the cookie, the click does nothing.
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
public partial class admin_ModifyPassword : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        FVersion.Copyright();
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        string oldpwd = FFunction.MD5(oldPassword.Text.ToString());
        string newpwd = FFunction.MD5(Password1.Text.ToString());

        if (Request.Cookies["Member"] != null)
        {
            SqlDataReader r = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text,
                    "SELECT * FROM [Mimero_Member] WHERE [Email]=@Email",
                    new SqlParameter[] { new SqlParameter("@Email", Request.Cookies["Member"]["loginEmail"].ToString()) });
            // When no row matches the cookie's email, Label1 gets a failure message and no update
            // runs.
            if (!r.Read())
                Label1.Text = "读取信息失败";
            else
            {
                // String.Compare returns zero only for equal text, so the stored value must equal
                // the hashed old entry exactly, including letter case.
                if (String.Compare(r["Password"].ToString(), oldpwd) != 0)
                    Label1.Text = "您的旧密码不正确!";
                else
                {
                    // The update uses the same cookie email as the lookup, so it changes the row
                    // that was just checked.
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text,
                        "UPDATE [Mimero_Member] set [Password]=@Password where [Email]=@Email",
                        new SqlParameter[] {
                            new SqlParameter("@Password", newpwd),
                            new SqlParameter("@Email", Request.Cookies["Member"]["loginEmail"].ToString()) });
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改密码\"操作成功！\\n');window.location.href='mainHome.aspx';</script>");
                }
            }
            // The reader is closed on the not-found, mismatch and success paths alike.
            r.Close();
            r.Dispose();
        }
    }
}

}
