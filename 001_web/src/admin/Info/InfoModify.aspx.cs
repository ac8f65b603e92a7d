/*
 * Admin page that edits one Mimero_Info row chosen by the InfoID query value. On first load it
 * reads the row and shows its column in the breadcrumb and back link. It fills the fields through
 * FFunction.OutputText and keeps the current thumbnail path in the OldInfoPic label so the
 * postback still has it. Button1_Click looks up the row's column and rebuilds the fields the same
 * way InfoAdd does. It replaces the thumbnail only when a new file saves, updates the row,
 * regenerates its HTML when IsAuto is 1, and returns to the column's list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Mimero.CMS
{
    public partial class admin_Info_InfoModify : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlGenericControl pLocation;
        protected HtmlTableCell pTitle;
        protected TextBox Title;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected FileUpload FileUpload1;
        protected Label OldInfoPic;
        protected TextBox Intro;
        protected FredCK.FCKeditorV2.FCKeditor Content;
        protected TextBox Author;
        protected TextBox CopyFrom;
        protected TextBox Keywords;
        protected TextBox Description;
        protected TextBox PubTime;
        protected Button Button1;
        protected HtmlForm form1;

        #region 载入
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            if (!IsPostBack)
            {
                int InfoID = FFunction.RequestIsNumber("InfoID");

                // The reader is closed and disposed after the if block, whether or not a row was
                // found.
                SqlDataReader mSqlDataReader = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Info] where [InfoID]=" + InfoID, null);
                // If no row matches, every field stays blank and the page still renders.
                if (mSqlDataReader.Read())
                {
                    // The column name comes from the row's own ColumnID. That same id also becomes
                    // the back-link target on the next line.
                    string ColumnName = (string)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnName] from [Mimero_Column] where [ColumnID]=" + Convert.ToInt32(mSqlDataReader["ColumnID"].ToString()), null);

                    pLocation.InnerHtml = "当前位置：信息管理&nbsp;&gt;&gt;&nbsp;" + ColumnName;
                    pTitle.InnerHtml = "修改" + ColumnName + "&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect(\'InfoShow.aspx?ColumnID=" + mSqlDataReader["ColumnID"].ToString() + "\');return false;\">返回上一级▲</a>";

                    Title.Text = FFunction.OutputText(mSqlDataReader["Title"].ToString());
                    Intro.Text = FFunction.OutputText(mSqlDataReader["Intro"].ToString());
                    Content.Value = FFunction.OutputText(mSqlDataReader["Content"].ToString());
                    Author.Text = FFunction.OutputText(mSqlDataReader["Author"].ToString());
                    CopyFrom.Text = FFunction.OutputText(mSqlDataReader["CopyFrom"].ToString());

                    // PubTime is shown through the value's ToString without OutputText.
                    // Button1_Click parses it back with Convert.ToDateTime.
                    PubTime.Text = mSqlDataReader["PubTime"].ToString();
                    Keywords.Text = FFunction.OutputText(mSqlDataReader["Keywords"].ToString());
                    Description.Text = FFunction.OutputText(mSqlDataReader["Description"].ToString());

                    // Label text survives the postback in view state. Button1_Click reads this
                    // path to decide whether to keep the old image or delete it.
                    OldInfoPic.Text = mSqlDataReader["InfoPic"].ToString();
                }

                mSqlDataReader.Close();
                mSqlDataReader.Dispose();
            }
        }
        #endregion

        #region 保存修改
        protected void Button1_Click(object sender, EventArgs e)
        {
            int InfoID = FFunction.RequestIsNumber("InfoID");

            // ColumnID is taken from the stored row, not from the query string, and is used only
            // for the final redirect.
            int ColumnID = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID] from [Mimero_Info] where [InfoID]=" + InfoID, null);

            // Saving always sets IsAudit back to 1.
            int IsAudit = 1;
            string Title = FFunction.InputText(this.Title.Text.ToString());
            string sInfoPic = "";
            string OldInfoPic = this.OldInfoPic.Text.ToString();
            string Intro = FFunction.InputText(this.Intro.Text.ToString());
            string Content = FFunction.InputText(this.Content.Value.ToString());
            string Author = FFunction.InputText(this.Author.Text.ToString());
            string CopyFrom = FFunction.InputText(this.CopyFrom.Text.ToString());

            DateTime dtPubTime = DateTime.Now;
            // As in InfoAdd, text that cannot be parsed leaves the publish time at the current
            // moment.
            if (PubTime.Text != null)
            {
                try
                {
                    dtPubTime = Convert.ToDateTime(PubTime.Text.ToString());
                }
                catch
                {
                }
            }

            string Keywords = FFunction.InputText(this.Keywords.Text.ToString());
            string Description = FFunction.InputText(this.Description.Text.ToString());

            // There are three outcomes. If the new file saves, its path is used and the old file
            // is deleted. If saving or deleting throws, the old path is kept. If nothing is
            // uploaded, the old path is kept. FileDelete runs only after SaveAs succeeds, so a
            // failed save never removes the current image.
            if (FileUpload1.HasFile)
            {
                try
                {
                    sInfoPic = "/UploadFile/InfoFile/" + FFunction.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(sInfoPic));
                    FileUpload1.Dispose();
                    FFunction.FileDelete(OldInfoPic);
                }
                catch
                {
                    sInfoPic = OldInfoPic;
                }
            }
            else
            {
                sInfoPic = OldInfoPic;
            }

            // ColumnID, IsElite, TotalPoint and AddTime are not in the SET list and stay as
            // stored.
            string mSQLCommand = "update  [Mimero_Info] set [IsAudit]=" + IsAudit + ",[Title]=\'" + Title + "\',[InfoPic]=\'" + sInfoPic + "\',[Intro]=\'" + Intro + "\',[Content]=\'" + Content + "\',[Author]=\'" + Author + "\',[CopyFrom]=\'" + CopyFrom + "\',[PubTime]=\'" + dtPubTime + "\',[Keywords]=\'" + Keywords + "\',[Description]=\'" + Description + "\' where [InfoID]=" + InfoID;

            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, mSQLCommand, null);

            //判断是否自动生成HTML
            if (Convert.ToInt32(FFunction.XMLRead("/xml/Config.xml", "configuration.IsAuto")) == 1)
            {
                // Unlike InfoAdd, this passes the edited row's id.
                FHtml.HtmlInfo(InfoID);
            }

            // After the alert, the browser returns to the list of the column that owns the edited
            // row.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，信息修改成功！\\n');window.location.href='InfoShow.aspx?ColumnID=" + ColumnID + "';</script>");
        }
        #endregion
    }
}
