namespace Mimero.CMS
{
    public partial class admin_Info_InfoShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl pLocation;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell pTitle;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell show_content;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
