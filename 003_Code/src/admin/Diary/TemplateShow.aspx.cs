/*
 * Lists template files. When a delFile query value is given, it reduces it to a bare file name,
 * deletes that file from /Template/ and redirects back.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace Mimero.Blog {
	public partial class admin_Diary_TemplateShow : System.Web.UI.Page {
		protected void Page_Load(object sender,EventArgs e){
			FVersion.Copyright();
			show_content.InnerHtml=FDiary.TemplateList();
			if(Request["delFile"]!=null){
				FFunction.FileDelete("/Template/"+System.IO.Path.GetFileName(Request["delFile"].ToString()));
				Response.Redirect("TemplateShow.aspx");
			}
		}
	}
}
