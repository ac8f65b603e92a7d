/*
 * Edits one Mimero_Column row chosen by the numeric ColumnID request value. On first load,
 * Page_Load fills the form and stores the current parent in OldParentID, so the postback can tell
 * whether the parent changed. Button1_Click refuses to move a column that has children, to make a
 * column its own parent, or to reuse a sibling's name or directory. It then recomputes Depth and
 * OrderID for the chosen parent and writes every field in a single update.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.Sql;
using Mimero.CMS;

namespace Mimero.CMS
{
    public partial class admin_Info_ColumnModify : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            if (!IsPostBack)
            {
                // RequestIsNumber yields an int that is inlined into the query. If no row matches,
                // the form stays empty.
                int ColumnID = FFunction.RequestIsNumber("ColumnID");

                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Column] where [ColumnID]=" + ColumnID, null);

                if (dr.Read())
                {
                    ColumnType.SelectedValue = dr["ColumnType"].ToString();
                    // The parent and template drop-downs are built as HTML strings and placed into
                    // table cells. Their choices therefore come back as plain request fields
                    // (ParentID, ColumnTemplate, InfoTemplate) rather than as control state.
                    sParentID.InnerHtml = FInfo.ColumnDrop(Convert.ToInt32(dr["ParentID"].ToString()));
                    ColumnName.Text = FFunction.OutputText(dr["ColumnName"].ToString());
                    ColumnDir.Text = dr["ColumnDir"].ToString();
                    sColumnTemplate.InnerHtml = FInfo.TemplateDrop("ColumnTemplate", dr["ColumnTemplate"].ToString());
                    sInfoTemplate.InnerHtml = FInfo.TemplateDrop("InfoTemplate", dr["InfoTemplate"].ToString());
                    Keywords.Text = FFunction.OutputText(dr["Keywords"].ToString());
                    Description.Text = FFunction.OutputText(dr["Description"].ToString());
                    // The label keeps the parent as loaded; its text is carried in view state to
                    // the postback.
                    OldParentID.Text = dr["ParentID"].ToString();
                }
                dr.Close();
                dr.Dispose();
            }


        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            int ColumnID = FFunction.RequestIsNumber("ColumnID");
            // Read from the raw posted field of the injected drop-down. A missing or non-numeric
            // value throws here.
            int ParentID = Convert.ToInt32(Request["ParentID"].ToString());
            int OldParentID_ = Convert.ToInt32(OldParentID.Text.ToString());
            // Counts the direct children of this column, which decides whether it may be moved.
            int ColumnNum = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Column] where [ParentID]=" + ColumnID, null);

            // Example: a column with two children, loaded under parent 3 and posted with ParentID
            // 5, is refused. The same post with ParentID 3 goes on.
            if (ParentID != OldParentID_ && ColumnNum > 0)
            {
                Label1.Text = "想要改变上级栏目，先删除或修改自己的下级栏目";
                return;
            }
            if (ParentID == ColumnID)
            {
                Label1.Text = "你的上级栏目不能为自己";
                return;
            }
            // Stays 0 for a top-level column (ParentID 0). Otherwise it is the parent's Depth plus
            // one, so a parent at depth 1 gives 2.
            int Depth = 0;
            int VorderID = FInfo.GetOrderID(ColumnID, ParentID);

            int ColumnType = Convert.ToInt32(this.ColumnType.SelectedValue.ToString());
            String MyColumnName = FFunction.InputText(ColumnName.Text.ToString());
            String MyColumnDir = this.ColumnDir.Text.ToString();
            String MyColumnTemplate = Request["ColumnTemplate"].ToString();
            String MyInfoTemplate = Request["InfoTemplate"].ToString();
            String MyKeywords = FFunction.InputText(this.Keywords.Text.ToString());
            String MyDescription = FFunction.InputText(this.Description.Text.ToString());

            if (ParentID != 0)
            {
                Depth = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [Depth] from [Mimero_Column] where [ColumnID]=" + ParentID, null) + 1;
            }
            // Uniqueness is checked only among the siblings under the new parent, and the column
            // itself is excluded, so saving unchanged values passes.
            if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Column] where [ParentID]=" + ParentID + " and [ColumnName]=@ColumnName and [ColumnID]<>" + ColumnID, new SqlParameter[] { new SqlParameter("@ColumnName", MyColumnName) }) > 0)
            {
                Label1.Text = "栏目名称重复";
                return;
            }
            if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Column] where [ParentID]=" + ParentID + " and [ColumnDir]=@ColumnDir and [ColumnID]<>" + ColumnID, new SqlParameter[] { new SqlParameter("@ColumnDir", MyColumnDir) }) > 0)
            {
                Label2.Text = "栏目目录重复";
                return;
            }
            // Numeric values are inlined and text values passed as parameters. Parent, depth and
            // order change together in this one statement.
            string sql = "update [Mimero_Column] set [ParentID]=" + ParentID + ",[Depth]=" + Depth + ",[OrderID]=" + VorderID + ",[ColumnType]=" + ColumnType + ",[ColumnName]=@ColumnName,[ColumnDir]=@ColumnDir,[ColumnTemplate]=@ColumnTemplate,[InfoTemplate]=@InfoTemplate,[Keywords]=@Keywords,[Description]=@Description where [ColumnID]=" + ColumnID;
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@ColumnName", MyColumnName),
                new SqlParameter("@ColumnDir", MyColumnDir),
                new SqlParameter("@ColumnTemplate", MyColumnTemplate),
                new SqlParameter("@InfoTemplate", MyInfoTemplate),
                new SqlParameter("@Keywords", MyKeywords),
                new SqlParameter("@Description", MyDescription)
            };
            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sql, parameters);
            // Success is shown with a script alert that then navigates to ColumnShow.aspx.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"修改网站栏目\"操作成功！\\n');window.location.href='ColumnShow.aspx';</script>");
        }
    }
}
