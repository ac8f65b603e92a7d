/*
 * Streams a file under /UploadFile/DataBase as a download and supports HTTP byte ranges. The
 * requested path is resolved and checked against that folder, and a Range header narrows the start
 * and end offsets. Range, length, caching and attachment-name headers are set before the copy.
 * Bytes are then sent in chunks of up to 10000 until done or the client disconnects. Any exception
 * is written into the response as text, and the stream is closed in the finally block.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;

namespace Mimero.Blog
{
	public partial class common_load : System.Web.UI.Page
	{
		protected void Page_Load(object sender,EventArgs e){		
			string strFile=Path.GetFullPath(Server.MapPath(Request["filePath"].ToString()));
			// GetFullPath collapses ".." segments before the prefix test. The trailing separator
			// stops a sibling folder such as DataBase2 from matching.
			if(!strFile.StartsWith(Server.MapPath("/UploadFile/DataBase")+Path.DirectorySeparatorChar)){Response.StatusCode=403;Response.End();}
			Server.ScriptTimeout=30000000;
			Stream iStream=null;
			Byte[] buffer=new Byte[10000];
			FileInfo MyFileInfo=new FileInfo(strFile);
			try{
				Response.ClearContent();
				Response.ClearHeaders();
				long startBytes=0;
				long lastBytes=MyFileInfo.Length-1;
				if (Request.Headers["Range"]!=null){
					Response.StatusCode=206;
					// With a 1000-byte file, "100-199" gives bytes 100 to 199 and "100-" gives 100
					// to 999. "-50" gives the last 50 bytes, 950 to 999.
					string Range=Request.Headers["Range"].Replace("bytes=","");
					if(!Range.StartsWith("-")){
						startBytes=long.Parse(Range.Substring(0,Range.IndexOf('-')));
					}
					if(!Range.EndsWith("-")){
						lastBytes=long.Parse(Range.Substring(Range.IndexOf('-')+1));
					}
					if(Range.StartsWith("-")){
						//只取文件末尾的字节
						startBytes=Math.Max(0,MyFileInfo.Length-lastBytes);
						lastBytes=MyFileInfo.Length-1;
					}
					// An end past the file is clamped to the last byte, so "0-5000" on a 1000-byte
					// file becomes 0-999.
					if(lastBytes>MyFileInfo.Length-1){
						lastBytes=MyFileInfo.Length-1;
					}
				}
				Response.AppendHeader("Content-Range","bytes "+startBytes.ToString()+"-"+lastBytes.ToString()+"/"+MyFileInfo.Length.ToString());
				Response.AppendHeader("Content-Length",(lastBytes-startBytes+1).ToString());
				Response.AddFileDependency(strFile);
				Response.Cache.SetCacheability(HttpCacheability.Public);
				Response.Cache.SetETagFromFileDependencies();
				Response.Cache.SetLastModifiedFromFileDependencies();
				Response.AppendHeader("Content-Disposition","attachment;filename="+HttpUtility.UrlEncode(Request.ContentEncoding.GetBytes(MyFileInfo.Name)));
				iStream=new FileStream(strFile,FileMode.Open,FileAccess.Read,FileShare.Read);
				iStream.Position=startBytes;
				long length =lastBytes-startBytes+1;
				// Read can return fewer bytes than requested, so length is reduced by the actual
				// count. A disconnected client sets length to -1, which ends the loop.
				while(length>0){
					if(Response.IsClientConnected){
						int lengthRead;
						if(length>10000){
							lengthRead=10000;
						} else {
							lengthRead=(int)length;
						}
						lengthRead=iStream.Read(buffer,0,lengthRead);
						Response.OutputStream.Write(buffer,0,lengthRead);
						Response.Flush();
						buffer=new Byte[10000];
						length-=lengthRead;
					}else{
						length=-1;
					}
				}
			}catch(Exception ex){
				Response.Write("Error : "+ex.Message);
			}finally{
				if(iStream!=null)iStream.Close();
			}
		}
	}
}
