/*
 * Saves a new template file under /Template/ from the typed name and content. The name must end in
 * html, htm or shtml, and no file of that name may already exist there.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.Sql;
using Mimero.CMS;
using System.IO;

namespace Mimero.CMS
{
    public partial class admin_Info_TemplateAdd : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            String TemplateDir = "/Template/";
            // GetFileName keeps only the last path segment, so the file always lands directly in
            // /Template/.
            String TemplateFile = Path.GetFileName(TemplateName.Text.ToString());
            String Content = TemplateContent.Text.ToString();
            String strExtension = "";
            if (TemplateFile.LastIndexOf('.') < 0) { Label1.Text = "模板名称错误"; return; }
            if (File.Exists(Server.MapPath(TemplateDir + TemplateFile))) { Label1.Text = "模板名称已经存在"; return; }
            // The extension is everything after the last dot. "index.shtml" gives "shtml";
            // "a.HTML" gives "HTML", which the case-sensitive comparisons below reject.
            strExtension = TemplateFile.Substring(TemplateFile.LastIndexOf('.') + 1, TemplateFile.Length - TemplateFile.LastIndexOf('.') - 1);
            if ((String.Compare(strExtension, "html") == 0) || (String.Compare(strExtension, "htm") == 0) || (String.Compare(strExtension, "shtml") == 0))
            {
                FInfo.TemplateAdd(TemplateDir, TemplateFile, Content);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板添加成功！\\n');window.location.href='TemplateShow.aspx';</script>");
            }
            else
            {
                Label1.Text = "模板名称错误";
            }
        }
    }
}
