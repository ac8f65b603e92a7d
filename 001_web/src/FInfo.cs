/*
 * Builds the HTML fragments for a CMS back end and keeps the column tree in the Mimero_Column
 * table in order. The tree is stored as one flat sequence sorted by OrderID, where each column is
 * expected to be followed directly by all of its descendants; Depth sets the indent and ParentID
 * links a column to its parent. GetOrderID_Rec finds the OrderID where a column's subtree ends.
 * GetOrderID, ColumnDel and ColumnSort use that position to shift ranges of OrderID values so the
 * sequence stays gap-free. The list builders read rows through FSQLHelper, and the template
 * methods read, write and list files under /Template/. Most methods catch their own exceptions,
 * write a short code and the message to the response, and then end the request.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using FredCK.FCKeditorV2;

namespace Mimero.CMS{
	/// <summary>
	/// A class of static helpers with no fields, so each call reads the database or file system
	/// again and nothing is cached between requests.
	/// </summary>
	public class FInfo
		{
			public FInfo(){ }
			//--------------------
			//后台栏目显示
			//--------------------
			public static string InfoIndex()
			{
				string Str="";
				// Walks all columns in tree order and picks the row layout by ColumnType. Type 1
				// gets only its name and an empty action cell. Type 3 gets a link, its item count
				// and an update link to InfoPage.aspx. Every other type gets a link, its count,
				// and manage and add links.
				try{
					Str+= "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
					Str+= "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
					Str+="<td class=\"t_title\" >名称</td>";
					Str+="<td class=\"t_title\" width=\"255\">操作</td>";
					Str+="</tr>";

					SqlDataReader Rs=FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT  * FROM [Mimero_Column] ORDER BY  [OrderID],[ColumnID]");
					while(Rs.Read()){
						Str+="<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
						string Str_Img="";
						// Indent images come from Depth. A column at Depth 3 gets two line.gif
						// images and then one end.gif, while Depth 0 gets none.
						if(Convert.ToInt32(Rs["Depth"].ToString())>0)
						{
							for(int RsCount=1; RsCount<Convert.ToInt32(Rs["Depth"].ToString()); RsCount++)
							{
								Str_Img+="<img src=\"../skin/tree/line.gif\"  border=\"0\" align=\"absmiddle\" />";
							}
							Str_Img+="<img src=\"../skin/tree/end.gif\"  border=\"0\" align=\"absmiddle\" />";
						}
						// This count query runs once per row. It shows more.gif when the column
						// has children and page.gif when it has none.
						if((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) From [Mimero_Column] where [ParentID]="+Convert.ToInt32(Rs["ColumnID"].ToString()))>0)
						{
							Str_Img+="<img src=\"../skin/tree/more.gif\"  border=\"0\" />";
						}
						else
						{
							Str_Img+="<img src=\"../skin/tree/page.gif\"  border=\"0\"  />";
						}
						if(Convert.ToInt32(Rs["ColumnType"].ToString())==1)
						{
							Str+="<td class=\"t_row\" ><img src=\"../skin/ColumnType"+Rs["ColumnType"].ToString()+".gif\"  border=\"0\" align=\"absmiddle\" />"+Str_Img+FFunction.OutputText(Rs["ColumnName"].ToString())+"</td>\n";
							Str+="<td class=\"t_row\" >&nbsp;</td>\n";
						}
						else if(Convert.ToInt32(Rs["ColumnType"].ToString())==3)
						{
							// This counts the info rows filed directly under this column only.
							// Rows under its child columns are not included.
							int Count_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Info] where [ColumnID]="+Convert.ToInt32(Rs["ColumnID"].ToString()));
							Str+="<td class=\"t_row\" ><img src=\"../skin/ColumnType"+Rs["ColumnType"].ToString()+".gif\"  border=\"0\" align=\"absmiddle\" />"+Str_Img+"<a href=\""+Rs["VisitURL"]+"\" target=\"_blank\">"+FFunction.OutputText(Rs["ColumnName"].ToString())+"</a>&nbsp;("+Count_i+")</td>\n";
							Str+="<td class=\"t_row\" >[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('InfoPage.aspx?ColumnID="+Rs["ColumnID"].ToString()+"');return false;\" >更新</a>]</td>\n";
						}
						else
						{
							int Count_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Info] where [ColumnID]="+Convert.ToInt32(Rs["ColumnID"].ToString()));
							Str+="<td class=\"t_row\" ><img src=\"../skin/ColumnType"+Rs["ColumnType"].ToString()+".gif\"  border=\"0\" align=\"absmiddle\" />"+Str_Img+"<a href=\""+Rs["VisitURL"]+"\" target=\"_blank\">"+FFunction.OutputText(Rs["ColumnName"].ToString())+"</a>&nbsp;("+Count_i+")</td>\n";
							Str+="<td class=\"t_row\" >[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('InfoShow.aspx?ColumnID="+Rs["ColumnID"].ToString()+"');return false;\" >管理</a>]&nbsp;&nbsp;&nbsp;&nbsp;[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('InfoAdd.aspx?ColumnID="+Rs["ColumnID"].ToString()+"');return false;\" >添加</a>]</td>\n";
						}
						Str+="</tr>\n";
					}
					Rs.Close();
					Rs.Dispose();
					Str+="</table>\n";
				}
				catch(Exception e)
				{
					// Response.End stops the request here, so on failure the caller never gets the
					// partly built string.
					HttpContext.Current.Response.Write("本站信息<br/>"+e.Message);
					HttpContext.Current.Response.End();
				}
				return Str;
			}

			//--------------------
			//后台显示标签列表
			//--------------------
			public static string LabelList(int currentPage)
			{
				string Str="";
				int Show_Num=15;
				try{
					// Rounds the page count up. For example, 31 labels give (31 + 14) / 15 = 3
					// pages, and 0 labels give 0.
					int Count_i = ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Mimero_Label]") + Show_Num - 1) / Show_Num;
					// Paging works by skipping the first 15 × (currentPage − 1) LabelIDs in ID
					// order and taking the next 15. Page 1 skips TOP 0, which is nothing, and page
					// 3 skips 30. currentPage must be at least 1, because a lower value makes a
					// negative TOP that SQL Server rejects.
					string SqlStr = "SELECT TOP " + Show_Num + " * FROM [Mimero_Label] WHERE [LabelID] NOT IN (SELECT TOP " + (Show_Num * (currentPage - 1)) + " [LabelID] FROM [Mimero_Label] ORDER BY [LabelID]) ORDER BY  [LabelID]";
					
					Str+= "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
					Str+= "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
					Str+="<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
					Str+="<td class=\"t_title\" width=\"55\">编号</td>";
					Str+="<td class=\"t_title\" width=\"315\" >标签调用</td>";
					Str+="<td class=\"t_title\" >操作</td>";
					Str+="</tr>";
					SqlDataReader Rs=FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, SqlStr);
					while(Rs.Read()){
					Str+="<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
					Str+="<td class=\"t_row\"><input name=\"LabelID\" type=\"checkbox\" id=\"LabelID\" value=\""+Rs["LabelID"].ToString()+"\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
						Str+="<td class=\"t_row\">NO."+Rs["LabelID"].ToString()+"</td>\n";
						// Each label is shown in the {custom:name} form, with the name passed
						// through FFunction.OutputText.
						Str+="<td class=\"t_row\">{custom:"+FFunction.OutputText(Rs["LabelName"].ToString())+"}</td>\n";
						Str+="<td class=\"t_row\" >";
						// The delete link carries the current page number, so the list can reload
						// on the same page.
						Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?Page="+currentPage+"&delID="+Rs["LabelID"].ToString()+"');return false;\" >彻底删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
						Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('LabelModify.aspx?LabelID="+Rs["LabelID"].ToString()+"');return false;\" >修改</a>]";
						Str+="</td>\n";
						Str+="</tr>\n";
					}
					Rs.Close();
					Rs.Dispose();
					
					Str+="<tr>\n";
					Str+="<td colspan=\"5\" class=\"t_choose\" >\n";
					Str+="<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
					Str+="<tr>\n";
					Str+="<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
					// FFunction.PageShow receives "?" as the link base, together with the page
					// count from above.
					Str+="<td  align=\"right\">"+FFunction.PageShow("?",Count_i,currentPage)+"&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
					Str+="</tr>\n";
					Str+="</table>\n";
					Str+="</td>\n";
					Str+="</tr>\n";
					Str+="</table>\n";
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_A01<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Str;
			}

			//从模板文件中读出内容 
			public static string TemplateRead(string TemplatePath)
			{
				string Str="";
				try
				{
					StreamReader sr=null;
					// The virtual path is mapped to a physical file and read whole as UTF-8. A
					// missing file ends the request with code IF_B01.
					sr=new StreamReader(HttpContext.Current.Server.MapPath(TemplatePath),Encoding.GetEncoding("utf-8"));
					Str=sr.ReadToEnd();
					sr.Close();
				}
				catch(Exception e)
				{					
					HttpContext.Current.Response.Write("IF_B01<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Str;
			}

			//添加模板
			public static void TemplateAdd(string mTemplateDir,string mTemplateName,string mTemplateContent)
			{
				// The directory check and creation sit outside the try, so any failure here goes
				// to the caller instead of the IF_B02 handler.
				if (!Directory.Exists(HttpContext.Current.Server.MapPath(mTemplateDir)))
				{
					Directory.CreateDirectory(HttpContext.Current.Server.MapPath(mTemplateDir));
				}
				try
				{
					StreamWriter sw=null;
					// append is false, so an existing file with this name is overwritten. The name
					// is joined to the mapped directory as it stands, with no separator added.
					sw=new StreamWriter(HttpContext.Current.Server.MapPath(mTemplateDir)+mTemplateName,false,Encoding.GetEncoding("utf-8"));
					sw.Write(mTemplateContent);
					sw.Flush();
					sw.Close();
				}
				catch(Exception e)
				{					
					HttpContext.Current.Response.Write("IF_B02<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
			}

			//模板列表
			public static string TemplateList()
			{
				string Str="";
				try
				{
					string checkPath="/Template/";
					System.IO.DirectoryInfo myDir = new System.IO.DirectoryInfo(HttpContext.Current.Server.MapPath(checkPath));
					System.IO.FileInfo[] myFile = myDir.GetFiles();
					Str+= "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
					Str+= "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
					Str+="<td class=\"t_title\" width=\"205\">文件名称</td>";
					Str+="<td class=\"t_title\" width=\"100\">文件大小</td>";
					Str+="<td class=\"t_title\" width=\"155\" >修改时间</td>";
					Str+="<td class=\"t_title\" >操作</td>";
					Str+="</tr>";
					foreach (System.IO.FileInfo File in myFile)
					{
						// Takes the text after the last dot. For example, "index.html" gives
						// "html". A name with no dot makes LastIndexOf return −1, so the whole
						// name is used.
						string fileType=File.Name.Substring(File.Name.LastIndexOf('.')+1,File.Name.Length-File.Name.LastIndexOf('.')-1);
						// String.Compare here is case-sensitive. Only the exact lower-case
						// extensions html, htm and shtml are listed, so a file like "A.HTML" is
						// skipped.
						if(String.Compare(fileType,"html")==0 | String.Compare(fileType,"htm")==0 | String.Compare(fileType,"shtml")==0)
						{
							Str+="<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
							Str+="<td class=\"t_row\"><a href=\""+checkPath+File.Name.ToString()+"\" target=\"_blank\">"+File.Name.ToString()+"</a></td>\n";
							Str+="<td class=\"t_row\">"+FFunction.FeileSizeFormat(Convert.ToDouble(File.Length.ToString()))+"</td>\n";
							Str+="<td class=\"t_row\">"+File.LastWriteTime.ToString()+"</td>\n";
							Str+="<td class=\"t_row\" >";
							Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('TemplateShow.aspx?delFile="+File.Name.ToString()+"');return false;\" >彻底删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
							Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('TemplateShow.aspx?CopyFile="+File.Name.ToString()+"');return false;\" >复制</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
							Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('TemplateModify.aspx?TemplateFile="+File.Name.ToString()+"');return false;\" >修改</a>]";
							Str+="</td>\n";
							Str+="</tr>\n";
						}
					}
					Str+="</table>\n";
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_B03<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Str;
			}

			//模板列表
			public static string TemplateDrop(string selectName,string currentTemplateType)
			{
				string Str="";
				try
				{
					Str="<select name=\""+selectName+"\" id=\""+selectName+"\">";
					// The empty placeholder option is selected only when currentTemplateType is
					// exactly "". A null value compares as not equal, so nothing is preselected in
					// that case.
					if(String.Compare(currentTemplateType,"")==0)
					{
						Str+="<option value=\"\" selected=\"selected\">请选择模板文件</option>";
					}
					else
					{
						Str+="<option value=\"\">请选择模板文件</option>";
					}
					string checkPath="/Template/";
					System.IO.DirectoryInfo myDir = new System.IO.DirectoryInfo(HttpContext.Current.Server.MapPath(checkPath));
					System.IO.FileInfo[] myFile = myDir.GetFiles();
					foreach (System.IO.FileInfo File in myFile)
					{
						string fileType=File.Name.Substring(File.Name.LastIndexOf('.')+1,File.Name.Length-File.Name.LastIndexOf('.')-1);
						if(String.Compare(fileType,"html")==0 | String.Compare(fileType,"htm")==0 | String.Compare(fileType,"shtml")==0)
						{
							// Each option's value is the full virtual path, such as
							// "/Template/a.html". The current value must match that whole path to
							// be preselected, not just the file name.
							if(String.Compare(checkPath+File.Name.ToString(),currentTemplateType)==0)
							{
								Str+="<option value=\""+checkPath+File.Name.ToString()+"\" selected=\"selected\">"+File.Name.ToString()+"</option>";
							}
							else
							{
								Str+="<option value=\""+checkPath+File.Name.ToString()+"\">"+File.Name.ToString()+"</option>";
							}
						}
					}
					Str+="</select>";
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_B04<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Str;
			}

			//绑定可选父栏目
			public static string ColumnDrop(int currentID)
			{
				string Str="";
				try
				{
					Str+="<select name=\"ParentID\" id=\"ParentID\">";
					// Value 0 stands for "no parent", meaning a top-level column. It is
					// preselected when currentID is 0.
					if(currentID==0)
					{
						Str+="<option value=\"0\" selected=\"selected\">无（做为一级栏目）</option>";
					}
					else
					{
						Str+="<option value=\"0\">无（做为一级栏目）</option>";
					}
					
					SqlDataReader Rs=FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select * from [Mimero_Column] order by [OrderID],[ColumnID]");
					while(Rs.Read()){
						string Str_Img="";
						if(Convert.ToInt32(Rs["Depth"].ToString())>0)
						{
							// Builds the text indent. Depth 2 gives "&nbsp;&nbsp;│&nbsp;&nbsp;│".
							// Then the last "│" is cut and "├&nbsp;" is added, so the last level
							// shows a branch mark instead of a bar.
							for(int RsCount=0; RsCount<Convert.ToInt32(Rs["Depth"].ToString()); RsCount++)
							{
								Str_Img+="&nbsp;&nbsp;│";
							}
							Str_Img=Str_Img.Substring(0,Str_Img.Length-1);
							Str_Img+="├&nbsp;";
						}
						if(Convert.ToInt32(Rs["ColumnID"].ToString())==currentID)
						{
							Str+="<option value=\""+Rs["ColumnID"].ToString()+"\" selected=\"selected\">&nbsp;&nbsp;&nbsp;&nbsp;"+Str_Img+FFunction.OutputText(Rs["ColumnName"].ToString())+"</option>";
						}
						else
						{
							Str+="<option value=\""+Rs["ColumnID"].ToString()+"\" >&nbsp;&nbsp;&nbsp;&nbsp;"+Str_Img+FFunction.OutputText(Rs["ColumnName"].ToString())+"</option>";
						}
					}
					Rs.Close();
					Rs.Dispose();
					Str+="</select>";
				}
				catch(Exception e)
				{					
					HttpContext.Current.Response.Write("IF_C01<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Str;
			}

			//--------------------------
			//获得当前排序ID
			//--------------------------
			public static int GetOrderID(int  mParentID)
			{
				int Order_i=0;
				try
				{
					// A new column goes right after the last node of its parent's subtree. Every
					// later OrderID is shifted up by one to make room. For example, if the subtree
					// ends at 7, then 8 and 9 become 9 and 10, and 8 is returned. With an empty
					// table and parent 0, the result is 1.
					Order_i=GetOrderID_Rec(mParentID);
					FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [OrderID]=[OrderID]+1 where [OrderID]>"+Order_i);
					Order_i=Order_i+1;
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_C02<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Order_i;
			}

			/// <summary>
			/// Works out the OrderID for an existing column that is getting mParentID as its
			/// parent, and shifts the rows in between to match. It does not write the column's own
			/// OrderID; the caller must store the returned value.
			/// </summary>
			public static int GetOrderID(int mColumnID,int  mParentID)
			{
				int Order_i=0;
				try
				{
					int OrderRec_i=GetOrderID_Rec(mParentID);
					int ColOrderID_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Mimero_Column] where [ColumnID]="+mColumnID);
					int ColParentID_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [ParentID] from [Mimero_Column] where [ColumnID]="+mColumnID);
					// If the parent is unchanged, or the column already sits at the end of the
					// target subtree, its OrderID is kept and nothing is shifted.
					if(ColParentID_i==mParentID || ColOrderID_i==OrderRec_i)
					{
						Order_i=ColOrderID_i;
					}
					else if(ColOrderID_i<OrderRec_i)
					{
						Order_i=OrderRec_i;
						// Moving down the list. For example, with the column at 3 and the target
						// subtree ending at 6, rows 4 to 6 become 3 to 5 and the column takes 6.
						FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [OrderID]=[OrderID]-1 where [OrderID]>"+ColOrderID_i+" and [OrderID]<"+(OrderRec_i+1));
					}
					else if(ColOrderID_i>OrderRec_i)
					{
						Order_i=OrderRec_i+1;
						// Moving up the list. For example, with the column at 9 and the target
						// subtree ending at 4, rows 5 to 8 become 6 to 9 and the column takes 5,
						// right after the subtree.
						FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [OrderID]=[OrderID]+1 where [OrderID]>"+OrderRec_i+" and [OrderID]<"+ColOrderID_i);
					}
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_C02<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Order_i;
			}

			/// <summary>
			/// Returns the OrderID of the last node in mParentID's subtree. It follows the child
			/// with the highest OrderID, level by level, down to a column with no children. For
			/// example, if parent P has children A(4) and B(6), and B has child C(7), the call goes
			/// P → B → C and returns 7.
			/// </summary>
			private static int GetOrderID_Rec(int  mParentID)
			{
				int Order_i=0;
				try
				{
					if((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) from [Mimero_Column] where [ParentID]="+mParentID)>0)
					{
						Order_i=GetOrderID_Rec((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select top 1 [ColumnID] from [Mimero_Column] where [ParentID]="+mParentID+" order by [OrderID] DESC"));
					}
					else if(mParentID!=0)
					{
						Order_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select [OrderID] from [Mimero_Column] where [ColumnID]="+mParentID);
					}
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_C02<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Order_i;
			}

			//--------------------
			//后台显示栏目列表
			//--------------------
			public static string ColumnList()
			{
				string Str="";
				try
				{
					Str+= "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
					Str+= "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
					Str+="<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
					Str+="<td class=\"t_title\" >名称</td>";
					Str+="<td class=\"t_title\" >操作</td>";
					Str+="</tr>";
					SqlDataReader Rs=FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT  * FROM [Mimero_Column]  ORDER BY  [OrderID],[ColumnID]");
					while(Rs.Read()){
						Str+="<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
					Str+="<td class=\"t_row\"><input name=\"ColumnID\" type=\"checkbox\" id=\"ColumnID\" value=\""+Rs["ColumnID"].ToString()+"\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
						string Str_Img="";
						if(Convert.ToInt32(Rs["Depth"].ToString())>0)
						{
							// The same Depth-based images as InfoIndex, but with paths under
							// "../Skin". The column ID is also added after the name.
							for(int RsCount=1; RsCount<Convert.ToInt32(Rs["Depth"].ToString()); RsCount++)
							{
								Str_Img+="<img src=\"../Skin/tree/line.gif\"  border=\"0\" align=\"absmiddle\" />";
							}
							Str_Img+="<img src=\"../Skin/tree/end.gif\"  border=\"0\" align=\"absmiddle\" />";
						}
						if((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "select count(*) From [Mimero_Column] where [ParentID]="+Convert.ToInt32(Rs["ColumnID"].ToString()))>0)
						{
							Str_Img+="<img src=\"../Skin/tree/more.gif\"  border=\"0\" />";
						}
						else
						{
							Str_Img+="<img src=\"../Skin/tree/page.gif\"  border=\"0\"  />";
						}
						Str+="<td class=\"t_row\" ><img src=\"../Skin/ColumnType"+Rs["ColumnType"].ToString()+".gif\"  border=\"0\" align=\"absmiddle\" />"+Str_Img+FFunction.OutputText(Rs["ColumnName"].ToString())+"&nbsp;("+Rs["ColumnID"].ToString()+")</td>\n";
						
						Str+="<td class=\"t_row\" >";
						// SortStatus=1 asks ColumnSort to move the column up, and any other value
						// moves it down.
						Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID="+Rs["ColumnID"].ToString()+"&SortStatus=1');return false;\" >上移</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
						Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID="+Rs["ColumnID"].ToString()+"&SortStatus=2');return false;\" >下移</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
						Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?delID="+Rs["ColumnID"].ToString()+"');return false;\" >删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
						Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('ColumnModify.aspx?ColumnID="+Rs["ColumnID"].ToString()+"');return false;\" >修改</a>]";
						Str+="</td>\n";
						Str+="</tr>\n";
					}
					Rs.Close();
					Rs.Dispose();
					Str+="</table>\n";
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_C03<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Str;
			}
			//--------------------
			//后台删除栏目
			//--------------------
			public static void ColumnDel(int mColumnID)
			{
				try
				{
					// The OrderID must be read before the delete, while the row still exists.
					// Decrementing every later OrderID then closes the gap left by the one removed
					// row.
					int ColumnOrderID=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text,  "select [OrderID] from [Mimero_Column] where [ColumnID]="+mColumnID);
					FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text,  "delete from [Mimero_Column] where [ColumnID]="+mColumnID);
					FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text,  "update [Mimero_Column] set [OrderID]=[OrderID]-1 where [OrderID]>"+ColumnOrderID);
					// The picture paths are read from the info rows and passed to
					// FFunction.FileDelete before those rows are deleted. After the delete, the
					// paths could no longer be found.
					SqlDataReader Rs=FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select [InfoPic] from [Mimero_Info] where [ColumnID]="+mColumnID);
					while(Rs.Read()){
						FFunction.FileDelete(Rs["InfoPic"].ToString());
					}
					Rs.Close();
					Rs.Dispose();
					FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text,  "delete from [Mimero_Info] where [ColumnID]="+mColumnID);
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_C04<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
			}
			//--------------------
			//后台排序
			//--------------------
			public static void ColumnSort(int mColumnID,int mSortStatus)
			{
				try
				{
					int ColumnOrderID=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text,  "select [OrderID] from [Mimero_Column] where [ColumnID]="+mColumnID);
					int ColumnParentID=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text,  "select [ParentID] from [Mimero_Column] where [ColumnID]="+mColumnID);
					// 1 swaps the column with its previous sibling, and any other value swaps it
					// with its next sibling. Siblings share the same ParentID.
					if(mSortStatus==1)
					{
						int BColumnID_i=0;
						try
						{
							// When no sibling exists, ExecuteScalar yields no value, and unboxing
							// that to int throws. The empty catch leaves the ID at 0, which leads
							// to the "cannot move" alert.
							BColumnID_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text,"select top 1 [ColumnID] from [Mimero_Column] where [ParentID]="+ColumnParentID+" and  [OrderID]<"+ColumnOrderID+" order by [OrderID] DESC");
						}
						catch{}
						if(BColumnID_i!=0)
						{
							// The two sibling subtrees swap places as whole blocks. Both block
							// sizes and ID lists are read before any update, because after the
							// first update their OrderID ranges overlap. For example, if B spans 3
							// to 4 (size 2) and A spans 5 to 7 (size 3), A shifts down by 2 to 3
							// to 5, and B shifts up by 3 to 6 to 7.
							int tempA_i=GetNum(mColumnID);
							int tempB_i=GetNum(BColumnID_i);
							string A=AGetColumnID(mColumnID);
							string B=AGetColumnID(BColumnID_i);
							FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [OrderID]=[OrderID]-"+tempB_i+" where [ColumnID] in ("+A+")");
							FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [OrderID]=[OrderID]+"+tempA_i+" where [ColumnID] in ("+B+")");
						}
						else
						{
							HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"此栏目已在最前面，无法移动\");window.location.href=\"ColumnShow.aspx\";</script>");
							HttpContext.Current.Response.End();	
						}
					}
					else
					{
						int NColumnID_i=0;
						try
						{
							NColumnID_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text,"select top 1 [ColumnID] from [Mimero_Column] where [ParentID]="+ColumnParentID+" and  [OrderID]>"+ColumnOrderID+" order by [OrderID]");
						}
						catch{}
						if(NColumnID_i!=0)
						{
							// This is the mirror of the move-up case. The column's block shifts up
							// by the size of the next sibling's block, and that block shifts down
							// by the size of this one.
							int tempA_i=GetNum(mColumnID);
							int tempN_i=GetNum(NColumnID_i);
							string A=AGetColumnID(mColumnID);
							string N=AGetColumnID(NColumnID_i);
							FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [OrderID]=[OrderID]+"+tempN_i+" where [ColumnID] in ("+A+")");
							FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, "update [Mimero_Column] set [OrderID]=[OrderID]-"+tempA_i+" where [ColumnID] in ("+N+")");
						}
						else
						{
							HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert(\"此栏目已在最后面，无法移动\");window.location.href=\"ColumnShow.aspx\";</script>");
							HttpContext.Current.Response.End();	
						}
					}
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_C05<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
			}

			/// <summary>
			/// Returns a comma-separated list of the ColumnIDs whose OrderID lies between the
			/// column's own value and the end of its subtree. That is the column plus all its
			/// descendants, ready to use in an SQL IN list.
			/// </summary>
			private static string AGetColumnID(int mColumnID)
			{
				string returnStr="";
				try
				{
					int A_OrderID_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text,"select [OrderID] from [Mimero_Column] where [ColumnID]="+mColumnID);
					int A_OrderRecID_i=GetOrderID_Rec(mColumnID);
					SqlDataReader Rs=FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, "select [ColumnID]  from [Mimero_Column] where [OrderID] between "+A_OrderID_i+" and "+A_OrderRecID_i);
					while(Rs.Read()){
						returnStr+=Rs["ColumnID"].ToString()+",";
					}
					Rs.Close();
					Rs.Dispose();
					// Trims the trailing comma. The column itself is always within its own range,
					// so at least one ID is present when the column exists.
					returnStr=returnStr.Substring(0,returnStr.Length-1);
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_C05<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return returnStr;
			}

			/// <summary>
			/// Returns the number of rows in a column's subtree, counting the column itself: 1 +
			/// subtree end − own OrderID. A leaf gives 1, and a column at 5 whose subtree ends at 7
			/// gives 3.
			/// </summary>
			private static int GetNum(int mColumnID)
			{
				int returnNum=1;
				try
				{
					int A_OrderID_i=(int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text,"select [OrderID] from [Mimero_Column] where [ColumnID]="+mColumnID);
					int A_OrderRecID_i=GetOrderID_Rec(mColumnID);
					returnNum=returnNum+A_OrderRecID_i-A_OrderID_i;
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_C05<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return returnNum;
			}

			//后台显示信息列表
			public static string InfoList(int mColumnID,int currentPage)
			{
				string Str="";
				int Show_Num=15;
				try{
					// Gives the number of pages for this column's items, rounded up the same way
					// as in LabelList.
					int Count_i = ((int)FSQLHelper.ExecuteScalar(FSQLHelper.DbConnectionString, CommandType.Text, "SELECT count(*) FROM [Mimero_Info] where [ColumnID]="+mColumnID) + Show_Num - 1) / Show_Num;
					// The outer ORDER BY and the skip subquery use the same sort, PubTime DESC and
					// then InfoID DESC. This keeps pages from overlapping. InfoID breaks ties
					// between equal times.
					string SqlStr = "SELECT TOP " + Show_Num + " * FROM [Mimero_Info] WHERE [ColumnID]="+mColumnID+" and ([InfoID] NOT IN (SELECT TOP " + (Show_Num * (currentPage - 1)) + " [InfoID] FROM [Mimero_Info] where [ColumnID]="+mColumnID+" ORDER BY [PubTime] DESC,[InfoID] DESC)) ORDER BY  [PubTime] DESC,[InfoID] DESC";
					
					Str+= "<table cellspacing=\"0\" cellpadding=\"0\"  border=\"0\" id=\"GridView1\" style=\"width:100%;\">";
					Str+= "<tr onmouseover=\"bgColor='#e8eaeb';\" onmouseout=\"bgColor='#FFFFFF';\" >";
					Str+="<td class=\"t_title\" width=\"30\"><input  type=\"checkbox\" onClick=\"javascript:selectAll(this);\" title=\"选择/不选&nbsp;&nbsp;本页所有内容\"></td>";
					Str+="<td class=\"t_title\" >标题</td>";
					Str+="<td class=\"t_title\" >发布时间</td>";
					Str+="<td class=\"t_title\" >操作</td>";
					Str+="</tr>";
					SqlDataReader Rs=FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, SqlStr);
					while(Rs.Read()){
					Str+="<tr onmouseover=\"bgColor='#fbf9d0';\" onmouseout=\"bgColor='#FFFFFF';\"  style=\"cursor:pointer;\">\n";
					Str+="<td class=\"t_row\"><input name=\"InfoID\" type=\"checkbox\" id=\"InfoID\" value=\""+Rs["InfoID"].ToString()+"\" onClick=\"javascript:chkRow(this);\" title=\"选择/不选\"></td>\n";
						string Str_Img="";
						// Items with IsElite equal to 1 get a red marker before the title.
						if(Convert.ToInt32(Rs["IsElite"].ToString())==1)
						{
							Str_Img+="<font color=\"#ff0000\">荐</font>&nbsp;";
						}
						Str+="<td class=\"t_row\" ><a href=\""+Rs["VisitURL"]+"\"  target=\"_blank\">"+Str_Img+FFunction.OutputText(Rs["Title"].ToString())+"</a>&nbsp;<span style=\"color: #999999;\">(点击："+Rs["TotalPoint"].ToString()+"次)</span></td>\n";
						Str+="<td class=\"t_row\" >"+String.Format("{0:G}",Convert.ToDateTime(Rs["PubTime"].ToString()))+"</td>\n";
						Str+="<td class=\"t_row\" >";
						Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID="+mColumnID+"&Page="+currentPage+"&delID="+Rs["InfoID"].ToString()+"');return false;\" >彻底删除</a>]&nbsp;&nbsp;&nbsp;&nbsp;";
						
						// The toggle link sends the opposite IsElite value (0 for a recommended
						// item, 1 otherwise), along with the column and page, so the list can come
						// back to the same place.
						if(Convert.ToInt32(Rs["IsElite"].ToString())==1)
						{
							Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID="+mColumnID+"&Page="+currentPage+"&InfoID="+Rs["InfoID"].ToString()+"&IsElite=0');return false;\" >取消</a>]";
						}
						else
						{
							Str+="[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('?ColumnID="+mColumnID+"&Page="+currentPage+"&InfoID="+Rs["InfoID"].ToString()+"&IsElite=1');return false;\" >推荐</a>]";
						}

						Str+="&nbsp;&nbsp;&nbsp;&nbsp;[<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('InfoModify.aspx?InfoID="+Rs["InfoID"].ToString()+"');return false;\" >修改</a>]";
						Str+="</td>\n";
						Str+="</tr>\n";
					}
					Rs.Close();
					Rs.Dispose();
					
					Str+="<tr>\n";
					Str+="<td colspan=\"4\" class=\"t_choose\" >\n";
					Str+="<table width=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
					Str+="<tr>\n";
					Str+="<td>&nbsp;&nbsp;&nbsp;选择：&nbsp;<a href=\"javascript:selectAll1()\" >全选</a>&nbsp;&nbsp;<a href=\"javascript:selectAll2()\" >无</a>&nbsp;&nbsp;<a href=\"javascript:selectAll3()\" >反选</a></td>\n";
					// The paging base keeps ColumnID, so page links stay inside the same column.
					Str+="<td  align=\"right\">"+FFunction.PageShow("?ColumnID="+mColumnID+"&",Count_i,currentPage)+"&nbsp;&nbsp;&nbsp;&nbsp;</td>\n";
					Str+="</tr>\n";
					Str+="</table>\n";
					Str+="</td>\n";
					Str+="</tr>\n";
					Str+="</table>\n";
				}
				catch(Exception e)
				{
					HttpContext.Current.Response.Write("IF_D01<br/>"+e.Message);
					HttpContext.Current.Response.End();	
				}
				return Str;
			}
		}
}
