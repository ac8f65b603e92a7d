/*
 * Admin page that edits a column's single-page content, stored as a Mimero_Info row. On first load
 * it shows the column name and loads that column's row with the highest InfoID into the form,
 * keeping its id in the InfoID label. If the column has no row, the title defaults to the column
 * name and the label is left untouched. Button1_Click inserts a new row when the label's id is 0.
 * Otherwise it updates the row and regenerates its HTML, and both paths return to InfoIndex.aspx.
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
    public partial class admin_Info_InfoPage : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlGenericControl pLocation;
        protected HtmlTableCell pTitle;
        protected TextBox Title;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label InfoID;
        protected FredCK.FCKeditorV2.FCKeditor Content;
        protected TextBox Keywords;
        protected TextBox Description;
        protected Button Button1;
        protected HtmlForm form1;

        #region 载入
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            if (!IsPostBack)
            {
                int ColumnID = FFunction.RequestIsNumber("ColumnID");
                string ColumnName = (string)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnName] from [Mimero_Column] where [ColumnID]=" + ColumnID, null);

                this.pLocation.InnerHtml = "当前位置：信息管理&nbsp;&gt;&gt;&nbsp;" + ColumnName;
                this.pTitle.InnerHtml = ColumnName + "&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect(\'InfoIndex.aspx\');return false;\">返回上一级▲</a>";

                // Ordering by InfoID descending and reading a single row picks the most recent
                // entry when the column has more than one.
                SqlDataReader mSqlDataReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Info] where [ColumnID]=" + ColumnID + " order by [InfoID] DESC", null);
                if (mSqlDataReader.Read())
                {
                    Title.Text = FFunction.OutputText(mSqlDataReader["Title"].ToString());
                    Content.Value = FFunction.OutputText(mSqlDataReader["Content"].ToString());
                    Keywords.Text = FFunction.OutputText(mSqlDataReader["Keywords"].ToString());
                    Description.Text = FFunction.OutputText(mSqlDataReader["Description"].ToString());
                    // The id travels back through the label's view state. Button1_Click uses it to
                    // choose between insert and update.
                    InfoID.Text = mSqlDataReader["InfoID"].ToString();
                }
                else
                {
                    // With no stored row, the column name serves as the default title.
                    Title.Text = ColumnName;
                }

                mSqlDataReader.Close();
                mSqlDataReader.Dispose();
            }
        }
        #endregion

        #region 添加、修改单页
        protected void Button1_Click(object sender, EventArgs e)
        {
            int ColumnID = FFunction.RequestIsNumber("ColumnID");

            // The label must hold digits for Convert.ToInt32 to succeed. A value of 0 selects the
            // insert branch.
            int InfoID = Convert.ToInt32(this.InfoID.Text.ToString());
            string Title = FFunction.InputText(this.Title.Text.ToString());
            string Content = FFunction.InputText(this.Content.Value.ToString());

            string Keywords = FFunction.InputText(this.Keywords.Text.ToString());
            string Description = FFunction.InputText(this.Description.Text.ToString());

            // The insert names only ColumnID, title, content, both times and the two SEO fields.
            // No HTML is generated in this branch.
            if (InfoID == 0)
            {
                string mSQLCommand = "insert into [Mimero_Info]([ColumnID],[Title],[Content],[PubTime],[AddTime],[Keywords],[Description]) values(" + ColumnID + ",\'" + Title + "\',\'" + Content + "\',\'" + DateTime.Now + "\',\'" + DateTime.Now + "\',\'" + Keywords + "\',\'" + Description + "\')";

                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, mSQLCommand, null);

                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，单页更新成功！\\n');window.location.href='InfoIndex.aspx';</script>");
            }
            else 
            {
                // PubTime and AddTime are left unchanged. HtmlInfo runs on every update without
                // checking IsAuto.
                string mSQLCommand = "update [Mimero_Info]  set [Title]=\'" + Title + "\',[Content]=\'" + Content + "\',[Keywords]=\'" + Keywords + "\',[Description]=\'" + Description + "\' where [InfoID]=" + InfoID;

                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, mSQLCommand, null);
                FHtml.HtmlInfo(InfoID);

                Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，单页更新成功！\\n');window.location.href='InfoIndex.aspx';</script>");
            }
        }
        #endregion
    }
}
