/*
 * Serves a GIF CAPTCHA image. Five random lowercase letters are stored in Session["vCode"], then
 * drawn over silver noise lines and written as the whole response body.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;

namespace Mimero.Blog
{
    public partial class common_SecurityCode : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            CreateCheckCodeImage(GenCode(5));
        }

        //生成checkCode
        private string GenCode(int num)
        {
            string code = "abcdefghijklmnopqrstuvwxyz";
            string str_ValidateCode = "";

            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] buffer = new byte[1];
            for (int i = 0; i < num; i++)
            {
                rng.GetBytes(buffer);
                // One random byte modulo 26 picks each letter, e.g. byte 200 gives index 18, which
                // is 's'.
                str_ValidateCode += code.Substring(buffer[0] % code.Length, 1);
            }
            return str_ValidateCode;
        }

        //生成验证码
        private void CreateCheckCodeImage(string checkCode)
        {
            // A blank code writes nothing and leaves the session untouched.
            if (checkCode.Trim() == "" || checkCode == null)
                return;
            //验证码只保存在服务器端
            Session["vCode"] = checkCode;

            // Fourteen pixels per character, so five letters give a 70 by 22 bitmap.
            Bitmap image = new Bitmap((int)Math.Ceiling(checkCode.Length * 14.0), 22);

            Graphics g = Graphics.FromImage(image);

            try
            {
                //生成随机生成器
                Random random = new Random();

                //画图片的背景

                g.Clear(System.Drawing.Color.White);

                //画图片的干扰线
                for (int i = 0; i < 15; i++)
                {
                    // The fifteen noise lines use System.Random. Only the letters come from the
                    // cryptographic generator.
                    int x1 = random.Next(image.Width);
                    int x2 = random.Next(image.Width);
                    int y1 = random.Next(image.Height);
                    int y2 = random.Next(image.Height);
                    g.DrawLine(new Pen(Color.Silver), x1, y1, x2, y2);
                }

                Font font = new System.Drawing.Font("微软雅黑,Geneva, sans-serif", 12, System.Drawing.FontStyle.Bold);
                System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, image.Width, image.Height), Color.Red, Color.Green, 1.2f, true);
                // The text starts at (8, 0) with a red-to-green gradient across the whole image.
                g.DrawString(checkCode, font, brush, 8, 0);
                //画图片的边框线
                g.DrawRectangle(new Pen(Color.Silver), 0, 0, image.Width - 1, image.Height - 1);

                MemoryStream ms = new MemoryStream();
                image.Save(ms, ImageFormat.Gif);

                // ClearContent drops any buffered page output, so the body holds only the GIF
                // bytes.
                Response.ClearContent();
                Response.ContentType = "image/Gif";
                Response.BinaryWrite(ms.ToArray());
                g.Dispose();
                image.Dispose();
            }
            catch
            {
                // On failure the drawing objects are released and no image is written.
                g.Dispose();
                image.Dispose();
            }
        }
    }
}
