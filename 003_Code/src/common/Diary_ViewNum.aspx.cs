/*
 * Responds with a document.write script that prints the ViewNum of the diary entry named by the ID
 * request value. When a tj value is also present, it prints the count plus one and increments
 * ViewNum in the table.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;

namespace Mimero.Blog
{
	public partial class common_Diary_ViewNum : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			int DiaryID=FFunction.RequestIsNumber("ID");
			int viewNum=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString,CommandType.Text,"select [ViewNum] from [Mimero_Diary] where [DiaryID]="+DiaryID);
			if (Request["tj"]!=null){
				// With a stored count of 41, the script prints 42 and the row becomes 42, because
				// the printed value is computed before the update runs.
				viewNum=viewNum+1;
				Response.Write("document.write(\""+viewNum+"\");");
				FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString,CommandType.Text,"update [Mimero_Diary] set [ViewNum]=[ViewNum]+1 where [DiaryID]="+DiaryID);
			}else{
				Response.Write("document.write(\""+viewNum+"\");");
			}
		}
	}
}
