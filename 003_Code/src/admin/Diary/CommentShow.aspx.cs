/*
 * Renders the comment list for the requested page and deletes comments, either from a delID link
 * or from CommentID values posted with Button1. After a delete it redirects to the same page
 * number. Page defaults to 1 when the parameter is absent.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Mimero.Blog
{
    public partial class admin_Diary_CommentShow : System.Web.UI.Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            // The list is built before the delete check, so a delete request builds the list once
            // before the redirect ends the response.
            show_content.InnerHtml = FDiary.CommentList(Page);
            //删除评论信息
            if (Request["delID"] != null)
            {
                FDiary.CommentDel(Request["delID"].ToString());
                Response.Redirect("CommentShow.aspx?page=" + Page + "");
            }
        }


        //删除评论信息
        protected void Button1_Click(object sender, EventArgs e)
        {
            int Page = 1;
            if (Request["Page"] != null)
            {
                Page = Convert.ToInt32(Request["Page"].ToString());
            }
            if (Request["CommentID"] != null)
            {
                FDiary.CommentDel(Request["CommentID"].ToString());
                Response.Redirect("CommentShow.aspx?page=" + Page + "");
            }
        }
    }
}
