namespace Mimero.Blog
{
    public partial class admin_Diary_CategoryShow
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell show_content;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
