using System;
using System.Web;
using System.Net;
using System.Data.SqlClient;

namespace Mimero.Blog
{
    public class FVersion
    {
        //类型
        private static int _Type = 2;
        /// <summary>
        /// _Type and _Version go into the status URL. _VName is shown on the home panel.
        /// </summary>
        private static string _Version = "1.0.0.0";
        private static string _VName = "1.0 beta1";
         //付费授权URL:0未授权;1授权;2关闭功能
        private static string _Domain = GetDomain().Trim();
        /// <summary>
        /// Static initializers run top to bottom, so _Type, _Version and _Domain are already set
        /// here. Moving this line above them would build the URL from defaults.
        /// </summary>
        private static string _statusURL = "http://biz.vendor.example/FreePay.aspx?Type=" + _Type + "&Version=" + _Version + "&Domain=" + _Domain;
        private static int _IsPay = 0;


        /// <summary>
        /// 支付
        /// </summary>
        public static string PayMain()
        {
            string strStr = "";
            try
            { 
                //付费授权URL:0未授权;1授权
                _IsPay = GetPay(_statusURL, _Domain);   

                strStr += "<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n";
                strStr += "<head>\n";
                strStr += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n";
                strStr += "<title>Mimero Blog -Powered by vendor.example</title>\n";
                strStr += "<link href=\"skin/mimero_main.css\" rel=\"stylesheet\" type=\"text/css\" />\n";
                strStr += "<script type=\"text/javascript\"  src=\"js/common.js\"></script>\n";
                strStr += "<script type=\"text/javascript\"  src=\"js/main.js\"></script> \n";
                // Status 0 also covers a skipped or failed fetch. Only in that case is the
                // external script added to the head.
                if (_IsPay == 0)
                {
                    strStr += "<script type=\"text/javascript\" src=\"http://biz.vendor.example/cjs/free_blog.js\"></script>\n";
                }
                strStr += "</head>\n";
                strStr += "<body>\n";
                strStr += "<table width=\"100%\"  height=\"100%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">\n";
                strStr += "<tr>\n";
                strStr += "<td align=\"center\" class=\"t_header\"><img src=\"skin/logo.gif\" width=\"135\" height=\"35\"></td>\n";
                strStr += "<td class=\"t_header\">";
                // Reads loginEmail from the Member cookie written by LoginSuccess. If the cookie
                // is missing, the indexer returns null, the call throws, and the catch ends the
                // response.
                strStr += "<div class=\"r_left\"><strong>" + HttpContext.Current.Request.Cookies["Member"]["loginEmail"].ToString() + "</strong>&nbsp;[&nbsp;<a href=\"javascript:tGoto();\" onClick=\"javascript:tChoose('','mainHome.aspx');\" >系统首页</a>，<a href=\"javascript:tGoto();\" onClick=\"javascript:tChoose('','ModifyPassword.aspx');\" >修改密码</a>，<a href=\"javascript:tGoto();\" onClick=\"window.location.href='mainQuit.aspx';return false;\" >退出</a>&nbsp;]&nbsp;</div>";
                strStr += "<div class=\"r_right\"><script language=\"JavaScript\" type=\"text/JavaScript\" src=\"js/date.js\"></script>";
                strStr += "</td>\n";
                strStr += "</tr>\n";
                strStr += "<tr>\n";
                strStr += "<td valign=\"top\" class=\"t_sidebar\">\n";

                // Each menu item passes a page path to tChoose. The content area below is an
                // iframe named divMain that starts on mainHome.aspx.
                strStr += "<ul class=\"menu\" id=\"LeftMenu\">\n";
                strStr += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Diary/DiaryShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon1.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">博客日志</span></a></li>\n";
                strStr += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Diary/CommentShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon2.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">日志评论</span></a></li>\n";
                strStr += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Diary/PageShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon3.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">其它单页</span></a></li>\n";
                strStr += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Diary/CategoryShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon4.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">日志分类</span></a></li>\n";
                strStr += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'Diary/TemplateShow.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon5.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">博客模板</span></a></li>\n";
                strStr += "<li><span class=\"menu_line\"></span></li>\n";
                strStr += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'System/SDatabase.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon6.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">数据备份</span></a></li>\n";
                strStr += "<li><a href=\"javascript:tGoto();\" onClick=\"tChoose(this,'System/SConfig.aspx');\" onFocus=\"this.blur();\"><span style=\"background-image: url(skin/menu_icon7.png);background-repeat: no-repeat;background-position: left center;padding-left: 25px;height:26px;line-height:26px;cursor:pointer;\">系统设置</span></a></li>\n";
                strStr += "</ul>\n";

                strStr += "</td>\n";
                strStr += "<td class=\"t_content\"><iframe src=\"mainHome.aspx\" style=\"width:100%;height:100%\" frameborder=\"0\"  id=\"divMain\" name=\"divMain\" scrolling=\"auto\"></iframe></td>\n";               
                strStr += "</tr>\n";

                strStr += "</table>\n";

                strStr += "</body>\n";
                strStr += "</html>\n";
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("错误提示[尊重创新]：<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
            return strStr;
        }

        /// <summary>
        /// 系统首页
        /// </summary>
        /// <returns></returns>
        public static string PayHome()
        {
            string strStr = "";

            try
            {
                strStr += "<!DOCTYPE html PUBLIC \" -//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n";
                strStr += "<html xmlns=\"http://www.w3.org/1999/xhtml\">\n";
                strStr += "<head>\n";
                strStr += "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\n";
                strStr += "<title>Mimero CMS</title>\n";
                strStr += "<script type=\"text/javascript\"  src=\"js/common.js\"></script>\n";
                strStr += "<script type=\"text/javascript\"  src=\"js/div.js\"></script>\n";
                strStr += "<style type=\"text/css\">\n";
                strStr += "<!--\n";
                strStr += "body{font-size: 12px;color: #333333;margin:0px;}\n";
                strStr += "a {color:#006600;text-decoration: none;}\n";
                strStr += "a:hover {text-decoration: underline;}\n";
                strStr += "-->\n";
                strStr += "</style>\n";
                strStr += "</head>\n";
                strStr += "<body>\n";
                strStr += "<div style=\" padding-left:20px; margin-top:20px; line-height:22px;\">\n";

                // Only 1 shows the licensed text. 0, 2 or any other value shows the unlicensed
                // text.
                if (_IsPay == 1)
                {
                    strStr += "商业授权用户<br/>\n";
                }
                else
                {
                    strStr += "非授权用户<br/>\n";
                }

                strStr += "程序名称：Mimero Blog<br/>\n";
                strStr +=  "当前版本："+_VName+"<br/>\n";
                strStr += "发布日期：2011-1-20<br />\n";
                strStr += "<br />\n";
                strStr += "建议反馈：<a href=\"mailto:feedback@vendor.example\">feedback@vendor.example</a><br/>\n";
                strStr += "商业咨询：<a href=\"mailto:info@vendor.example\">info@vendor.example</a><br/>\n";
                strStr += "官方网站：<a href=\"http://www.vendor.example\" target=\"_blank\">www.vendor.example</a><br/>\n";
                strStr += "<br/><br/><br/><strong>重要操作：</strong>\n";
                strStr += "<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('System/SConfig.aspx?create=true');return false;\"  target=\"_blank\">重新生成</a>&nbsp;&nbsp;&nbsp;";
                strStr += "<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('Diary/DiaryAdd.aspx');return false;\"  target=\"_blank\">写日志</a>&nbsp;&nbsp;&nbsp;";
                strStr += "<a href=\"javascript:tGoto();\" onClick=\"javascript:tRedirect('Diary/CategoryShow.aspx');return false;\"  target=\"_blank\">日志分类</a>&nbsp;&nbsp;&nbsp;";
                strStr += "</div>\n";
                strStr += "</body>\n";
                strStr += "</html>\n";
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("错误提示[尊重创新]：<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
            return strStr;
        }

        /// <summary>
        /// 版权
        /// </summary>
        /// <returns></returns>
        public static void Copyright()
        {
            try
            {
                //授权关闭
                if (_IsPay == 2)
                {
                    HttpContext.Current.Response.Write("<script language='javascript'>alert('由于你的站点涉嫌商业行为已被强制关闭，如果问题或需要请联系我们授权！');parent.location.href='http://www.vendor.example/';</script>");
                    HttpContext.Current.Response.End();
                }
            }
            catch (Exception msg)
            {
                HttpContext.Current.Response.Write("错误提示[尊重创新]：<br/>" + msg.Message);
                HttpContext.Current.Response.End();
            }
        }

        //获得当前域名
        //外网运行时
        //内网受限制
        private static string GetDomain()
        {
            string strStr = "";
            try
            {
                string strDomain = HttpContext.Current.Request.Url.Host.ToString();
                if (strDomain.IndexOf("localhost") < 0 & strDomain.IndexOf("192.168.") < 0 & strDomain.IndexOf("127.0.0.1") < 0)
                {
                    strStr = strDomain;
                }
            }
            catch
            {
            }
            return strStr;
        }

        //获得远程域名授权状态
        private static int GetPay(string webURL, string mDomain)
        {
            // The result is 0 for an empty domain and for any failure, since the catch swallows
            // everything.
            int intPay = 0;
            try
            {
                //如果为非内网
                if (string.Compare(mDomain, "") != 0)
                {
                   string strStr = "";
                   HttpWebRequest myWebRequest = (HttpWebRequest)WebRequest.Create(webURL);
                   // Timeout in milliseconds, bounding how long PayMain waits.
                   myWebRequest.Timeout = 1500;
                   WebResponse myWebResponse = myWebRequest.GetResponse();
                   System.IO.StreamReader sr = new System.IO.StreamReader(myWebResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                   strStr = sr.ReadToEnd();
                   sr.Close();

                   //容错处理
                   strStr = strStr.Replace("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />", "").Trim();
                   intPay = Convert.ToInt32(strStr);
                }
            }
            catch 
            {              
            }
            return intPay;
        }
    }
}
