/*
 * On a valid submit, streams a progress bar while it runs setup1.sql and inserts the administrator
 * account with the FInstall.MD5 password hash. If the checkbox is ticked, it then runs setup2.sql
 * and setup3.sql. It ends by telling the page to move on to succeed.aspx.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Mimero.Install
{
    public partial class Install_step4 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {

        }

        protected void Button1_Click(object sender, System.EventArgs e)
        {
            // Page.IsValid reflects the form's validators; returning before beginProgress lets the
            // normal form page render instead of the progress page.
            if (!Page.IsValid) return;
            FInstall.beginProgress();
            FInstall.setProgress("10", "正在创建数据库结构");
            FInstall.ExecuteSql("setup1.sql");

            FInstall.setProgress("35", "正在创建管理初始帐号");
            int IsSystem = 1;
            string UserName = Email.Text.ToString();
            string Password = FInstall.MD5(Password1.Text.ToString());
            // This insert runs after setup1.sql, so the table it writes must exist once that
            // script has run.
            string sql = "insert into [Mimero_Member]([IsSystem],[Email],[Password],[LoginIP],[LoginTime]) values(@IsSystem,@Email,@Password,@LoginIP,@LoginTime)";
            SqlConnection myconnection = new SqlConnection(Session["ConnectionString"].ToString());
            myconnection.Open();
            SqlCommand mycommand = new SqlCommand(sql, myconnection);
            mycommand.Parameters.AddWithValue("@IsSystem", IsSystem);
            mycommand.Parameters.AddWithValue("@Email", UserName);
            mycommand.Parameters.AddWithValue("@Password", Password);
            // GetClientIP can return null, and a null parameter value fails when the command
            // executes, so null is turned into an empty string.
            mycommand.Parameters.AddWithValue("@LoginIP", FInstall.GetClientIP() ?? "");
            mycommand.Parameters.AddWithValue("@LoginTime", System.DateTime.Now);
            try
            {
                mycommand.ExecuteNonQuery();
            }
            finally
            {
                // The finally closes the connection even when the insert throws, but the exception
                // still stops the remaining steps.
                myconnection.Close();
                myconnection.Dispose();
            }
            if (CheckBox1.Checked)
            {
                FInstall.setProgress("55", "正在创建测试栏目");
                FInstall.ExecuteSql("setup2.sql");
                FInstall.setProgress("90", "正在初始化测试数据");
                FInstall.ExecuteSql("setup3.sql");

            }
            FInstall.setProgress("99", "正在完成安装");
            FInstall.finishProgress("succeed.aspx");
        }
    }
}
