namespace Mimero.Install
{
    public partial class Install_succeed
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow errID;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
