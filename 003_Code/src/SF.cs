/*
 * Static helpers for the admin back end, all writing to SQL tables through FSQLHelper with
 * parameters built by Param. They count login failures per email and client IP, record a
 * successful login in cookies and the member and online tables, and issue and check a random
 * security ID cookie. They also make, list and delete database backups. LoginFailNum creates or
 * resets the failure row and returns its count, and LoginFailAdd expects that count back because
 * it writes count plus one itself. Every method catches its own exceptions, writes a short code
 * such as SF_A01 with the message, and ends the response, so callers never see the exception.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using System.Security.Cryptography;

namespace Mimero.Blog
{
    public class FSystem
    {  
        
        /// <summary>
        /// 获得用户错误次数
        /// </summary>
        /// <returns>
        /// 错误次数
        /// </returns>       
        public static int LoginFailNum(string mEmail)
        {
            // Stays 0 when the row is new, when it was just reset, or when the catch ends the
            // response.
            int failNum = 0;
            SqlDataReader sdr = null;
            //数据库检测
            try
            {
                string strsql = "select * from [Mimero_MFail] where [Email]=@Email and [LoginIP]=@LoginIP";
                // The table is keyed by the Email and client IP pair. Only the first matching row
                // is read.
                sdr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, strsql, new SqlParameter[] { Param("@Email", mEmail), Param("@LoginIP", FFunction.GetClientIP()) });
                if (sdr.Read())
                {
                    //清空记录
                    int TS = FFunction.TimeDiffer(DateTime.Now, (DateTime)sdr["LoginTime"]);
                    // When the stored LoginTime differs from now by more than 6900 by
                    // FFunction.TimeDiffer's measure, the count is zeroed and LoginTime restamped,
                    // so old failures no longer count and 0 is returned.
                    if (TS > 6900)
                    {
                        string strsql1 = "update [Mimero_MFail] set [LoginTime]=@LoginTime,[FailNum]=0 where [Email]=@Email and [LoginIP]=@LoginIP";
                        FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strsql1, new SqlParameter[] { Param("@LoginTime", DateTime.Now), Param("@Email", mEmail), Param("@LoginIP", FFunction.GetClientIP()) });
                    }
                    else
                    {
                        // Inside the window the stored count is returned as is, e.g. a row with
                        // FailNum 3 yields 3.
                        failNum = Convert.ToInt32(sdr["FailNum"].ToString());
                    }
                }
                else
                {
                    // The first time this email and IP pair is seen, a row is created with 0
                    // failures and the current time. LoginFailAdd and LoginSuccess later only
                    // update this row.
                    string sql = "insert into [Mimero_MFail]([Email],[LoginIP],[LoginTime],[FailNum])  values(@Email,@LoginIP,@LoginTime,0)";
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sql, new SqlParameter[] { Param("@Email", mEmail), Param("@LoginIP", FFunction.GetClientIP()), Param("@LoginTime", DateTime.Now) });
                }
                sdr.Close();
                sdr.Dispose();
            }
            catch (Exception msg)
            {
                // Closes the reader on the failure path as well, before the response is ended.
                if (sdr != null) sdr.Close();
                HttpContext.Current.Response.Write("SF_A01<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
            return failNum;
        }

        /// <summary>
        /// 增加一次错误计数
        /// </summary>
        /// <param name="mEmail"></param>
        /// <param name="mFailNum"></param>
        ///         
        public static void LoginFailAdd(string mEmail, int mFailNum)
        {

            //数据库检测
            try
            {
                // The new count is computed in C#, so passing 2 stores 3. Only the row for this
                // email and the current client IP changes. If LoginFailNum has not created it yet,
                // nothing is updated.
                string strsql1 = "update [Mimero_MFail] set [FailNum]=" + (mFailNum + 1) + " where [Email]=@Email and [LoginIP]=@LoginIP";
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strsql1, new SqlParameter[] { Param("@Email", mEmail), Param("@LoginIP", FFunction.GetClientIP()) });
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("SF_A02<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
           
        }

        /// <summary>
        /// 登入成功
        /// </summary>
        /// <param name="mEmail"></param>
        /// <param name="isRem"></param>
        public static void LoginSuccess(string mEmail,bool isRem)
        {
            
            try
            {
                //加入SESSION
                HttpCookie MimeroCookie = new HttpCookie("Member");
                // The Member cookie carries the email, passed through FFunction.OutputText, and
                // the session ID, and lasts one day. SecurityMain later insists that this cookie
                // is present.
                MimeroCookie["loginEmail"] = FFunction.OutputText(mEmail);
                // Needs session state. Without it Session is null and the catch ends the response
                // with the A03.1 message.
                MimeroCookie["loginSessionID"] = HttpContext.Current.Session.SessionID.ToString();
                MimeroCookie.Expires = System.DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(MimeroCookie);
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("错误提示[系统平台A03.1]：" + msg.Message);
                HttpContext.Current.Response.End();
            }

            try
            {
                //下次继续使用
                if (isRem)
                {
                    // A separate cookie keeps the email for 365 days when the user asks to be
                    // remembered.
                    HttpCookie remCookie = new HttpCookie("remEmail");
                    remCookie.Value = FFunction.OutputText(mEmail);
                    remCookie.Expires = System.DateTime.Now.AddDays(365);
                    HttpContext.Current.Response.Cookies.Add(remCookie);
                }
                else 
                {
                    // Indexing Response.Cookies by name creates the cookie if absent. An expiry of
                    // now tells the browser to drop any stored remEmail.
                    HttpContext.Current.Response.Cookies["remEmail"].Expires = System.DateTime.Now.AddDays(0);
                }
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("SF_A03<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
            //数据库检测
            try
            {
                //修改登入IP和时间
                //登入IP
                string strsql = "update [Mimero_Member] set [LoginIP]=@LoginIP,[LoginTime]=@LoginTime where [Email]=@Email";
                // Stamps the member row with this login's client IP and time.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strsql, new SqlParameter[] { Param("@LoginIP", FFunction.GetClientIP()), Param("@LoginTime", DateTime.Now), Param("@Email", mEmail) });
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("SF_A03<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }

            try
            {
                //增加一笔记录到Online表中             
                //先删除同用户数据
                string strsql1 = "delete from [Mimero_MOnline] where [Email]=@Email";
                // Deleting first leaves each email with at most one online row, which the insert
                // below replaces with the current session.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strsql1, new SqlParameter[] { Param("@Email", mEmail) });

                //增加一笔Online记录
                string strsql = "insert into [Mimero_MOnline]([Email],[OSessionID],[LoginIP],[LoginTime],[UpdateTime])  values(@Email,@OSessionID,@LoginIP,@LoginTime,@UpdateTime)";
                // OSessionID is the same session ID written into the Member cookie above.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strsql, new SqlParameter[] { Param("@Email", mEmail), Param("@OSessionID", HttpContext.Current.Session.SessionID.ToString()), Param("@LoginIP", FFunction.GetClientIP()), Param("@LoginTime", System.DateTime.Now), Param("@UpdateTime", System.DateTime.Now) });
                //清空错误计数
                string strsql2 = "update [Mimero_MFail] set [FailNum]=0  where [Email]=@Email and [LoginIP]=@LoginIP";
                // Clears the failure count only for this email from the current IP. Rows for other
                // IPs keep their counts.
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strsql2, new SqlParameter[] { Param("@Email", mEmail), Param("@LoginIP", FFunction.GetClientIP()) });

               
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("SF_A03<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// 生成登入安全ID
        /// 通过cookie写入
        /// </summary>
        ///        
        public static string LoginSecurityID()
        {
            string sID = "";
            //生成登入安全ID
            try
            {
                // Sixteen bytes from the cryptographic generator. BitConverter.ToString gives 47
                // characters of hex pairs joined by dashes, and removing the dashes leaves 32
                // uppercase hex characters, the length SecurityMain requires.
                byte[] bytes = new byte[16];
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
                rng.GetBytes(bytes);
                sID = BitConverter.ToString(bytes).Replace("-", "");

                // The same value goes into a one-day cookie and back to the caller, so a later
                // request can present both for comparison.
                HttpCookie SecurityCookie = new HttpCookie("SecurityID");
                SecurityCookie.Value = sID;
                SecurityCookie.Expires = System.DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(SecurityCookie);
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("SF_A04<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
            return sID;
        }

        /// <summary>
        /// 确认安全ID
        /// 通过cookie
        /// </summary>
        ///        
        public static void SecurityMain(string mID)
        {
            try
            {
                // The checks stop at the first that fails: length 32, SecurityID cookie present,
                // value equal to mID, Member cookie present. Each failure writes an alert with a
                // code from ETA01 to ETA04, redirects to Default.aspx and ends the response. A
                // null mID throws here and ends in the catch with SF_B01.
                if (mID.Length != 32)
                {
                    //重定向到登入页
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA01：\\n对不起，安全验证码信息获取不正确，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (HttpContext.Current.Request.Cookies["SecurityID"] == null)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA02：\\n对不起，安全验证码信息无法读取，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (string.Compare(mID, HttpContext.Current.Request.Cookies["SecurityID"].Value.ToString()) != 0)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA03：\\n对不起，安全验证码信息验证失败，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
                else if (HttpContext.Current.Request.Cookies["Member"] == null)
                {
                    HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"ETA04：\\n对不起，系统登录信息读取失败，请重新登录后台。\");window.location.href=\"Default.aspx\";</script>");
                    HttpContext.Current.Response.End();
                }
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("SF_B01<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// 备份数据
        ///        
        /// </summary>
        ///        
        public static bool DatabaseBackup()
        {
            // The method returns false when a backup is already recorded for today.
            bool succeed = true;
            SqlDataReader sdr = null;
            try
            {
                //获取数据库名
                string strDbName = FFunction.XMLRead("/Mimero.config", "BaseConfig.DbName").ToString();
                              

                string strsql = "";

                //获得实际物理路径
                string strDbPath = "/UploadFile/DataBase/" + DateTime.Now.ToString("yyyy-MM-dd") + ".bak";
                string strDiskPath = HttpContext.Current.Server.MapPath(strDbPath);
                // Switches to master before BACKUP DATABASE, with the target file passed as
                // @DiskPath.
                strsql = "use master backup database [" + strDbName.Replace("]", "]]") + "] to disk=@DiskPath";


                //防止连续备执行
                sdr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Database] where [DbName]=@DbName", new SqlParameter[] { Param("@DbName", string.Format("{0:d}", DateTime.Now)) });
                if (sdr.Read())
                {
                    succeed = false;
                }
                else
                {
                    // Clears every pooled connection in the process before the backup statement
                    // runs.
                    SqlConnection.ClearAllPools();
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strsql, new SqlParameter[] { Param("@DiskPath", strDiskPath) });

                    //备份成功后才记录
                    string sql = "insert into [Mimero_Database](DbName,DbPath,AddTime) values(@DbName,@DbPath,@AddTime)";
                    FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sql, new SqlParameter[] { Param("@DbName", string.Format("{0:d}", DateTime.Now)), Param("@DbPath", strDbPath), Param("@AddTime", DateTime.Now) });
                }
                sdr.Close();
                sdr.Dispose();
            }
            catch (Exception msg)
            {
                if (sdr != null) sdr.Close();
                HttpContext.Current.Response.Write("SF_D01<br/>" + msg.Message);
                HttpContext.Current.Response.End();
                succeed = false;
            }

            return succeed;
        }

        /// <summary>
        /// 备份数据列表
        /// </summary>
        /// <returns></returns>
        public static string DatabaseData()
        {
            string strStr = "";
            try
            {
                // Header row first, then one row per backup, newest first by DbID descending.
                strStr += "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">\n";
                strStr += "<tr>\n";
                strStr += "<td class=\"t_title\" >文件名</td>\n";
                strStr += "<td class=\"t_title\" >创建日期</td>\n";
                strStr += "<td class=\"t_title\">操作</td>\n";
                strStr += "</tr>\n";

                SqlDataReader sdr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Database] order by [DbID] DESC", null);
                while (sdr.Read())
                {
                    strStr += "<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\" >\n";
                    strStr += "<td class=\"t_row\">" + sdr["DbName"].ToString() + "</td>\n";
                    // AddTime is round-tripped through a string and shown in the general date and
                    // time format.
                    strStr += "<td class=\"t_row\" >" + string.Format("{0:G}", Convert.ToDateTime(sdr["AddTime"].ToString())) + "</td>\n";
                    strStr += "<td class=\"t_row\" >\n";
                    // The delete link passes DbID as delID in the query string. The download link
                    // passes the stored virtual path to /common/load.aspx.
                    strStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?delID=" + sdr["DbID"].ToString() + "');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
                    strStr += "[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('/common/load.aspx?filePath=" + sdr["DbPath"].ToString() + "');return false;\" >下载</a>]";
                    strStr += "</td>\n";
                    strStr += "</tr>\n";
                }
                sdr.Close();
                sdr.Dispose();
                strStr += "</table>\n";
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("SF_D02<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
            return strStr;
        }

        /// <summary>
        /// 删除备份数据
        /// </summary>
        /// <param name="mDbID"></param>
        public static void DatabaseDel(int mDbID)
        {
            try
            {
                // The file at the stored path is deleted first. The row delete below runs whether
                // or not a row was found, so an unknown id changes nothing.
                SqlDataReader sdr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Database] where [DbID]=" + mDbID, null);
                if (sdr.Read())
                {
                    //删除文件
                    FFunction.FileDelete(sdr["DbPath"].ToString());
                }
                sdr.Close();
                sdr.Dispose();

                string strsql = "delete from [Mimero_Database]  where [DbID]=" + mDbID;
                FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, strsql, null);
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("SF_D03<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }

        //生成SQL参数，空值按空字符串处理
        private static SqlParameter Param(string name, object value)
        {
            // A null value becomes an empty string, so every parameter is sent with a value rather
            // than as unset.
            return new SqlParameter(name, value ?? "");
        }
    }
}
