/*
 * Loads one category row into the name and directory boxes on first request, and on submit writes
 * the edited values back to that row. Both handlers read CategoryID from the request, so the id
 * has to stay in the query string across the postback. Saving refuses a name or directory that
 * another category already holds, then shows a script alert and sends the browser to
 * CategoryShow.aspx.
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
    public partial class admin_Diary_CategoryModify : System.Web.UI.Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            // Filling the boxes only when the request is not a postback keeps the user's typed
            // values from being replaced by the stored ones before Button1_Click reads them.
            if (!IsPostBack)
            {
                int CategoryID = FFunction.RequestIsNumber("CategoryID");
                string sSQL = "select * from [Mimero_Category] where [CategoryID]=" + CategoryID + "";
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, sSQL);
                // If no row matches the id, both boxes stay empty and no message is shown.
                if (dr.Read())
                {
                    CategoryName.Text = FFunction.OutputText(dr["CategoryName"].ToString());
                    CategoryDir.Text = FFunction.OutputText(dr["CategoryDir"].ToString());
                }
                dr.Close();
                dr.Dispose();
            }
        }


        #region 修改
        protected void Button1_Click(object sender, EventArgs e)
        {
            int CategoryID = FFunction.RequestIsNumber("CategoryID");
            string sCategoryName = FFunction.InputText(CategoryName.Text.ToString());
            // Forward and back slashes are stripped, so "a/b\c" is saved as "abc" and the
            // directory stays one path segment.
            string sCategoryDir = FFunction.InputText(CategoryDir.Text.ToString()).Replace("/", "").Replace("\\", "");
            //修改分类名称判断
            if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Category] where  [CategoryName]=@CategoryName and [CategoryID]<>" + CategoryID + "", new SqlParameter[] { new SqlParameter("@CategoryName", sCategoryName) }) > 0)
            {
                // The count leaves out the row being edited, so keeping the category's current
                // name gives zero and passes.
                Label1.Text = "分类名称已经存在";
                return;
            }
            //修改目录判断
            if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Category] where  [CategoryDir]=@CategoryDir and [CategoryID]<>" + CategoryID + "", new SqlParameter[] { new SqlParameter("@CategoryDir", sCategoryDir) }) > 0)
            {
                Label1.Text = "目录已经存在";
                return;
            }
            // Reached only when both counts are zero. The name and directory go in as parameters,
            // and the id is the number read from the request.
            string sSQL = "update [Mimero_Category] set [CategoryName]=@CategoryName,[CategoryDir]=@CategoryDir where [CategoryID]=" + CategoryID + "";
            SqlParameter[] parms = new SqlParameter[] {
                new SqlParameter("@CategoryName", sCategoryName),
                new SqlParameter("@CategoryDir", sCategoryDir)
            };
            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sSQL, parms);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"分类修改\"操作成功！\\n');window.location.href='CategoryShow.aspx';</script>");
        }
        #endregion
    }
}
