/*
 * Admin page that adds a reusable label, a name plus its content, to Mimero_Label. Button1_Click
 * passes both fields through FFunction.InputText. It refuses a name that already exists anywhere
 * in the table by writing a message to Label1. Otherwise it inserts the row and uses an alert
 * script to return to LabelShow.aspx.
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
    public partial class admin_Info_LabelAdd : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected TextBox LabelName;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected Label Label1;
        protected TextBox LabelContent;
        protected Button Button1;
        protected HtmlForm form1;

        #region 载入页面
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
        }
        #endregion

        #region 添加标签
        protected void Button1_Click(object sender, EventArgs e)
        {
            string LabelName = FFunction.InputText(this.LabelName.Text.ToString());
            string LabelContent = FFunction.InputText(this.LabelContent.Text.ToString());

            // The check compares the same InputText-processed name that is later inserted, so it
            // tests exactly the value that would be stored. Name uniqueness is table-wide, not
            // scoped to any parent.
            if ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Label] where  [LabelName]=\'" + LabelName + "\'", null) > 0)
            {
                Label1.Text = "已经存在标签名称";
                return;
            }

            string mSQLCommand = "insert into [Mimero_Label](LabelName,LabelContent) values(\'" + LabelName + "\',\'" + LabelContent + "\')";
            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, mSQLCommand, null);

            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，\"添加标签\"操作成功！\\n');window.location.href='LabelShow.aspx';</script>");
        }
        #endregion
    }
}
