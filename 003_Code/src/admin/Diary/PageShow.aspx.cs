/*
 * Lists standalone pages. When a delID query value is given, it deletes the pages whose IDs appear
 * in it and redirects back.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
namespace Mimero.Blog {
	public partial class admin_Diary_PageShow : System.Web.UI.Page {
		protected void Page_Load(object sender,EventArgs e){
			FVersion.Copyright();
			show_content.InnerHtml=FDiary.PageList();
			if(Request["delID"]!=null){
				String delIDs="";
				// Only pieces that parse as int are joined, so the IN list holds only numbers and
				// commas. If no piece is valid, no delete runs.
				foreach(String s in Request["delID"].ToString().Split(',')){
					int id;
					if(int.TryParse(s.Trim(),out id)){
						delIDs+=(delIDs.Length>0?",":"")+id;
					}
				}
				if(delIDs.Length>0){
					FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString,CommandType.Text,"delete from [Mimero_Page] where [PageID] in ("+delIDs+")");
				}
				Response.Redirect("PageShow.aspx");
			}
		}
	}
}
