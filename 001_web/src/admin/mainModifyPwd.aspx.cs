/*
 * Changes the signed-in admin's password, taking the account from the Admin cookie's loginEmail.
 * The old and new entries both go through FFunction.MD5, as in Default.aspx, so they match the
 * stored Password format. Without the Admin cookie the click does nothing.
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
    public partial class admin_mainModifyPwd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            String OldPassword = FFunction.MD5(oldPassword.Text.ToString());
            String NewPassword = FFunction.MD5(Password1.Text.ToString());

            if (Request.Cookies["Admin"] != null)
            {
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT * FROM [Mimero_Admin] WHERE [Email]=@Email", new SqlParameter[] { new SqlParameter("@Email", Request.Cookies["Admin"]["loginEmail"].ToString()) });

                if (dr.Read())
                {
                    if (String.Compare(dr["Password"].ToString(), OldPassword) == 0)
                    {
                        // The update is keyed by the same cookie email as the lookup. The reader
                        // is still open at this point and is closed after the branch.
                        FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "UPDATE [Mimero_Admin] set [Password]=@Password where [Email]=@Email", new SqlParameter[] { new SqlParameter("@Password", NewPassword), new SqlParameter("@Email", Request.Cookies["Admin"]["loginEmail"].ToString()) });

                        Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改密码\"操作成功！\\n');window.location.href='mainHome.aspx';</script>");
                    }
                    else
                    {
                        Label1.Text = "您的旧密码不正确!";
                    }

                }
                else
                {
                    // No row means the cookie's email has no matching Mimero_Admin account.
                    Label1.Text = "读取信息失败";
                }
                dr.Close();
                dr.Dispose();
            }
        }
    }
}
