namespace Mimero.Blog
{
    public partial class admin_System_SConfig
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.WebControls.TextBox BlogName;
        protected global::System.Web.UI.WebControls.TextBox Keywords;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
