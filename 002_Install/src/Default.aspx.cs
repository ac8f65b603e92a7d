/*
 * Sends each request for this page on to the /Install/ path instead of rendering any page content.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Mimero.Install
{
    public partial class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // This overload of Redirect also ends the response, so later page lifecycle steps do
            // not run.
            Response.Redirect("/Install/");
        }
    }
}
