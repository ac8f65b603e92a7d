/*
 * Logs out by expiring the Member and SecurityID cookies the browser sent, then redirecting to the
 * login page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Mimero.Blog
{
public partial class admin_mainQuit : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.Cookies["Member"] != null)
        {
            // An Expires time of now makes the browser discard the cookie as soon as it gets this
            // response.
            Response.Cookies["Member"].Expires = DateTime.Now.AddDays(0);
        }

        if (Request.Cookies["SecurityID"] != null)
        {
            Response.Cookies["SecurityID"].Expires = DateTime.Now.AddDays(0);
        }

        Response.Redirect("Default.aspx");
    }
}

}
