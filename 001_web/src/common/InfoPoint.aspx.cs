/*
 * Returns a JavaScript document.write statement that shows an item's hit count, and counts the hit
 * unless a tj value is present.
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
    public class common_InfoPoint : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int InfoID = FFunction.RequestIsNumber("ID");
            // InfoID comes from FFunction.RequestIsNumber and is what gets concatenated into the
            // SQL; the column value is unboxed straight to int.
            int TotalPoint = (int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [TotalPoint] from [Mimero_Info] where [InfoID]=" + InfoID, null);
            if (Request["tj"] == null)
            {
                // The shown number is the value read plus one, while the database adds one in SQL,
                // so simultaneous hits each add one even if the numbers shown repeat.
                TotalPoint = TotalPoint + 1;
                Response.Write("document.write(\"" + TotalPoint + "\");");
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Info] set [TotalPoint]=[TotalPoint]+1 where [InfoID]=" + InfoID, null);
            }
            else
            {
                Response.Write("document.write(\"" + TotalPoint + "\");");
            }
        }
    }
}
