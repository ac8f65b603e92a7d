/*
 * Creates a diary entry. The page fills a category dropdown, and the click handler reads the
 * posted category, title, content and tags, derives an intro and optionally saves an uploaded
 * picture. It resolves the member ID from the "Member" cookie and inserts the row with zero
 * counters and the current time. Finally it calls FCreate.HtmlDiary(0) and redirects to
 * DiaryShow.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Mimero.Blog {
	public partial class admin_Diary_DiaryAdd : System.Web.UI.Page {
		protected void Page_Load(object sender,EventArgs e){
			FVersion.Copyright();
			sCategoryID.InnerHtml=FDiary.CategoryDrop(0);
		}
		protected void Button1_Click(object sender,EventArgs e){
			int MemberID=0;
			// A missing CategoryID throws at ToString, and a non-numeric one throws at
			// Convert.ToInt32.
			int CategoryID=Convert.ToInt32(Request["CategoryID"].ToString());
			String TitleS=FFunction.InputText(Title.Text.ToString());
			String DiaryPic="";
			String Intro="";
			String ContentS=FFunction.InputText(Content.Value.ToString());
			String KeyTagS=FFunction.InputText(KeyTag.Text.ToString());
			// The intro is the content with HTML removed, cut by stringCut with 180 as its limit.
			Intro=FFunction.stringCut(FFunction.HTMLRemove(ContentS),180);
			if(FileUpload1.HasFile){
				try{
					// The stored path is /UploadFile/DiaryFile/ plus the name
					// FFunction.GetDateName builds from the upload's file name. Any exception
					// while saving clears DiaryPic, so the entry is stored with an empty picture
					// path.
					DiaryPic="/UploadFile/DiaryFile/"+FFunction.GetDateName(FileUpload1.FileName);
					FileUpload1.SaveAs(Server.MapPath(DiaryPic));
					FileUpload1.Dispose();
				}catch{DiaryPic="";}
			}
			MemberID=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString,CommandType.Text,"select [MemberID] from [Mimero_Member] where [Email]=@Email",new SqlParameter[]{new SqlParameter("@Email",HttpContext.Current.Request.Cookies["Member"]["loginEmail"].ToString())});
            // A CategoryID of 0 means no category was chosen, so the user is asked to add a
            // category first and sent back with history.go(-1).
            if (CategoryID==0){
				Response.Write("<script language='javascript'>alert('\\n请先增加日志分类！\\n');window.location.href='javascript:history.go(-1);';</script>");
				return;
			}
			// IsTop, CommentNum and ViewNum start at 0. AddTime is the server's current time as
			// produced by DateTime.ToString.
			String cmdText="insert into [Mimero_Diary]([MemberID],[CategoryID],[Title],[DiaryPic],[Intro],[Content],[KeyTag],[IsTop],[CommentNum],[ViewNum],[AddTime]) values("+MemberID+","+CategoryID+",@Title,@DiaryPic,@Intro,@Content,@KeyTag,0,0,0,'"+System.DateTime.Now+"')";
			FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString,CommandType.Text,cmdText,new SqlParameter[]{new SqlParameter("@Title",TitleS),new SqlParameter("@DiaryPic",DiaryPic),new SqlParameter("@Intro",Intro),new SqlParameter("@Content",ContentS),new SqlParameter("@KeyTag",KeyTagS)});
			FCreate.HtmlDiary(0);
			Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，日记编写成功！\\n');window.location.href='DiaryShow.aspx';</script>");
		}
	}
}
