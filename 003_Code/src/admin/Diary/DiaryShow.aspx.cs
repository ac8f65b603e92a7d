/*
 * Lists diary entries for the requested page and handles three actions, each followed by a
 * redirect to the same page number. It sets the IsTop flag on a comma-separated set of ids,
 * deletes by a delID link, and deletes posted DiaryID values from Button1.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Mimero.Blog
{
    public partial class admin_Diary_DiaryShow : System.Web.UI.Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            show_content.InnerHtml = FDiary.DiaryList(Page);
            //置顶
            if (Request["IsTop"] != null)
            {
                string[] aDiaryID = Request["DiaryID"].ToString().Split(',');
                for (int i = 0; i < aDiaryID.Length; i++)
                {
                    // Each id is parsed to an int and back, so "3, 7" becomes "3,7" for the IN
                    // list. A non-numeric entry throws FormatException before any update runs.
                    aDiaryID[i] = Convert.ToInt32(aDiaryID[i].Trim()).ToString();
                }
                // IsTop is also parsed as an int, so the value written is whatever integer the
                // request carries.
                string sSQL = "update [Mimero_Diary] set [IsTop]=" + Convert.ToInt32(Request["IsTop"].ToString()) + " where [DiaryID] in (" + string.Join(",", aDiaryID) + ")";
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sSQL);
                Response.Redirect("DiaryShow.aspx?page=" + Page + "");
            }
            //删除
            if (Request["delID"] != null)
            {
                FDiary.DiaryDel(Request["delID"].ToString());
                Response.Redirect("DiaryShow.aspx?page=" + Page + "");
            }
        }


        //删除日志
        protected void Button1_Click(object sender, EventArgs e)
        {
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            if (Request["DiaryID"] != null)
            {
                FDiary.DiaryDel(Request["DiaryID"].ToString());
                Response.Redirect("DiaryShow.aspx?page=" + Page + "");
            }
        }
    }
}
