/*
 * Regenerates the static home page when the stored IndexTime is old enough, then records the
 * current time.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Mimero.CMS
{
    public class common_IndexUpdate : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int tTimeM = FFunction.TimeDiffer(System.DateTime.Now,Convert.ToDateTime(FFunction.XMLRead("/xml/Config.xml", "configuration.IndexTime").ToString()));
            // Integer division: a TimeDiffer result of 6060 gives 101 and triggers regeneration,
            // while 6000 gives exactly 100 and does not.
            tTimeM = tTimeM / 60;
            if (tTimeM > 100)
            {
                FHtml.HtmlIndex();
                // Saving the current time restarts the interval, so the next call regenerates only
                // after the difference again exceeds the limit.
                FFunction.XMLUpdate("/xml/Config.xml", "configuration.IndexTime", System.DateTime.Now.ToString());
            }
        }
    }
}
