/*
 * Handles the installer's database form. On submit it builds a SQL Server connection string from
 * four fields and opens a test connection. On success it writes the name, user, password and host
 * into Mimero.config, keeps the string in Session for step 4 and redirects there. On failure it
 * shows an alert and reloads the form.
 */
using System;
using System.Xml;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Mimero.Install
{
    public partial class Install_step3 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {


        }
        protected void Button1_Click(object sender, System.EventArgs e)
        {
            string Db_Name = SqlName.Text.ToString().Trim();
            string Db_Username = SqlUsername.Text.ToString().Trim();
            // Only the password is left untrimmed, so any spaces around it are kept.
            string Db_Password = SqlPassword.Text.ToString();
            string Db_HostIp = SqlIP.Text.ToString().Trim();
            string Db_ConnectString = "Data Source=" + Db_HostIp + ";User ID=" + Db_Username + ";Password=" + Db_Password + ";Initial Catalog=" + Db_Name + ";Pooling=true;";

            if (CheckConnection(Db_ConnectString))
            {
                //修改配置文件
                myUpdate("BaseConfig.DbName", Db_Name);
                // Each myUpdate call loads and saves the config file on its own, so a failure on a
                // later field leaves the earlier fields already written.
                myUpdate("BaseConfig.DbUsername", Db_Username);
                myUpdate("BaseConfig.DbPassword", Db_Password);
                myUpdate("BaseConfig.DbHostIP", Db_HostIp);

                Session["ConnectionString"] = Db_ConnectString;
                Response.Redirect("step4.aspx");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('数据库连接失败');window.location.href='step3.aspx';</script>");
            }

        }
        //检测数据库连接
        static bool CheckConnection(string Db_ConnectString)
        {
            // Any exception while opening, including one from a malformed connection string,
            // counts as a failed connection.
            try
            {
                SqlConnection con = new SqlConnection(Db_ConnectString);
                con.Open();
                con.Close();
                con.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }
        private static void myUpdate(string nodeName, string nodeValue)
        {
            try
            {
                // "BaseConfig.DbName" splits into "BaseConfig" and "DbName". A name without a dot
                // throws at array[1], and the catch reports this before ending the response.
                string[] array = nodeName.Split(new char[] { '.' });
                string nod1 = array[0].ToString();
                string nod2 = array[1].ToString();

                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver keeps the loader from fetching external DTDs or entities that
                // the file references.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(System.Web.HttpContext.Current.Server.MapPath("/Mimero.config"));
                // A name relative to the document matches only a root element of that name, and
                // the second name then selects its child; a missing node yields null, and the
                // resulting exception goes to the catch.
                XmlNode xmlnode = xmlDoc.SelectSingleNode(nod1);
                xmlnode.SelectSingleNode(nod2).InnerText = nodeValue;
                xmlDoc.Save(System.Web.HttpContext.Current.Server.MapPath("/Mimero.config"));
            }
            catch (Exception e)
            {
                System.Web.HttpContext.Current.Response.Write("myUpdate<br/>" + e.Message);
                System.Web.HttpContext.Current.Response.End();
            }

        }


    }
}
