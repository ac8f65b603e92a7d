/*
 * Page class for an install page; its Page_Load handler is empty and does no work when the page
 * loads.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Mimero.Install
{
    public partial class Install_Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
