/*
 * Admin page that adds a column (category) row to Mimero_Column. Every load fills three table
 * cells with drop-down HTML from FInfo: the parent column list, the column template list and the
 * info template list. Because those drop-downs are plain HTML rather than server controls,
 * Button1_Click reads their choices from the raw request by field name. It then works out the
 * depth from the parent and rejects a name or directory that a sibling already uses. Otherwise it
 * inserts the row and writes a script that shows an alert and loads ColumnShow.aspx.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Mimero.CMS
{
    public partial class admin_Info_ColumnAdd : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected DropDownList ColumnType;
        protected HtmlTableCell sParentID;
        protected TextBox ColumnName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox ColumnDir;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected Label Label2;
        protected HtmlTableCell sColumnTemplate;
        protected HtmlTableCell sInfoTemplate;
        protected TextBox Keywords;
        protected TextBox Description;
        protected Button Button1;
        protected HtmlForm form1;

        #region 载入页面
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            // This runs on postbacks too, so the three drop-downs are present again when the page
            // re-renders with a duplicate message in Label1 or Label2.
            sParentID.InnerHtml = FInfo.ColumnDrop(0);
            sColumnTemplate.InnerHtml = FInfo.TemplateDrop("ColumnTemplate", "");
            sInfoTemplate.InnerHtml = FInfo.TemplateDrop("InfoTemplate", "");
        }
        #endregion

        #region 添加栏目
        protected void Button1_Click(object sender, EventArgs e)
        {
            // The value comes from the posted ParentID field that ColumnDrop emits, and 0 means a
            // top-level column. If the field is absent, ToString throws. If it holds non-numeric
            // text, Convert.ToInt32 throws.
            int ParentID = Convert.ToInt32(Request["ParentID"].ToString());
            int Depth = 0;
            int OrderID = FInfo.GetOrderID(ParentID);

            int ColumnType = Convert.ToInt32(this.ColumnType.SelectedValue.ToString());
            string ColumnName = FFunction.InputText(this.ColumnName.Text.ToString());
            string ColumnDir = this.ColumnDir.Text.ToString();

            string ColumnTemplate = Request["ColumnTemplate"].ToString();
            string InfoTemplate = Request["InfoTemplate"].ToString();
            string Keywords = FFunction.InputText(this.Keywords.Text.ToString());
            string Description = FFunction.InputText(this.Description.Text.ToString());

            // Depth is one more than the parent's stored Depth, so a child of a depth-1 column
            // gets 2. A top-level column keeps 0.
            if (ParentID != 0)
            {
                Depth = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [Depth] from [Mimero_Column] where [ColumnID]=" + ParentID, null) + 1;
            }

            // Names must be unique only among siblings, so the same name under a different parent
            // passes. On a clash the method writes a message to Label1 and returns before any
            // insert.
            if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Column] where [ParentID]=" + ParentID + " and [ColumnName]=\'" + ColumnName + "\'", null) > 0)
            {
                Label1.Text = "栏目名称重复";
                return;
            }

            // Directory uniqueness is also checked per parent. Here the directory text goes in as
            // a SqlParameter instead of being spliced into the query.
            if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Column] where [ParentID]=" + ParentID + " and [ColumnDir]=@ColumnDir", new SqlParameter[] { new SqlParameter("@ColumnDir", ColumnDir) }) > 0)
            {
                Label2.Text = "栏目目录重复";
                return;
            }

            // ColumnDir and both template names are bound as parameters. The numbers and the
            // InputText-processed name, keywords and description are concatenated into the
            // statement text.
            string mSQLCommand = "insert into [Mimero_Column]([ParentID],[Depth],[OrderID],[ColumnType],[ColumnName],[ColumnDir],[ColumnTemplate],[InfoTemplate],[Keywords],[Description]) values(" + ParentID + "," + Depth + "," + OrderID + "," + ColumnType + ",\'" + ColumnName + "\',@ColumnDir,@ColumnTemplate,@InfoTemplate,\'" + Keywords + "\',\'" + Description + "\')";

            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, mSQLCommand, new SqlParameter[] { new SqlParameter("@ColumnDir", ColumnDir), new SqlParameter("@ColumnTemplate", ColumnTemplate), new SqlParameter("@InfoTemplate", InfoTemplate) });

            // The browser runs this script: it shows the success alert and then navigates to
            // ColumnShow.aspx.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加网站栏目\"操作成功！\\n');window.location.href='ColumnShow.aspx';</script>");
        }
        #endregion
    }
}
