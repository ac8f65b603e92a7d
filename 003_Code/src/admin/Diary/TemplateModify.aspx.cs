/*
 * Edits template files under /Template/. On first load, the file named by the TemplateFile query
 * value is read into the form. On save, an unchanged name overwrites that file, while a new name
 * writes a new file and deletes the old one. Both paths strip directories with Path.GetFileName,
 * and results appear in Label1 or in a script alert that returns to TemplateShow.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace Mimero.Blog {
	public partial class admin_Diary_TemplateModify : System.Web.UI.Page {
		protected void Page_Load(object sender,EventArgs e){
			FVersion.Copyright();
			if(!IsPostBack){
				String TemplateFile="";
				if(Request["TemplateFile"]!=null){
					// GetFileName keeps only the last path segment, so "../x/a.html" becomes
					// "a.html" and the read path is always /Template/ plus a bare name.
					TemplateFile=System.IO.Path.GetFileName(Request["TemplateFile"].ToString());
					TemplateName.Text=TemplateFile;
					TemplateContent.Text=FDiary.TemplateRead("/Template/"+TemplateFile);
				}
			}
		}
		protected void Button1_Click(object sender,EventArgs e){
			String TemplateFile="";
			if(Request["TemplateFile"]!=null){
				TemplateFile=System.IO.Path.GetFileName(Request["TemplateFile"].ToString());
			}
			String TemplatePath="/Template/";
			String TemplateNameS=System.IO.Path.GetFileName(TemplateName.Text.ToString());
			String TemplateContentS=TemplateContent.Text.ToString();
			// When the name is unchanged, the file is overwritten in place and may end in .html,
			// .htm or .shtml.
			if(String.Compare(TemplateFile,TemplateNameS)==0){
				if(!TemplateNameS.EndsWith(".html")&&!TemplateNameS.EndsWith(".htm")&&!TemplateNameS.EndsWith(".shtml")){
					Label1.Text="模板名称错误";
					return;
				}
				FDiary.TemplateAdd(TemplatePath,TemplateNameS,TemplateContentS);
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板修改成功！\\n');window.location.href='TemplateShow.aspx';</script>");
			}else{
				// A renamed template needs a dot, must not already exist and must have exactly
				// "html" after its last dot. The new file is written before the old one is
				// deleted, so if TemplateAdd throws, the old file stays.
				String extName="";
				if(TemplateNameS.LastIndexOf('.')<0){
					Label1.Text="模板名称错误";
					return;
				}
				if(System.IO.File.Exists(Server.MapPath(TemplatePath+TemplateNameS))){
					Label1.Text="模板名称已经存在";
					return;
				}
				extName=TemplateNameS.Substring(TemplateNameS.LastIndexOf('.')+1,TemplateNameS.Length-TemplateNameS.LastIndexOf('.')-1);
				if(String.Compare(extName,"html")==0){
					FDiary.TemplateAdd(TemplatePath,TemplateNameS,TemplateContentS);
					FFunction.FileDelete(TemplatePath+TemplateFile);
					Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板修改成功！\\n');window.location.href='TemplateShow.aspx';</script>");
				}else{
					Label1.Text="模板名称错误";
				}
			}
		}
	}
}
