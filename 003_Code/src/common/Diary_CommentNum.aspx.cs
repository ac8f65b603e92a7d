/*
 * Responds with a one-line script holding the CommentNum of the diary entry named by the ID
 * request value. For example, an entry with five comments produces document.write("5");.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;

namespace Mimero.Blog
{
	public partial class common_Diary_CommentNum :System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			int DiaryID=FFunction.RequestIsNumber("ID");
			int commentNum=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString,CommandType.Text,"select [CommentNum] from [Mimero_Diary] where [DiaryID]="+DiaryID);
			Response.Write("document.write(\""+commentNum+"\");");
		}
	}
}
