/*
 * Edits a standalone page. On first load it fills the title, editor content, output directory and
 * file name from the row. On submit it normalises the directory, requires an "htm" extension and
 * checks that no other page uses the same directory and file. It then saves the row, with VisitURL
 * set to directory plus file name, and regenerates the static file.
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
    public partial class admin_Diary_PageModify : System.Web.UI.Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            // Filling only on the first request keeps the posted edits intact for Button1_Click.
            if (!IsPostBack)
            {
                int PageID = FFunction.RequestIsNumber("PageID");
                string sSQL = "select * from [Mimero_Page] where [PageID]=" + PageID + "";
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, sSQL);
                if (dr.Read())
                {
                    Title.Text = FFunction.OutputText(dr["Title"].ToString());
                    Content.Value = FFunction.OutputText(dr["Content"].ToString());
                    HtmlDir.Text = FFunction.OutputText(dr["HtmlDir"].ToString());
                    HtmlFile.Text = FFunction.OutputText(dr["HtmlFile"].ToString());
                }
                dr.Close();
                dr.Dispose();
            }
        }


        protected void Button1_Click(object sender, EventArgs e)
        {
            // The Substring calls below need a non-empty directory; an empty one would make
            // Substring(0, 1) throw.
            if (!Page.IsValid) return;
            int PageID = FFunction.RequestIsNumber("PageID");
            string sTitle = FFunction.InputText(Title.Text.ToString());
            string sContent = FFunction.InputText(Content.Value.ToString());
            string sHtmlDir = FFunction.InputText(HtmlDir.Text.ToString());
            string sHtmlFile = FFunction.InputText(HtmlFile.Text.ToString());
            string sType = "";
            //起始目录判断
            if (string.Compare(sHtmlDir.Substring(0, 1), "/") != 0)
            {
                // Example: "pages" becomes "/pages" here and "/pages/" after the next check. A
                // lone "/" already passes both checks and stays "/".
                sHtmlDir = "/" + sHtmlDir;
            }
            //末尾目录判断
            if (string.Compare(sHtmlDir.Substring(sHtmlDir.Length - 1, 1), "/") != 0)
            {
                sHtmlDir = sHtmlDir + "/";
            }
            // A name with no dot, such as "about", is rejected here.
            if (sHtmlFile.LastIndexOf('.') < 0)
            {
                Label1.Text = "文件名称错误";
                return;
            }
            // The extension is everything after the last dot, so "a.b.htm" gives "htm".
            sType = sHtmlFile.Substring(sHtmlFile.LastIndexOf('.') + 1, sHtmlFile.Length - sHtmlFile.LastIndexOf('.') - 1);
            // The compare is exact and case-sensitive, so "about.html" or "about.HTM" falls to the
            // else branch.
            if (string.Compare(sType, "htm") == 0)
            {
                SqlParameter[] checkParms = new SqlParameter[] {
                    new SqlParameter("@HtmlDir", sHtmlDir),
                    new SqlParameter("@HtmlFile", sHtmlFile)
                };
                // The check leaves out this PageID, so saving a page under its own current path
                // passes.
                if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Page] where  [HtmlDir]=@HtmlDir and [HtmlFile]=@HtmlFile and [PageID]<>" + PageID + "", checkParms) > 0)
                {
                    Label1.Text = "生成连接重复：" + sHtmlDir + sHtmlFile + "";
                    return;
                }
                string sSQL = "update  [Mimero_Page] set [Title]=@Title,[Content]=@Content,[HtmlDir]=@HtmlDir,[HtmlFile]=@HtmlFile,[VisitURL]=@VisitURL where [PageID]=" + PageID + "";
                SqlParameter[] parms = new SqlParameter[] {
                    new SqlParameter("@Title", sTitle),
                    new SqlParameter("@Content", sContent),
                    new SqlParameter("@HtmlDir", sHtmlDir),
                    new SqlParameter("@HtmlFile", sHtmlFile),
                    new SqlParameter("@VisitURL", sHtmlDir + sHtmlFile)
                };
                // The row is updated before HtmlPage is called with the id.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sSQL, parms);
                //创建静态
                FCreate.HtmlPage(PageID);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"单页修改\"操作成功！\\n');window.location.href='PageShow.aspx';</script>");
            }
            else
            {
                Label1.Text = "文件名称错误";
            }
        }
    }
}
