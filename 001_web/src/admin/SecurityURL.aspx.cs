/*
 * Checks that the sUrl value contains main.aspx?ID= followed by the SecurityID cookie value. It
 * writes 30001 when it does not, and 30002 when the cookie is absent or reading sUrl throws.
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
    public class admin_SecurityURL : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            if (Request["id"] == null) { Response.Write("<script type=\"text/javascript\">alert(\"对不起，此网页不能在这里打开，请登录后台操作。\");window.location.href=\"Default.aspx\";</script>"); }
            try
            {
                // A missing sUrl makes ToString throw, and the catch turns that into 30002.
                string sUrl = Request["sUrl"].ToString();
                if (Request.Cookies["SecurityID"] != null)
                {
                    string id = "main.aspx?ID=" + Request.Cookies["SecurityID"].Value.ToString();
                    // A result below 1 covers both not found (-1) and a match at position 0. For
                    // example, "/admin/main.aspx?ID=abc" with cookie abc gives 7 and passes.
                    if (sUrl.LastIndexOf(id) < 1)
                    {
                        Response.Write("30001");
                    }
                }
                else
                {
                    Response.Write("30002");
                }

            }
            catch
            {
                Response.Write("30002");
            }
        }
    }
}
