/*
 * Streams a progress bar to the browser, runs SQL Server commands through a static helper, and
 * implements the admin login, security-token, admin-list and database-backup routines on top of
 * it. FSystem builds each command on FSQLHelper with the shared DbConnectionString. On an
 * exception, each FSystem method writes a short error code and the exception message to the
 * current response, then ends the response. The progress calls are meant to run in order:
 * beginProgress once, setProgress any number of times, then finishProgress, because the later two
 * only write script calls into the page that beginProgress started.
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
using System.Xml;

namespace Mimero
{
    /// <summary>
    /// Writes progress output straight into the current HTTP response, flushing after each write so
    /// the browser gets it while the request is still running.
    /// </summary>
    public class FProgressBar
    {
        /// <summary>
        /// Reads the UTF-8 template at /common/ProgressBar.htm under the site root. On any failure
        /// it returns an empty string, so beginProgress then writes nothing instead of throwing.
        /// </summary>
        private static string ProgressRead()
        {
            string template;
            System.IO.StreamReader sr = null;
            try
            {
                sr = new System.IO.StreamReader(System.Web.HttpContext.Current.Server.MapPath("/common/ProgressBar.htm"), System.Text.Encoding.GetEncoding("utf-8"));
                template = sr.ReadToEnd();
                sr.Close();
            }
            catch
            {
                // The reader may already be open if ReadToEnd failed, so it is closed here as well
                // as on the normal path.
                if (sr != null) sr.Close();
                template = "";
            }
            return template;
        }
        public static void beginProgress()
        {
            string text = ProgressRead();
            HttpContext.Current.Response.Write(text);
            // Without this flush the template would stay in the response buffer, and the bar would
            // not show until the whole page finished.
            HttpContext.Current.Response.Flush();
        }

        public static void setProgress(string percent, string tipsStr)
        {
            string Message;
            // Each call adds one script block. For example, setProgress("40", "Copying") writes
            // <script>SetPorgressBar('40','Copying'); </script>, and the flush below makes the
            // browser run it as soon as it arrives.
            Message = "<script>SetPorgressBar('" + percent.ToString() + "','" + tipsStr + "'); </script>";
            HttpContext.Current.Response.Write(Message);
            HttpContext.Current.Response.Flush();
        }

        public static void finishProgress(string returnURL)
        {
            string Message;
            // Emits the final script call with returnURL as its only argument, so it must come
            // after every setProgress call.
            Message = "<script>SetCompleted('" + returnURL + "');</script>";
            HttpContext.Current.Response.Write(Message);
            HttpContext.Current.Response.Flush();
        }
    }

    /// <summary>
    /// Static ADO.NET helpers. DbConnectionString is built once, when the type is initialized, from
    /// four nodes read by DBRead. The first use must therefore happen inside a request that has an
    /// HttpContext, and later edits to the config file are not picked up by this field.
    /// </summary>
    public class FSQLHelper
    {
        //连接数据库字符串【数据库名，用户名，密码，主机名】形式：Data Source=.;Initial Catalog=pubs;User ID=admin;Password=admin
        public static readonly string DbConnectionString =
            "Data Source=" + DBRead("DbHostIP") +
            ";User ID=" + DBRead("DbUsername") +
            ";Password=" + DBRead("DbPassword") +
            ";Initial Catalog=" + DBRead("DbName") +
            ";Pooling=true;";

        /// <summary>
        /// A synchronized Hashtable shared by all requests, holding parameter arrays stored by
        /// CacheParameters under a caller-chosen key.
        /// </summary>
        private static System.Collections.Hashtable parmCache = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
        /// <summary>
        /// Opens a new connection, which the using block disposes, and returns the number of rows
        /// affected. Parameters.Clear detaches the SqlParameter objects so the caller can add the
        /// same instances to another command; a parameter can belong to only one collection at a
        /// time.
        /// </summary>
        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand();
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                int val = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return val;
            }
        }
        /// <summary>
        /// Works on a connection the caller owns. PrepareCommand opens it if needed, but this
        /// method leaves it open, so closing it is the caller's job.
        /// </summary>
        public static int ExecuteNonQuery(SqlConnection connection, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand();
            PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }
        /// <summary>
        /// Runs on the transaction's own connection and enlists the command in it. Commit or
        /// rollback is up to the caller.
        /// </summary>
        public static int ExecuteNonQuery(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand();
            PrepareCommand(cmd, trans.Connection, trans, cmdType, cmdText, commandParameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }
        /// <summary>
        /// The connection cannot sit in a using block, because it must stay open while the caller
        /// reads. CommandBehavior.CloseConnection makes closing the returned reader close the
        /// connection too, so every caller must close the reader.
        /// </summary>
        public static SqlDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand();
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                PrepareCommand(cmd, conn, null, cmdType, cmdText, commandParameters);
                SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return rdr;
            }
            catch
            {
                // If opening or executing fails, no reader exists to own the connection, so it is
                // closed here before the exception is rethrown.
                conn.Close();
                throw;
            }
        }
        /// <summary>
        /// Returns the first column of the first row, or null when the query returns no rows. The
        /// connection is disposed before returning.
        /// </summary>
        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
        }
        /// <summary>
        /// Same as above, but on a caller-owned connection, which is left open.
        /// </summary>
        public static object ExecuteScalar(SqlConnection connection, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand();
            PrepareCommand(cmd, connection, null, cmdType, cmdText, commandParameters);
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }
        /// <summary>
        /// Stores the array under cacheKey, replacing any earlier entry. The stored objects act as
        /// templates and are handed out only as clones.
        /// </summary>
        public static void CacheParameters(string cacheKey, params SqlParameter[] commandParameters)
        {
            parmCache[cacheKey] = commandParameters;
        }
        /// <summary>
        /// Returns null for an unknown key. Otherwise it returns fresh clones, so callers can set
        /// values and add them to a command without changing the cached templates or hitting the
        /// one-collection rule.
        /// </summary>
        public static SqlParameter[] GetCachedParameters(string cacheKey)
        {
            SqlParameter[] cachedParms = (SqlParameter[])parmCache[cacheKey];
            if (cachedParms == null)
            {
                return null;
            }
            SqlParameter[] clonedParms = new SqlParameter[cachedParms.Length];
            for (int i = 0, j = cachedParms.Length; i < j; i++)
            {
                clonedParms[i] = (SqlParameter)((ICloneable)cachedParms[i]).Clone();
            }
            return clonedParms;
        }
        private static void PrepareCommand(SqlCommand cmd, SqlConnection conn, SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            // Opens the connection only when it is not already open, which lets the methods that
            // take a caller's open connection reuse it as is.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }
            cmd.Connection = conn;
            cmd.CommandText = cmdText;
            if (trans != null)
            {
                cmd.Transaction = trans;
            }
            cmd.CommandType = cmdType;
            // A params call with no arguments passes an empty array. An explicit null is skipped
            // here, leaving the command with no parameters.
            if (cmdParms != null)
            {
                foreach (SqlParameter parm in cmdParms)
                {
                    cmd.Parameters.Add(parm);
                }
            }
        }

        /// <summary>
        /// Loads the whole config file on each call, so building DbConnectionString loads it four
        /// times. It reads the text of the child nodeName under the BaseConfig root.
        /// </summary>
        private static string DBRead(string nodeName)
        {
            string returnStr = "";
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(HttpContext.Current.Server.MapPath("/Mimero.config"));
                returnStr = xmldoc.SelectSingleNode("BaseConfig").SelectSingleNode(nodeName).InnerText;
            }
            catch (Exception ex)
            {
                // A missing file or a missing node (a null from SelectSingleNode) lands here. The
                // error is written to the page and the response ends.
                HttpContext.Current.Response.Write("DataBase Connection Read:<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return returnStr;
        }

    }

}

namespace Mimero.CMS
{
    /// <summary>
    /// Admin-side operations. They read the request and session through HttpContext.Current and use
    /// the shared connection string.
    /// </summary>
    public class FSystem
    {
        /// <summary>
        /// Returns the recent failed-login count for this email and client IP, and makes sure a
        /// tracking row exists. LoginFailAdd only updates that row, so this must run first.
        /// </summary>
        public static int LoginFailNum(string mEmail)
        {
            int mReturnFailNum = 0;
            SqlDataReader dr = null;
            try
            {
                // Null email or IP becomes an empty string, so both parameters always carry a
                // value.
                dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Fail] where [Email]=@Email and [LoginIP]=@LoginIP", new SqlParameter("@Email", mEmail ?? ""), new SqlParameter("@LoginIP", FFunction.GetClientIP() ?? ""));
                if (dr.Read())
                {
                    // The stored count only counts while FFunction.TimeDiffer between now and the
                    // stored LoginTime is 6900 or less. Past that, the row is reset to 0 and the
                    // method returns 0.
                    int mSecTO = FFunction.TimeDiffer(DateTime.Now, (DateTime)dr["LoginTime"]);
                    if (mSecTO > 6900)
                    {
                        // DateTime.Now is put into the SQL as text in the server's current culture
                        // format, and the database parses that string. The update uses its own
                        // connection while the reader is still open.
                        FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Fail] set [LoginTime]='" + DateTime.Now + "',[FailNum]=0 where [Email]=@Email and [LoginIP]=@LoginIP", new SqlParameter("@Email", mEmail ?? ""), new SqlParameter("@LoginIP", FFunction.GetClientIP() ?? ""));
                    }
                    else
                    {
                        mReturnFailNum = Convert.ToInt32(dr["FailNum"].ToString());
                    }
                }
                else
                {
                    // First sighting of this email and IP pair: a row is inserted with count 0,
                    // and 0 is returned.
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "insert into [Mimero_Fail]([Email],[LoginIP],[LoginTime],[FailNum])  values(@Email,@LoginIP,'" + DateTime.Now + "',0)", new SqlParameter("@Email", mEmail ?? ""), new SqlParameter("@LoginIP", FFunction.GetClientIP() ?? ""));
                }
                // Closing the reader also closes its connection, because of
                // CommandBehavior.CloseConnection.
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                if (dr != null) dr.Close();
                HttpContext.Current.Response.Write("SF_A01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mReturnFailNum;
        }

        /// <summary>
        /// Writes mFailNum + 1 as a literal instead of incrementing in SQL, so the caller must pass
        /// the count it just got. For example, if LoginFailNum returned 2, the row now holds 3.
        /// With no matching row, nothing is updated.
        /// </summary>
        public static void LoginFailAdd(string mEmail, int mFailNum)
        {
            try
            {
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Fail] set [FailNum]=" + (mFailNum + 1) + " where [Email]=@Email and [LoginIP]=@LoginIP", new SqlParameter("@Email", mEmail ?? ""), new SqlParameter("@LoginIP", FFunction.GetClientIP() ?? ""));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_A02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Runs four steps, each in its own try block: the Admin cookie, the remembered-email
        /// cookie, the admin row's last-login data, and the online and failure tables. A failure
        /// ends the response before any later step runs.
        /// </summary>
        public static void LoginSuccess(string mEmail, bool isRem)
        {
            try
            {
                // The Admin cookie carries the email, passed through FFunction.OutputText, plus
                // the current session ID, and expires one day from now.
                HttpCookie nCookie = new HttpCookie("Admin");
                nCookie["loginEmail"] = FFunction.OutputText(mEmail);
                nCookie["loginSessionID"] = HttpContext.Current.Session.SessionID.ToString();
                nCookie.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(nCookie);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("错误提示[系统平台A03.1]：" + ex.Message);
                HttpContext.Current.Response.End();
            }
            //是否存储邮箱 
            try
            {
                if (isRem)
                {
                    HttpCookie nCookie = new HttpCookie("remEmail");
                    nCookie.Value = FFunction.OutputText(mEmail);
                    nCookie.Expires = DateTime.Now.AddDays(365d);
                    HttpContext.Current.Response.Cookies.Add(nCookie);
                }
                else
                {
                    // Response.Cookies[name] creates the cookie if it is absent. Giving it an
                    // expiry of now makes the browser drop any stored remEmail cookie.
                    HttpContext.Current.Response.Cookies["remEmail"].Expires = DateTime.Now.AddDays(0);
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            try
            {
                // Records the client IP and current time as this admin's last login.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Admin] set [LoginIP]=@LoginIP,[LoginTime]='" + DateTime.Now + "' where [Email]=@Email", new SqlParameter("@LoginIP", FFunction.GetClientIP() ?? ""), new SqlParameter("@Email", mEmail ?? ""));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            try
            {
                //操作
                string sql = "delete from [Mimero_Online] where [Email]=@Email";
                // Deleting before inserting leaves one online row per email, holding the current
                // session ID and timestamps.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sql, new SqlParameter("@Email", mEmail ?? ""));
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "insert into [Mimero_Online]([Email],[OSessionID],[LoginIP],[LoginTime],[UpdateTime])  values(@Email,'" + HttpContext.Current.Session.SessionID.ToString() + "',@LoginIP,'" + DateTime.Now + "','" + DateTime.Now + "')", new SqlParameter("@Email", mEmail ?? ""), new SqlParameter("@LoginIP", FFunction.GetClientIP() ?? ""));
                // A successful login resets the failure count for this email and IP pair.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Fail] set [FailNum]=0  where [Email]=@Email and [LoginIP]=@LoginIP", new SqlParameter("@Email", mEmail ?? ""), new SqlParameter("@LoginIP", FFunction.GetClientIP() ?? ""));
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_A03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Makes a 32-character security ID and stores it in a one-day SecurityID cookie.
        /// </summary>
        public static string LoginSecurityID()
        {
            string securityID = "";
            try
            {
                byte[] randomBytes = new byte[16];
                using (System.Security.Cryptography.RNGCryptoServiceProvider nRandom = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    nRandom.GetBytes(randomBytes);
                }
                // BitConverter gives 16 bytes as 47 characters like "3F-A0-..."; removing the
                // dashes leaves 32 uppercase hex digits, the exact length SecurityMain requires.
                securityID = BitConverter.ToString(randomBytes).Replace("-", "");
                HttpCookie nCookie = new HttpCookie("SecurityID");
                nCookie.Value = securityID;
                nCookie.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(nCookie);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_A04<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return securityID;
        }
        /// <summary>
        /// Checks mID against the SecurityID cookie and the presence of the Admin cookie. The
        /// checks run in order, and the first failure writes an alert, redirects to Default.aspx
        /// and ends the response. If all pass, the method simply returns. A null mID throws on
        /// .Length and ends up in the catch block.
        /// </summary>
        public static void SecurityMain(string mID)
        {
            try
            {
                if (mID.Length != 32)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA01：\\n对不起，安全验证码信息获取不正确，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (HttpContext.Current.Request.Cookies["SecurityID"] == null)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA02：\\n对不起，安全验证码信息无法读取，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (String.Compare(mID, HttpContext.Current.Request.Cookies["SecurityID"].Value.ToString()) != 0)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA03：\\n对不起，安全验证码信息验证失败，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (HttpContext.Current.Request.Cookies["Admin"] == null)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA04：\\n对不起，系统登录信息读取失败，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }

            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_B01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        //详细信息数据
        public static string AdminData()
        {
            string mStr = "";
            try
            {
                mStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
                mStr += "<tr>";
                mStr += "<td class=\"t_title\" >登录邮箱</td>";
                mStr += "<td class=\"t_title\" >最后登录IP</td>";
                mStr += "<td class=\"t_title\" >最后登录时间</td>";
                mStr += "<td class=\"t_title\" >操作</td>";
                mStr += "</tr>";
                string strCommand = "SELECT  * FROM [Mimero_Admin]  ORDER BY [AdminID]";
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, strCommand);
                while (dr.Read())
                {
                    // Rows with IsSystem equal to 1 are shown disabled, with no working delete or
                    // reset links. The others get links to AdminShow.aspx carrying delID or PwdID
                    // with the row's AdminID.
                    if (Convert.ToInt32(dr["IsSystem"].ToString()) == 1)
                    {
                        mStr += "<tr  onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\">";
                        mStr += "<td class=\"t_row\" disabled=\"disabled\" >" + HttpUtility.HtmlEncode(dr["Email"].ToString()) + "</td>";
                        mStr += "<td class=\"t_row\" disabled=\"disabled\" >" + HttpUtility.HtmlEncode(dr["LoginIP"].ToString()) + "</td>";
                        mStr += "<td class=\"t_row\" disabled=\"disabled\" >" + dr["LoginTime"] + "</td>";
                        mStr += "<td class=\"t_row\" >\n";
                        mStr += "<span  disabled=\"disabled\">[删除]</span>&nbsp;&nbsp;\n";
                        mStr += "<span  disabled=\"disabled\">[初始密码]</span>\n";
                        mStr += "</td>\n";
                        mStr += "</tr>";
                    }
                    else
                    {
                        mStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\" >";
                        mStr += "<td class=\"t_row\" >" + HttpUtility.HtmlEncode(dr["Email"].ToString()) + "</td>";
                        mStr += "<td class=\"t_row\" >" + HttpUtility.HtmlEncode(dr["LoginIP"].ToString()) + "</td>";
                        mStr += "<td class=\"t_row\" >" + dr["LoginTime"] + "</td>";
                        mStr += "<td class=\"t_row\" onClick=\"javascript:td_chkRow(this,'" + dr["AdminID"].ToString() + "');\">\n";
                        mStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('AdminShow.aspx?delID=" + dr["AdminID"].ToString() + "');return false;\" title=\"删除后无法恢复\">删除</a>]&nbsp;&nbsp;\n";
                        mStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('AdminShow.aspx?PwdID=" + dr["AdminID"].ToString() + "');return false;\" title=\"初始密码为123456\">初始密码</a>]\n";
                        mStr += "</td>\n";
                        mStr += "</tr>";
                    }
                }
                dr.Close();
                dr.Dispose();
                mStr += "</table>";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_C01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mStr;
        }

        //备份数据库
        public static bool DatabaseBackup()
        {
            bool mReturn = true;
            SqlDataReader dr = null;
            try
            {
                string mDataBase = FFunction.XMLRead("/Mimero.config", "BaseConfig.DbName").ToString();
                // The file name uses the fixed pattern yyyy-MM-dd, for example
                // /UploadFile/DataBase/2020-01-31.bak. The record key in DbName, by contrast, is
                // the culture-dependent short date ("{0:d}").
                string mPath = "/UploadFile/DataBase/" + DateTime.Now.ToString("yyyy-MM-dd") + ".bak";
                // BACKUP DATABASE is executed by SQL Server, so the mapped physical path must be
                // reachable and writable from the database server's side.
                string strDatabaseBackup = "use master backup database [" + mDataBase + "] to disk='" + HttpContext.Current.Server.MapPath(mPath) + "'";
                // Today's check matches DbName against the same "{0:d}" text written by the insert
                // below, so the two must keep the same format.
                dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Database] where [DbName]='" + String.Format("{0:d}", DateTime.Now) + "'");
                if (dr.Read())
                {
                    mReturn = false;
                }
                else
                {
                    SqlConnection.ClearAllPools();
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strDatabaseBackup);
                    //备份成功后才记录
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "insert into [Mimero_Database](DbName,DbPath,AddTime) values('" + String.Format("{0:d}", DateTime.Now) + "','" + mPath + "','" + DateTime.Now + "')");
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                if (dr != null) dr.Close();
                HttpContext.Current.Response.Write("SF_D01<br/>" + ex.Message);
                HttpContext.Current.Response.End();
                mReturn = false;
            }
            return mReturn;
        }

        //数据库详细数据
        public static string DatabaseData()
        {
            string mStr = "";
            try
            {
                mStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">\n";
                mStr += "<tr>\n";
                mStr += "<td class=\"t_title\" >文件名</td>\n";
                mStr += "<td class=\"t_title\" >创建日期</td>\n";
                mStr += "<td class=\"t_title\">操作</td>\n";
                mStr += "</tr>\n";
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Database] order by [DbID] DESC");
                while (dr.Read())
                {
                    mStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\" >\n";
                    mStr += "<td class=\"t_row\">" + HttpUtility.HtmlEncode(dr["DbName"].ToString()) + "</td>\n";
                    // AddTime is turned into text, parsed back into a DateTime, then shown in the
                    // general "G" format of the current culture.
                    mStr += "<td class=\"t_row\" >" + String.Format("{0:G}", Convert.ToDateTime(dr["AddTime"].ToString())) + "</td>\n";
                    mStr += "<td class=\"t_row\" >\n";
                    mStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('SDatabase.aspx?delID=" + dr["DbID"].ToString() + "');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    mStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('/common/load.aspx?filePath=" + dr["DbPath"].ToString() + "');return false;\" >下载</a>]";
                    mStr += "</td>\n";
                    mStr += "</tr>\n";
                }
                dr.Close();
                dr.Dispose();
                mStr += "</table>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_D02<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return mStr;
        }

        //删除数据库备份
        public static void DatabaseDel(int mDbID)
        {
            try
            {
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Database] where [DbID]=" + mDbID);
                if (dr.Read())
                {
                    FFunction.FileDelete(dr["DbPath"].ToString());
                }
                dr.Close();
                dr.Dispose();
                // mDbID is an int, so it goes into the SQL as a plain number.
                string sql = "delete from [Mimero_Database]  where [DbID]=" + mDbID;
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sql);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_D03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
    }
}
