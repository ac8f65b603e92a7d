/*
 * Edits the blog name, keywords and description stored under BlogInfo in /xml/Config.xml. The
 * first load fills the form from those entries. Saving writes all three back and regenerates the
 * index through FCreate.HtmlIndex. A create query value triggers FCreate.HtmlAll with this page's
 * name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
namespace Mimero.Blog {
	public partial class admin_System_SConfig : System.Web.UI.Page {
		protected void Page_Load(object sender,EventArgs e){
			FVersion.Copyright();
			// The form is filled only when the request is not a postback. Otherwise the stored
			// values would replace the user's edits before Button1_Click reads them.
			if(!IsPostBack)
			{
				BlogName.Text=FFunction.XMLRead("/xml/Config.xml","BlogInfo.BlogName");
				Keywords.Text=FFunction.XMLRead("/xml/Config.xml","BlogInfo.Keywords");
				Description.Text=FFunction.XMLRead("/xml/Config.xml","BlogInfo.Description");
			}
			if(Request["create"]!=null){
				FCreate.HtmlAll("SConfig.aspx");
			}
		}
		protected void Button1_Click(object sender,EventArgs e){	
			String BlogNameS=FFunction.InputText(BlogName.Text.ToString());
			String KeywordsS=FFunction.InputText(Keywords.Text.ToString());
			String DescriptionS=FFunction.InputText(Description.Text.ToString());
			FFunction.XMLUpdate("/xml/Config.xml","BlogInfo.BlogName",BlogNameS);
			FFunction.XMLUpdate("/xml/Config.xml","BlogInfo.Keywords",KeywordsS);
			FFunction.XMLUpdate("/xml/Config.xml","BlogInfo.Description",DescriptionS);
			FCreate.HtmlIndex();

			Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，系统设置更新成功！\\n');window.location.href='SConfig.aspx';</script>");
		}
	}
}
