/*
 * Saves a visitor comment on a diary entry. It reads the diary ID, email, nickname and content
 * from the request and limits the return URL to a path on this site. Empty fields are rejected
 * with a script alert. Otherwise it inserts the comment, increments the entry's CommentNum,
 * rebuilds the entry with FCreate.HtmlDiary and sends the browser back to the return URL.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
namespace Mimero.Blog {
	public partial class common_CommentSave : System.Web.UI.Page { //评论保存
		protected void Page_Load(object sender,EventArgs e){	
			int DiaryID=0;
			String Email="";
			String Nickname="";
			String Content="";
			String returnURL="";
			if(Request["id"]!=null){
				DiaryID=FFunction.RequestIsNumber("id");
			}
			if(Request["comment_email"]!=null){
				Email=FFunction.InputText(Request["comment_email"].ToString());
			}
			if(Request["comment_nickname"]!=null){
				Nickname=FFunction.InputText(Request["comment_nickname"].ToString());
			}
			if(Request["comment_content"]!=null){
				// The content is cleaned first and then cut with stringCut at 200.
				Content=FFunction.stringCut(FFunction.InputText(Request["comment_content"].ToString()),200);
			}
			if(Request["returnURL"]!=null){
				returnURL=Request["returnURL"].ToString();
			}
			//只返回本站的页面
			if(!returnURL.StartsWith("/")||returnURL.StartsWith("//")||returnURL.StartsWith("/\\")){
				returnURL="/";
			}
			if(String.Compare("",Email,false)==0){
				Response.Write("<script language='javascript'>alert('\\n邮件不能为空！\\n');window.location.href='javascript:history.go(-1)';</script>");
				// Response.End stops the page here, so an empty field never reaches the insert,
				// and the same holds for the two checks below.
				Response.End();
			}
			if(String.Compare("",Nickname,false)==0){
				Response.Write("<script language='javascript'>alert('\\n昵称不能为空！\\n');window.location.href='javascript:history.go(-1)';</script>");
				Response.End();
			}
			if(String.Compare("",Content,false)==0){
				Response.Write("<script language='javascript'>alert('\\n请你填写评论！\\n');window.location.href='javascript:history.go(-1)';</script>");
				Response.End();
			}
			string str="insert into [Mimero_Comment]([DiaryID],[Email],[Nickname],[Content],[IsElite],[AddTime]) values("+DiaryID+",@Email,@Nickname,@Content,0,'"+System.DateTime.Now+"')";
			// The counter update uses the same numeric DiaryID as the insert and runs after it.
			string str2="update [Mimero_Diary] set [CommentNum]=[CommentNum]+1 where [DiaryID]="+DiaryID;
			FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString,CommandType.Text,str,new SqlParameter[]{new SqlParameter("@Email",Email),new SqlParameter("@Nickname",Nickname),new SqlParameter("@Content",Content)});
			FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString,CommandType.Text,str2);
			FCreate.HtmlDiary(DiaryID);
			
			Random rd=new Random();
			// A random number is added as a query string so the returned URL differs on each
			// comment. The URL is JavaScript-string encoded before it goes inside the quoted
			// location.
			Response.Write("<script language='javascript'>alert('\\n谢谢您的评论\\n');window.location.href='"+HttpUtility.JavaScriptStringEncode(returnURL)+"?"+rd.Next().ToString()+"';</script>");
			Response.End();
		}
	}
}
