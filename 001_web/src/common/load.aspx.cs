/*
 * Streams a file from the database backup folder as a download and honors a single HTTP byte
 * range, so interrupted transfers can resume. The path comes from the filePath query value and is
 * normalized and checked against that folder. The file is then sent in 10000-byte chunks for as
 * long as the client stays connected.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

namespace Mimero.CMS
{
    public class common_load : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // GetFullPath resolves any .. segments, so the prefix test on the next line checks the
            // real target. The separator added to the folder path keeps a sibling folder such as
            // DataBase2 from matching. A failing path gets 403 and ends the request.
            string sViewFilePath = Path.GetFullPath(Server.MapPath(Request["filePath"].ToString()));
            //只允许下载数据库备份目录中的文件
            if (!sViewFilePath.StartsWith(Server.MapPath("/UploadFile/DataBase") + Path.DirectorySeparatorChar)) { Response.StatusCode = 403; Response.End(); }
            Server.ScriptTimeout = 30000000;
            Stream iStream = null;
            //缓冲区
            byte[] buffer = new Byte[10000];
            FileInfo fileInfo = new FileInfo(sViewFilePath);
            try
            {
                //清除缓冲
                Response.ClearContent();
                Response.ClearHeaders();
                long dataLengthToRead;
                //文件读开始位置
                long startBytes = 0;
                // Without a Range header the whole file is sent, from 0 to Length - 1.
                long lastBytes = fileInfo.Length - 1;
                if (Request.Headers["Range"] != null)
                {
                    Response.StatusCode = 206; //通知客户端是REQUEST包含HEAD RANGE段
                    // Handles one range only. For a 1000-byte file, bytes=100-199 gives 100 to 199
                    // and bytes=500- gives 500 to 999. For bytes=-300, 300 is first read into
                    // lastBytes and then becomes 700 to 999.
                    string range = Request.Headers["Range"].Replace("bytes=", "");
                    if (!range.StartsWith("-"))
                        startBytes = long.Parse(range.Substring(0, range.IndexOf('-')));
                    if (!range.EndsWith("-"))
                        lastBytes = long.Parse(range.Substring(range.IndexOf('-') + 1));
                    //只取文件末尾的字节
                    if (range.StartsWith("-"))
                    {
                        // For a suffix longer than the file, Math.Max keeps the start at 0.
                        startBytes = Math.Max(0, fileInfo.Length - lastBytes);
                        lastBytes = fileInfo.Length - 1;
                    }
                    //结束位置不超过文件末尾
                    if (lastBytes > fileInfo.Length - 1) lastBytes = fileInfo.Length - 1;
                }
                // Content-Range is sent even on a full response that has no Range header.
                Response.AppendHeader("Content-Range", "bytes " + startBytes.ToString() + "-" + lastBytes.ToString() + "/" + fileInfo.Length.ToString());
                // Both ends are inclusive, hence the + 1: the range 100 to 199 is 100 bytes.
                Response.AppendHeader("Content-Length", (lastBytes - startBytes + 1).ToString());
                Response.AddFileDependency(sViewFilePath);
                Response.Cache.SetCacheability(HttpCacheability.Public);
                Response.Cache.SetETagFromFileDependencies();
                Response.Cache.SetLastModifiedFromFileDependencies();

                //把文件名编码
                Response.AppendHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(Request.ContentEncoding.GetBytes(fileInfo.Name)));
                // Opened read-only with FileShare.Read so other readers of the backup are not
                // blocked; the finally block closes it.
                iStream = new FileStream(sViewFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                //文件读开始位置
                iStream.Position = startBytes;
                //进度
                dataLengthToRead = lastBytes - startBytes + 1;
                while (dataLengthToRead > 0)
                {
                    // When the client disconnects, the counter is set to -1 to leave the loop
                    // without reading more.
                    if (Response.IsClientConnected)
                    {
                        int lengthRead;
                        if (dataLengthToRead > 10000)
                            lengthRead = 10000;
                        else
                            lengthRead = (int)dataLengthToRead;
                        // Read may return fewer bytes than asked; only that many are written and
                        // subtracted.
                        lengthRead = iStream.Read(buffer, 0, lengthRead);
                        Response.OutputStream.Write(buffer, 0, lengthRead);
                        // Flushing each chunk sends data as it is read instead of holding the
                        // whole file in the response buffer.
                        Response.Flush();
                        buffer = new byte[10000];
                        dataLengthToRead -= lengthRead;
                    }
                    else
                    {
                        //ClientConnection is not Open!
                        dataLengthToRead = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                //出错则输出到客户端
                Response.Write("Error : " + ex.Message);
            }
            finally
            {
                if (iStream != null)
                {
                    //close the stream
                    iStream.Close();
                }
            }
        }
    }
}
