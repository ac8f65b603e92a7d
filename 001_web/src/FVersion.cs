using System;
using System.Web;
using System.Net;
using System.IO;
using System.Text;

namespace Mimero.CMS
{
    public class FVersion
    {
        /// <summary>
        /// Product type code sent in the status query.
        /// </summary>
        private static int _Type;
        /// <summary>
        /// Build number sent in the status query; _VName below is the readable label that PayHome
        /// shows.
        /// </summary>
        private static string _Version;
        private static string _VName;
        /// <summary>
        /// Host name of the request that first touched this class, or empty for local and private
        /// addresses; an empty value makes GetPay skip the remote call and return 0.
        /// </summary>
        private static string _Domain;
        /// <summary>
        /// Full query URL, fixed at static construction, so requests that arrive later under
        /// another host still send the first host.
        /// </summary>
        private static string _statusURL;
        private static int _IsPay;
        /// <summary>
        /// Runs once, on first use of the class, and reads HttpContext.Current through GetDomain;
        /// if that first use happens with no current request, GetDomain's catch leaves the domain
        /// empty.
        /// </summary>
        static FVersion()
        {
            _Type = 1;
            _Version = "1.0.2.1";
            _VName = "1.0 beta4";
            _Domain = GetDomain().Trim();
            _statusURL = "http://biz.vendor.example/FreePay.aspx?Type=" + _Type + "&Version=" + _Version + "&Domain=" + _Domain;
            _IsPay = 0;
        }
        /// <summary>
        /// 版本过期载入内容：FMain
        /// </summary>
        public static string PayMain()
        {
            string resultData = "";
            try
            {
                _IsPay = GetPay(_statusURL, _Domain);
                resultData += "<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n";
                resultData += "<head>\n";
                resultData += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n";
                resultData += "<title>Mimero CMS -Powered by vendor.example</title>\n";
                resultData += "<link href=\"skin/mimero_main.css\" rel=\"stylesheet\" type=\"text/css\" />\n";
                resultData += "<script type=\"text/javascript\"  src=\"js/common.js\"></script>\n";
                resultData += "<script type=\"text/javascript\"  src=\"js/main.js\"></script> \n";
                // The external script is added only when the status is 0, which also covers the
                // case where the service could not be reached.
                if (_IsPay == 0)
                {
                    resultData += "<script type=\"text/javascript\" src=\"http://biz.vendor.example/cjs/free_cms.js\"></script>\n";
                }
                resultData += "</head>\n";
                resultData += "<body>\n";
                resultData += "<table width=\"100%\"  height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                resultData += "<tr>\n";
                resultData += "<td align=\"center\" class=\"t_header\"><img src=\"skin/logo.gif\" width=\"135\" height=\"35\"></td>\n";
                resultData += "<td class=\"t_header\">";
                // Reads the admin login email from the Admin cookie; if the cookie or key is
                // absent, the exception lands in the catch below, which writes the message and
                // ends the response instead of returning the page.
                resultData += "<div class=\"r_left\"><strong>" + HttpContext.Current.Request.Cookies["Admin"]["loginEmail"].ToString() + "</strong>&nbsp;[&nbsp;<a href=\"javascript:tGoto();\" onClick=\"javascript:tChoose('','mainHome.aspx');\" >系统首页</a>，<a href=\"javascript:tGoto();\" onClick=\"javascript:tChoose('','mainModifyPwd.aspx');\" >修改密码</a>，<a href=\"javascript:tGoto();\" onClick=\"window.location.href='mainQuit.aspx';return false;\" >退出</a>&nbsp;]&nbsp;</div>";
                resultData += "<div class=\"r_right\"><script language=\"JavaScript\" type=\"text/JavaScript\" src=\"js/date.js\"></script>";
                resultData += "</td>\n";
                resultData += "</tr>\n";
                resultData += "<tr>\n";
                resultData += "<td valign=\"top\" class=\"t_sidebar\">\n";
                resultData += "<ul class=\"menu\" id=\"LeftMenu\">\n";
                resultData += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/InfoIndex.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon1.gif);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">信息管理</span></a></li>\n";
                resultData += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/ColumnShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon2.gif);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">网站栏目</span></a></li>\n";
                resultData += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/TemplateShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon3.gif);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">模板管理</span></a></li>\n";
                resultData += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Info/LabelShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon4.gif);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">标签管理</span></a></li>\n";
                resultData += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'System/SDatabase.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon5.gif);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">数据中心</span></a></li>\n";
                resultData += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'System/SConfig.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon6.gif);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">网站设置</span></a></li>\n";
                resultData += "<li><span class=\"menu_line\"></span></li>\n";
                resultData += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'System/AdminShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon7.gif);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">后台帐号</span></a></li>\n";
                resultData += "</ul>\n";
                resultData += "</td>\n";
                // The content pane is an iframe named divMain that starts at mainHome.aspx; each
                // menu link passes its target page to the tChoose function from the client
                // scripts.
                resultData += "<td class=\"t_content\"><iframe src=\"mainHome.aspx\" style=\"width:100%;height:100%\" frameborder=\"0\"  id=\"divMain\" name=\"divMain\" scrolling=\"auto\"></iframe></td>\n";
                resultData += "</tr>\n";
                resultData += "</table>\n";
                resultData += "</body>\n";
                resultData += "</html>\n";
            }
            catch (Exception ex)
            {
                // Response.End stops the request here, so the empty result returned below is not
                // normally used after a failure.
                HttpContext.Current.Response.Write("错误提示[尊重创新]：<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return resultData;
        }
        /// <summary>
        /// 版本过期载入内容：HomeMain
        /// </summary>
        public static string PayHome()
        {
            string resultData = "";
            try
            {
                resultData += "<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n";
                resultData += "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n";
                resultData += "<head>\n";
                resultData += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n";
                resultData += "<title>Mimero CMS</title>\n";
                resultData += "<script type=\"text/javascript\"  src=\"js/common.js\"></script>\n";
                resultData += "<script type=\"text/javascript\"  src=\"js/div.js\"></script>\n";
                resultData += "<style type=\"text/css\">\n";
                resultData += "<!--\n";
                resultData += "body{font-size: 12px;color: #333333;margin:0px;}\n";
                resultData += "a {color:#006600;text-decoration: none;}\n";
                resultData += "a:hover {text-decoration: underline;}\n";
                resultData += "-->\n";
                resultData += "</style>\n";
                resultData += "</head>\n";
                resultData += "<body>\n";
                resultData += "<div style=\" padding-left:20px; margin-top:20px; line-height:22px;\">\n";
                // Only status 1 is reported as licensed; 0, 2 and any other value fall to the
                // unlicensed label.
                if (_IsPay == 1)
                {
                    resultData += "商业授权用户<br/>\n";
                }
                else
                {
                    resultData += "非授权用户<br/>\n";
                }
                resultData += "程序名称：Mimero CMS<br/>\n";
                resultData += "当前版本：" + _VName + "<br/>\n";
                resultData += "发布日期：2011-1-1<br />\n";
                resultData += "<br />\n";
                resultData += "建议反馈：<a href=\"mailto:feedback@vendor.example\">feedback@vendor.example</a><br/>\n";
                resultData += "商业咨询：<a href=\"mailto:info@vendor.example\">info@vendor.example</a><br/>\n";
                resultData += "官方网站：<a href=\"http://www.vendor.example\" target=\"_blank\">www.vendor.example</a><br/>\n";
                resultData += "</div>\n";
                resultData += "</body>\n";
                resultData += "</html>\n";
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("错误提示[尊重创新]：<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
            return resultData;
        }
        /// <summary>
        /// 验证打印程序版权信息
        /// </summary>
        public static void Copyright()
        {
            try
            {
                if (_IsPay == 2)
                {
                    HttpContext.Current.Response.Write("<script language='javascript'>alert('由于你的站点涉嫌商业行为已被强制关闭，如果问题或需要请联系我们授权！');parent.location.href='http://www.vendor.example/';</script>");
                    HttpContext.Current.Response.End();
                }
            }
            catch (Exception ex)
            {
                HttpContext.Current.Response.Write("错误提示[尊重创新]：<br/>" + ex.Message);
                HttpContext.Current.Response.End();
            }
        }
        /// <summary>
        /// 获取服务器域名(不带IP).
        /// </summary> 
        private static string GetDomain()
        {
            string strHost = "";
            try
            {
                string getHost = HttpContext.Current.Request.Url.Host.ToString();
                if (getHost.IndexOf("localhost") < 0 & getHost.IndexOf("192.168.") < 0 & getHost.IndexOf("127.0.0.1") < 0)
                {
                    strHost = getHost;
                }
            }
            catch { }
            return strHost;
        }
        /// <summary>
        /// 下载状态 
        /// </summary>
        /// <returns>从服务端下载的数据</returns>
        private static int GetPay(string webURL, string mDomain)
        {
            int resultData = 0;
            try
            {
                if (string.Compare(mDomain, "") != 0)
                {
                    string tempData = "";
                    HttpWebRequest downHttp = (HttpWebRequest)HttpWebRequest.Create(webURL);
                    downHttp.Timeout = 1500;
                    WebResponse downResponse = downHttp.GetResponse();
                    StreamReader readStream = new StreamReader(downResponse.GetResponseStream(), Encoding.UTF8);
                    tempData = readStream.ReadToEnd();
                    readStream.Close();
                    // The exact tag text is removed so that a reply consisting of that tag
                    // followed by a number still parses.
                    tempData = tempData.Replace("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />", "").Trim();
                    resultData = Convert.ToInt32(tempData);
                }

            }
            catch { }
            return resultData;
        }
    }
}
