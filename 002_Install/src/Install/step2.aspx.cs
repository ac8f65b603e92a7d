/*
 * Fills checkID with the HTML report from SetupCheckStr, then hides the errID row when SetupCheck
 * returns true, which happens when any check fails.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Mimero.Install
{
    public partial class Install_step2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //权限检测
            checkID.InnerHtml = FInstall.SetupCheckStr();
            if (FInstall.SetupCheck())
            {
                errID.Visible = false;
            }
        }
    }
}
