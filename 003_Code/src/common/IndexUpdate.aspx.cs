/*
 * Rebuilds the home page through FCreate.HtmlIndex when more than 60 minutes have passed since the
 * IndexUpdateTime in /xml/Config.xml, then stores the current time there.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Mimero.Blog
{
	public partial class common_IndexUpdate : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// TimeDiffer's result is divided by 60 to get minutes, and integer division truncates,
			// so 3659 gives 60 and no rebuild.
			int minute=FFunction.TimeDiffer(System.DateTime.Now,Convert.ToDateTime(FFunction.XMLRead("/xml/Config.xml","BlogInfo.IndexUpdateTime").ToString()))/60;
			if (minute>60){
				FCreate.HtmlIndex();
				FFunction.XMLUpdate("/xml/Config.xml","BlogInfo.IndexUpdateTime",System.DateTime.Now.ToString());
			}
		}
	}
}
