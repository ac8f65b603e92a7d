/*
 * Edits site settings kept in /xml/Config.xml. The first GET fills the form from the file. The
 * button postback writes every field back and regenerates the home page, so the new values take
 * effect at once.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Mimero.CMS
{
    public class admin_System_SConfig : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox SiteName;
        protected TextBox SiteKey;
        protected TextBox SiteDes;
        protected RadioButton IsAuto1;
        protected RadioButton IsAuto2;
        protected DropDownList FileSuffix;
        protected HtmlTableCell sIndexTemplate;
        protected Button Button1;
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            // Fill only on the first load; on postback this would overwrite what the user typed
            // before Button1_Click reads it.
            if (!IsPostBack)
            {
                SiteName.Text = FFunction.XMLRead("/xml/Config.xml","configuration.SiteName");
                SiteKey.Text = FFunction.XMLRead("/xml/Config.xml", "configuration.SiteKey");
                SiteDes.Text = FFunction.XMLRead("/xml/Config.xml", "configuration.SiteDes");
                // IsAuto is stored as "1" or "0"; exactly 1 checks the first radio button, and any
                // other number checks the second.
                if (Convert.ToInt32(FFunction.XMLRead("/xml/Config.xml","configuration.IsAuto")) == 1)
                {
                    IsAuto1.Checked = true;
                }
                else
                {
                    IsAuto2.Checked = true;
                }
                FileSuffix.Text = FFunction.XMLRead("/xml/Config.xml","configuration.FileSuffix");
                // The template list is raw HTML from FInfo.TemplateDrop, named IndexTemplate and
                // given the stored value. It is not a server control, so Button1_Click reads its
                // posted value from Request.
                sIndexTemplate.InnerHtml = FInfo.TemplateDrop("IndexTemplate",FFunction.XMLRead("/xml/Config.xml","configuration.IndexTemplate"));
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            string tempSiteName = FFunction.InputText(SiteName.Text.ToString());
            string tempSiteKey = FFunction.InputText(SiteKey.Text.ToString());
            string tempSiteDes = FFunction.InputText(SiteDes.Text.ToString());
            // Defaults to "1" and becomes "0" only when the second radio button is checked,
            // matching the read in Page_Load.
            string tempIsAuto="1";
            if (IsAuto2.Checked)
            {
                tempIsAuto = "0";
            }
            string tempFileSuffix = FileSuffix.SelectedValue.ToString();
            // Read from the raw form field named IndexTemplate that Page_Load emits; if that field
            // is not posted, Request returns null and ToString throws.
            string tempIndexTemplate=Request["IndexTemplate"].ToString();
            FFunction.XMLUpdate("/xml/Config.xml", "configuration.SiteName",tempSiteName);
            FFunction.XMLUpdate("/xml/Config.xml", "configuration.SiteKey", tempSiteKey);
            FFunction.XMLUpdate("/xml/Config.xml", "configuration.SiteDes", tempSiteDes);
            FFunction.XMLUpdate("/xml/Config.xml", "configuration.IsAuto", tempIsAuto);
            FFunction.XMLUpdate("/xml/Config.xml", "configuration.FileSuffix", tempFileSuffix);
            FFunction.XMLUpdate("/xml/Config.xml", "configuration.IndexTemplate", tempIndexTemplate);
            // Runs after all six updates so the regenerated index sees the new values.
            FHtml.HtmlIndex();
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，网站设置更新成功！\\n');window.location.href='SConfig.aspx';</script>");
        } 
    }
}
