/*
 * Shows the output of FSystem.DatabaseData and handles two query actions. The backup action calls
 * FSystem.DatabaseBackup and reports success or failure in a script alert. The delID action passes
 * its integer to FSystem.DatabaseDel and redirects back.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace Mimero.Blog {
	public partial class admin_System_SDatabase : System.Web.UI.Page {
		protected void Page_Load(object sender,EventArgs e){
			FVersion.Copyright();
			show_content.InnerHtml=FSystem.DatabaseData();
			if(Request["backup"]!=null){
				if(FSystem.DatabaseBackup()){
					Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"创建数据库备份\"操作成功！\\n');window.location.href='SDatabase.aspx';</script>");
				}else{
					// The failure alert says a backup for the same day already exists and must be
					// deleted before trying again.
					Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n很抱歉，\"创建数据库备份\"操作失败！\\n已经存在有相同日期的备份(按天计算)，请先删除备份后在尝试备份！\\n');window.location.href='SDatabase.aspx';</script>");
				}
			}
			if(Request["delID"]!=null){
				FSystem.DatabaseDel(Convert.ToInt32(Request["delID"].ToString()));
				Response.Redirect("SDatabase.aspx");
			}
		}
	}
}
