namespace Mimero.Blog
{
    public partial class admin_Diary_DiaryAdd
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell sCategoryID;
        protected global::System.Web.UI.WebControls.TextBox Title;
        protected global::System.Web.UI.WebControls.FileUpload FileUpload1;
        protected global::FredCK.FCKeditorV2.FCKeditor Content;
        protected global::System.Web.UI.WebControls.TextBox KeyTag;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
