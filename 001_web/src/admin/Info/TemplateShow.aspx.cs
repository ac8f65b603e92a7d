/*
 * Lists the template files, then handles two query-string actions on a single file. delFile
 * deletes it and redirects back here. CopyFile writes its content to a new file with a Copy_
 * prefix and reports success with a script alert.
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

namespace Mimero.CMS
{
    public partial class admin_Info_TemplateShow : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            show_content.InnerHtml = FInfo.TemplateList();

            if (Request["delFile"] != null)
            {
                // Only the file-name part is kept, so the delete targets a file in /Template/.
                String DelFile = System.IO.Path.GetFileName(Request["delFile"].ToString());
                FFunction.FileDelete("/Template/" + DelFile);
                Response.Redirect("TemplateShow.aspx");
            }

            if (Request["CopyFile"] != null)
            {
                String CopyFile = "";
                if (Request["CopyFile"] != null) { CopyFile = System.IO.Path.GetFileName(Request["CopyFile"].ToString()); }
                String TemplateDir = "";
                String NewFile = "";
                String Content = "";
                TemplateDir = "/Template/";
                // Example: CopyFile=news.html is read and written as Copy_news.html. No extension
                // or existence check is made on the new name here.
                NewFile = "Copy_" + CopyFile;
                Content = FInfo.TemplateRead("/Template/" + CopyFile);
                FInfo.TemplateAdd(TemplateDir, NewFile, Content);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板复制成功！\\n');window.location.href='TemplateShow.aspx';</script>");

            }
        }
    }
}
