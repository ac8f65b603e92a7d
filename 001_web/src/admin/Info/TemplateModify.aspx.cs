/*
 * Edits the template named by the TemplateFile request value. The first load reads its text into
 * the form. On save, an unchanged name overwrites the same file. A changed name is held to the
 * rules for a new template, then the new file is written and the old one deleted.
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
    public partial class admin_Info_TemplateModify : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            if (!IsPostBack)
            {
                String OldFile = "";
                //获取要修改的模板
                if (Request["TemplateFile"] != null)
                {
                    // Only the file-name part of the request value is used, so the path stays
                    // under /Template/.
                    OldFile = Path.GetFileName(Request["TemplateFile"].ToString());
                    TemplateName.Text = OldFile;
                    TemplateContent.Text = FInfo.TemplateRead("/Template/" + OldFile);
                }
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            //变量初始化
            String OldFile = "";
            // The old name is taken from the request again, not from the form, because the
            // TemplateName box may have been edited.
            if (Request["TemplateFile"] != null)
            {
                OldFile = Path.GetFileName(Request["TemplateFile"].ToString());
            }
            String TemplateDir = "/Template/";
            String NewFile = Path.GetFileName(TemplateName.Text.ToString());
            String Content = TemplateContent.Text.ToString();
            if (String.Compare(OldFile, NewFile) == 0)
            {
                // A same-name save skips the existence check because that file is expected to be
                // there. The extension test here uses case-sensitive EndsWith.
                if (!NewFile.EndsWith(".html") && !NewFile.EndsWith(".htm") && !NewFile.EndsWith(".shtml")) { Label1.Text = "模板名称错误"; return; }
                FInfo.TemplateAdd(TemplateDir, NewFile, Content);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板修改成功！\\n');window.location.href='TemplateShow.aspx';</script>");
            }
            else
            {
                String strExtension = "";
                if (NewFile.LastIndexOf('.') < 0) { Label1.Text = "模板名称错误"; return; }
                if (File.Exists(Server.MapPath(TemplateDir + NewFile))) { Label1.Text = "模板名称已经存在"; return; }
                strExtension = NewFile.Substring(NewFile.LastIndexOf('.') + 1, NewFile.Length - NewFile.LastIndexOf('.') - 1);
                if ((String.Compare(strExtension, "html") == 0) || (String.Compare(strExtension, "htm") == 0) || (String.Compare(strExtension, "shtml") == 0))
                {
                    // The new file is written before the old one is deleted, so an exception in
                    // TemplateAdd leaves the old template in place.
                    FInfo.TemplateAdd(TemplateDir, NewFile, Content);
                    FFunction.FileDelete(TemplateDir + OldFile);
                    Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板修改成功！\\n');window.location.href='TemplateShow.aspx';</script>");
                }
                else
                {
                    Label1.Text = "模板名称错误";
                }
            }
        }

    }
}
