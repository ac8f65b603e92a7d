/*
 * Adds a back-office account from the form's email and password after checking that the email is
 * not already registered. Page_Load only runs the license guard; the work happens on the button's
 * postback.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Mimero.CMS
{
    public class admin_System_AdminAdd : System.Web.UI.Page
    {
        protected TextBox Email;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label Label1;
        protected TextBox Password1;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected TextBox Password2;
        protected RequiredFieldValidator RequiredFieldValidator3;
        protected CompareValidator CompareValidator1;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // The same tempEmail is used for both the duplicate check and the insert, so both
            // compare the same value. The password is stored only as its FFunction.MD5 result.
            string tempEmail = FFunction.InputText(Email.Text.ToString());
            string tempPassword = FFunction.MD5(Password1.Text.ToString());
            SqlParameter[] checkPar = { new SqlParameter("@Email", tempEmail) };
            // count(*) comes back from SQL Server as a boxed int, which is why the direct (int)
            // cast works. An existing row with this email shows a message on Label1 and stops.
            if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Admin] where [Email]=@Email", checkPar) > 0)
            {
                Label1.Text = "登录邮箱已经存在，你重新输入!";
                return;
            }
            // New accounts always get IsSystem 0; LoginIP and LoginTime are filled with the
            // creator's client IP and the current server time.
            string strSQL = "insert into [Mimero_Admin]([IsSystem],[Email],[Password],[LoginIP],[LoginTime]) values(0,@Email,@Password,@LoginIP,@LoginTime)";
            SqlParameter[] insertPar = { new SqlParameter("@Email", tempEmail),
                                         new SqlParameter("@Password", tempPassword),
                                         new SqlParameter("@LoginIP", FFunction.GetClientIP()),
                                         new SqlParameter("@LoginTime", System.DateTime.Now) };
            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strSQL, insertPar);
            // The script shows a success alert and sends the browser to the account list.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加后台帐号\"操作成功！\\n');window.location.href='AdminShow.aspx';</script>");

        }
    }
}
