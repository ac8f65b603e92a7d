/*
 * Lists the back-office accounts and handles delete and password-reset requests passed as the
 * query values delID and PwdID.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Mimero.CMS
{
    public class admin_System_AdminShow : System.Web.UI.Page
    {
        protected HtmlTableCell show_content;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            // The list is rendered before any change below, which is why the delete path redirects
            // back here to show the updated list.
            show_content.InnerHtml = FSystem.AdminData();
            if (Request["delID"] != null)
            {
                // Convert.ToInt32 makes the concatenated id numeric; a non-numeric value throws
                // before any SQL runs.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "delete from [Mimero_Admin] where [AdminID]=" + Convert.ToInt32(Request["delID"].ToString()), null);
                Response.Redirect("AdminShow.aspx");                
            }
            if (Request["PwdID"] != null)
            {
                // Sets the account's password to the MD5 of the fixed default named in the alert,
                // then reloads the page through the script.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update  [Mimero_Admin] set [Password]='" + FFunction.MD5("123456") + "'  where [AdminID]=" + Convert.ToInt32(Request["PwdID"].ToString()), null);
                Response.Write("<script language='javascript'>alert('所操作帐号密码初始化为\"123456\"成功！');window.location.href='AdminShow.aspx';</script>");
            }
        }
    }
}
