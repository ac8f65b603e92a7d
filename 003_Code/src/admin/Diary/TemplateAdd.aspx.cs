/*
 * Creates a new template file under /Template/ from the name and content typed into the form. It
 * first checks that the name has an extension and that no file of that name exists there. Only an
 * extension of exactly "html" is accepted.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;

namespace Mimero.Blog
{
    public partial class admin_Diary_TemplateAdd : System.Web.UI.Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
        }


        protected void Button1_Click(object sender, EventArgs e)
        {
            //设置模板路径
            string sTemplatePath = "/Template/";
            // Path.GetFileName keeps only the last segment, so "x/a.html" becomes "a.html" and is
            // used under /Template/.
            string sTemplateName = Path.GetFileName(TemplateName.Text.ToString());
            string sTemplateContent = TemplateContent.Text.ToString();
            string sType = "";

            if (sTemplateName.LastIndexOf('.') < 0)
            {
                Label1.Text = "模板名称错误";
                return;
            }
            //检查模板是否存在
            if (File.Exists(Server.MapPath(sTemplatePath + sTemplateName)) == true)
            {
                Label1.Text = "模板名称已经存在";
                return;
            }
            //检查文件扩展名，仅允许添加html后缀的文件
            sType = sTemplateName.Substring(sTemplateName.LastIndexOf('.') + 1, sTemplateName.Length - sTemplateName.LastIndexOf('.') - 1);
            // The compare is case-sensitive, so "a.HTML" or "a.htm" is refused with the name-error
            // message.
            if (string.Compare(sType, "html") == 0)
            {
                FDiary.TemplateAdd(sTemplatePath, sTemplateName, sTemplateContent);
                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n模板添加成功！\\n');window.location.href='TemplateShow.aspx';</script>");
            }
            else
            {
                Label1.Text = "模板名称错误";
            }
        }
    }
}
