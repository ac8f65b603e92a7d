namespace Mimero.CMS
{
    public partial class admin_Info_ColumnShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell show_content;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
