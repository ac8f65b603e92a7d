namespace Mimero.CMS
{
    public partial class admin_Info_ColumnModify
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.WebControls.DropDownList ColumnType;
        protected global::System.Web.UI.WebControls.Label OldParentID;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell sParentID;
        protected global::System.Web.UI.WebControls.TextBox ColumnName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox ColumnDir;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell sColumnTemplate;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell sInfoTemplate;
        protected global::System.Web.UI.WebControls.TextBox Keywords;
        protected global::System.Web.UI.WebControls.TextBox Description;
        protected global::System.Web.UI.WebControls.Button Button1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
