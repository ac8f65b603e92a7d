/*
 * Admin page that adds an article row to Mimero_Info under the column given by the ColumnID query
 * value. On first load it looks up the column name for the breadcrumb and back link, and pre-fills
 * the publish time with the current time. Button1_Click gathers and processes the fields and
 * parses the publish time. It saves an uploaded thumbnail under /UploadFile/InfoFile/ when one is
 * given, then inserts the row as audited. When Config.xml's IsAuto is 1 it calls
 * FHtml.HtmlInfo(0), then alerts and returns to InfoShow.aspx for the same column.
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
    public partial class admin_Info_InfoAdd : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlGenericControl pLocation;
        protected HtmlTableCell pTitle;
        protected TextBox Title;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected FileUpload FileUpload1;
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
                // ColumnID is read again in Button1_Click, so the postback must still carry it in
                // the request.
                int ColumnID = FFunction.RequestIsNumber("ColumnID");
                string ColumnName = (string)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnName] from [Mimero_Column] where [ColumnID]=" + ColumnID, null);

                this.pLocation.InnerHtml = "当前位置：信息管理&nbsp;&gt;&gt;&nbsp;" + ColumnName;
                this.pTitle.InnerHtml = "添加" + ColumnName + "&nbsp;&nbsp;<a href=\"javascript:tGoto();\" onclick=\"javascript:tRedirect(\'InfoShow.aspx?ColumnID=" + ColumnID + "\');return false;\">返回上一级▲</a>";
                // The "G" format gives the general date and long time in the server culture.
                // Convert.ToDateTime parses that text back under the same culture when the form is
                // saved.
                PubTime.Text = string.Format("{0:G}", System.DateTime.Now);
            }
        }
        #endregion

        #region 添加信息
        protected void Button1_Click(object sender, EventArgs e)
        {
            int ColumnID = FFunction.RequestIsNumber("ColumnID");
            // Every item added here is stored with IsAudit set to 1.
            int IsAudit = 1;
            string Title = FFunction.InputText(this.Title.Text.ToString());
            string InfoPic = "";
            string Intro = FFunction.InputText(this.Intro.Text.ToString());
            string Content = FFunction.InputText(this.Content.Value.ToString());
            string Author = FFunction.InputText(this.Author.Text.ToString());
            string CopyFrom = FFunction.InputText(this.CopyFrom.Text.ToString());

            DateTime dtPubTime = DateTime.Now;
            // If the text is blank or cannot be parsed, the exception is swallowed and dtPubTime
            // stays at the current time.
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

            //判断缩略图是否上传
            if (FileUpload1.HasFile)
            {
                // The stored value is a site-relative path built from FFunction.GetDateName of the
                // uploaded file name, and Server.MapPath turns it into the disk location. Any
                // failure while saving resets InfoPic to empty, so the row is still inserted
                // without a thumbnail.
                try
                {
                    InfoPic = "/UploadFile/InfoFile/" + FFunction.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(InfoPic));
                    FileUpload1.Dispose();
                }
                catch
                {
                    InfoPic = "";
                }
            }

            // IsElite and TotalPoint start at 0, and AddTime is the moment of insert. Both
            // DateTime values enter the statement through their default string form.
            string mSQLCommand = "insert into [Mimero_Info]([ColumnID],[IsAudit],[Title],[InfoPic],[Intro],[Content],[Author],[CopyFrom],[IsElite],[TotalPoint],[PubTime],[AddTime],[Keywords],[Description]) values(" + ColumnID + "," + IsAudit + ",\'" + Title + "\',\'" + InfoPic + "\',\'" + Intro + "\',\'" + Content + "\',\'" + Author + "\',\'" + CopyFrom + "\',0,0,\'" + dtPubTime + "\',\'" + DateTime.Now + "\',\'" + Keywords + "\',\'" + Description + "\')";

            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, mSQLCommand, null);

            //判断是否自动生成HTML
            if (Convert.ToInt32(FFunction.XMLRead("/xml/Config.xml", "configuration.IsAuto")) == 1)
            {
                // The new row's InfoID is not read back after the insert, so HtmlInfo receives 0
                // here. InfoModify, by contrast, passes the edited row's id.
                FHtml.HtmlInfo(0);
            }

            // The browser shows the alert and then returns to the list for the column the item was
            // added to.
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，信息添加成功！\\n');window.location.href='InfoShow.aspx?ColumnID=" + ColumnID + "';</script>");
        }
        #endregion
    }
}
