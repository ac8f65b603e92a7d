/*
 * Runs on load after installation and removes the installer: the Mimero.Install.dll assembly in
 * bin, the root Default.aspx and the whole Install folder. Missing targets are skipped, so a
 * reload deletes nothing more. An error in any delete writes a code with the message and ends the
 * response, which stops the deletes after it.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Mimero.Install
{
    public partial class Install_succeed : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            FileDelete("/bin/Mimero.Install.dll");
            FileDelete("/Default.aspx");

            FolderDelete("/Install/");
        }

        private static void FileDelete(string FileUrl)
        {
            try
            {
                FileUrl = System.Web.HttpContext.Current.Server.MapPath(FileUrl);

                if ((System.IO.File.Exists(FileUrl)))
                {
                    System.IO.File.Delete(FileUrl);
                }
            }
            catch (Exception ex)
            {
                System.Web.HttpContext.Current.Response.Write("CF_A03：<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }

        }
        private static void FolderDelete(string dir)
        {
            try
            {
                dir = System.Web.HttpContext.Current.Server.MapPath(dir);
                //check
                if (System.IO.Directory.Exists(dir))
                {
                    // The recursive delete removes every file and subfolder, including the folder
                    // this page lives in.
                    System.IO.Directory.Delete(dir, true);
                }
            }
            catch (Exception ex)
            {
                System.Web.HttpContext.Current.Response.Write("CF_A05<br/>" + ex.Message);
                System.Web.HttpContext.Current.Response.End();
            }
        }
    }
}
