/*
 * On first load, passes the ID query value, which Default.aspx appends after sign-in, to
 * FSystem.SecurityMain and then writes the FVersion.PayMain output. Without an ID it writes an
 * alert that sends the browser to Default.aspx and ends the response, so PayMain is not written.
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
    public class admin_main : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Request["ID"] != null)
                {
                    FSystem.SecurityMain(Request["ID"].ToString());
                }
                else
                {
                    Response.Write("<script type=\"text/javascript\">alert(\"ET000000：\\n对不起，安全验证码信息获取失败，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    Response.End();
                }

                Response.Write(FVersion.PayMain());
            }
            FVersion.Copyright();
        }
    }
}
