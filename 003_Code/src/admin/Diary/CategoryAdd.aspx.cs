/*
 * Adds a diary category from the admin form. The click handler cleans the name and directory
 * inputs and looks up the member ID from the email in the "Member" cookie. It then computes the
 * next sort order and rejects a name or directory that is already used, writing the message to
 * Label1 and stopping. Otherwise it inserts the row and shows a script alert that sends the
 * browser to CategoryShow.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Mimero.Blog {
	public partial class admin_Diary_CategoryAdd : System.Web.UI.Page {
		protected void Page_Load(object sender,EventArgs e){
			FVersion.Copyright();
		}
		protected void Button1_Click(object sender,EventArgs e){
			int MemberID=0;               //会员ID
			int OrderID=1;                //递增排序ID
			String CategoryNameS=FFunction.InputText(CategoryName.Text.ToString());
			// Slashes and backslashes are stripped, so the directory is a single segment; for
			// example "a/b\c" becomes "abc".
			String CategoryDirS=FFunction.InputText(CategoryDir.Text.ToString()).Replace("/","").Replace("\\","");
			MemberID=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString,CommandType.Text,"select [MemberID] from [Mimero_Member] where [Email]=@Email",new SqlParameter[]{new SqlParameter("@Email",HttpContext.Current.Request.Cookies["Member"]["loginEmail"].ToString())});
			try{
				// The descending sort puts the highest OrderID first, and the new category gets
				// that value plus one. If the query or the cast throws, the empty catch keeps the
				// default of 1.
				OrderID=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString,CommandType.Text,"select [OrderID] from [Mimero_Category]  order by [OrderID] DESC,[CategoryID] DESC")+1;
			}catch{}
			// The name is checked before the directory, so when both clash only the name message
			// is shown.
			if((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString,CommandType.Text,"select count(*) from [Mimero_Category] where  [CategoryName]=@CategoryName",new SqlParameter[]{new SqlParameter("@CategoryName",CategoryNameS)})>0){
				Label1.Text="分类名称已经存在";
				return;
			}
			if((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString,CommandType.Text,"select count(*) from [Mimero_Category] where  [CategoryDir]=@CategoryDir",new SqlParameter[]{new SqlParameter("@CategoryDir",CategoryDirS)})>0){
				Label1.Text="目录已经存在";
				return;
			}
			// MemberID and OrderID are ints and are concatenated as literals, while the name and
			// directory are passed as parameters.
			String cmdText="insert into [Mimero_Category]([MemberID],[OrderID],[CategoryName],[CategoryDir]) values('"+MemberID+"','"+OrderID+"',@CategoryName,@CategoryDir)";
			FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString,CommandType.Text,cmdText,new SqlParameter[]{new SqlParameter("@CategoryName",CategoryNameS),new SqlParameter("@CategoryDir",CategoryDirS)});
			Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加分类\"操作成功！\\n');window.location.href='CategoryShow.aspx';</script>");
		}
	}
}
