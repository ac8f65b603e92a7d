/*
 * Adds a standalone page. The click handler normalises the output directory to start and end with
 * "/" and requires an "htm" file extension. It rejects a directory and file pair already in
 * Mimero_Page, then inserts the row with VisitURL set to directory plus file. After that it calls
 * FCreate.HtmlPage(0) and redirects to PageShow.aspx, while errors are shown in Label1.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Mimero.Blog {
	public partial class admin_Diary_PageAdd : System.Web.UI.Page {
		protected void Page_Load(object sender,EventArgs e){
			FVersion.Copyright();
		}
		protected void Button1_Click(object sender,EventArgs e){
			String TitleS=FFunction.InputText(Title.Text.ToString());
			String ContentS=FFunction.InputText(Content.Value.ToString());
			String HtmlDirS=FFunction.InputText(HtmlDir.Text.ToString());
			String HtmlFileS=FFunction.InputText(HtmlFile.Text.ToString());
			// This empty check has to come first, because Substring(0,1) below would throw on an
			// empty string.
			if(HtmlDirS==""){
				Label1.Text="请输入生成目录";
				return;
			}
			// For example "news" becomes "/news" here and "/news/" after the next step, while
			// "/news/" is left unchanged.
			if(String.Compare(HtmlDirS.Substring(0,1),"/")!=0){
				HtmlDirS="/"+HtmlDirS;
			}
			if(String.Compare(HtmlDirS.Substring(HtmlDirS.Length-1,1),"/")!=0){
				HtmlDirS=HtmlDirS+"/";
			}
			String FileType="";
			if(HtmlFileS.LastIndexOf('.')<0){
				Label1.Text="文件名称错误";
				return;
			}
			// The extension is everything after the last dot, and it is compared case-sensitively
			// with "htm". So "about.htm" passes, while "about.html" or "about.HTM" reach the else
			// branch.
			FileType=HtmlFileS.Substring(HtmlFileS.LastIndexOf('.')+1,HtmlFileS.Length-HtmlFileS.LastIndexOf('.')-1);
			if(String.Compare(FileType,"htm")==0){
				// The duplicate check uses the normalised directory, so "news" and "/news/" count
				// as the same location.
				if(((int)(FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString,CommandType.Text,"select count(*) from [Mimero_Page] where  [HtmlDir]=@HtmlDir and [HtmlFile]=@HtmlFile",new SqlParameter[]{new SqlParameter("@HtmlDir",HtmlDirS),new SqlParameter("@HtmlFile",HtmlFileS)})))>0){
					Label1.Text="生成连接重复："+HtmlDirS+HtmlFileS+"";
					return;
				}
				String cmdText="insert into [Mimero_Page]([Title],[Content],[HtmlDir],[HtmlFile],[AddTime],[VisitURL]) values(@Title,@Content,@HtmlDir,@HtmlFile,'"+System.DateTime.Now+"',@VisitURL)";
				FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString,CommandType.Text,cmdText,new SqlParameter[]{new SqlParameter("@Title",TitleS),new SqlParameter("@Content",ContentS),new SqlParameter("@HtmlDir",HtmlDirS),new SqlParameter("@HtmlFile",HtmlFileS),new SqlParameter("@VisitURL",HtmlDirS+HtmlFileS)});
				FCreate.HtmlPage(0);
				Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"单页添加\"操作成功！\\n');window.location.href='PageShow.aspx';</script>");
			}else{
				Label1.Text="文件名称错误";
			}
		}
	}
}
