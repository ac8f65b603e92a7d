/*
 * Edits a diary entry. On first load it fills the category selector, title, picture path, editor
 * content and tags from the row. On submit it writes them back, may replace the picture, and then
 * regenerates the entry's static page. The old picture path is carried through the postback in the
 * OldDiaryPic label. The save path uses it as the fallback value and as the file to delete once a
 * new upload is saved.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Mimero.Blog
{
    public partial class admin_Diary_DiaryModify : System.Web.UI.Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            FVersion.Copyright();
            if (!IsPostBack)
            {
                int DiaryID = FFunction.RequestIsNumber("DiaryID");
                string sSQL = "select * from [Mimero_Diary] where [DiaryID]=" + DiaryID + "";
                SqlDataReader dr = FSQLHelper.ExecuteReader(FSQLHelper.DbConnectionString, CommandType.Text, sSQL);
                if (dr.Read())
                {
                    // The category selector is written as raw HTML into the cell, so on postback
                    // its choice arrives as the plain CategoryID form field and not through a
                    // server control.
                    sCategoryID.InnerHtml = FDiary.CategoryDrop(Convert.ToInt32(dr["CategoryID"].ToString()));

                    Title.Text = FFunction.OutputText(dr["Title"].ToString());
                    OldDiaryPic.Text = dr["DiaryPic"].ToString();
                    Content.Value = FFunction.OutputText(dr["Content"].ToString());
                    KeyTag.Text = FFunction.OutputText(dr["KeyTag"].ToString());
                }
                dr.Close();
                dr.Dispose();
            }
        }


        #region 修改
        protected void Button1_Click(object sender, EventArgs e)
        {
            int DiaryID = FFunction.RequestIsNumber("DiaryID");
            // The CategoryID field must be present in the post; if it is absent, the ToString call
            // throws.
            int CategoryID = Convert.ToInt32(Request["CategoryID"].ToString());
            string sTitle = FFunction.InputText(Title.Text.ToString());
            string sDiaryPic = "";
            string sOldDiaryPic = OldDiaryPic.Text.ToString();
            string sIntro = "";
            string sContent = FFunction.InputText(Content.Value.ToString());
            string sKeyTag = FFunction.InputText(KeyTag.Text.ToString());
            // The intro is not edited directly. It is taken from the content with HTML removed and
            // passed to stringCut with 180, so it is rebuilt on every save.
            sIntro = FFunction.stringCut(FFunction.HTMLRemove(sContent), 180);
            //判断是否存在分类
            if (CategoryID == 0)
            {
                // A category id of 0 is treated as "no category exists yet", and the user is sent
                // back without saving.
                Response.Write("<script language='javascript'>alert('\\n请先增加日志分类！\\n');window.location.href='javascript:history.go(-1);';</script>");
                return;
            }
            if (FileUpload1.HasFile)
            {
                //上传图片
                try
                {
                    // The stored value is the site-relative path under /UploadFile/DiaryFile/,
                    // using the name GetDateName returns; MapPath turns it into the disk path for
                    // SaveAs.
                    sDiaryPic = "/UploadFile/DiaryFile/" + FFunction.GetDateName(FileUpload1.FileName);
                    FileUpload1.SaveAs(Server.MapPath(sDiaryPic));
                    FileUpload1.Dispose();
                    //删除原图片
                    FFunction.FileDelete(sOldDiaryPic);
                }
                catch
                {
                    // If any step of the upload or the old-file delete throws, the row keeps the
                    // old picture path.
                    sDiaryPic = sOldDiaryPic;
                }
            }
            else
            {
                sDiaryPic = sOldDiaryPic;
            }
            string sSQL = "update [Mimero_Diary] set [CategoryID]=" + CategoryID + ",[Title]=@Title,[DiaryPic]=@DiaryPic,[Intro]=@Intro,[Content]=@Content,[KeyTag]=@KeyTag where [DiaryID]=" + DiaryID + "";
            SqlParameter[] parms = new SqlParameter[] {
                new SqlParameter("@Title", sTitle),
                new SqlParameter("@DiaryPic", sDiaryPic),
                new SqlParameter("@Intro", sIntro),
                new SqlParameter("@Content", sContent),
                new SqlParameter("@KeyTag", sKeyTag)
            };
            // The update runs before HtmlDiary, which is given only the DiaryID.
            FSQLHelper.ExecuteNonQuery(FSQLHelper.DbConnectionString, CommandType.Text, sSQL, parms);
            //生成文章静态
            FCreate.HtmlDiary(DiaryID);
            Response.Write("<script language='javascript'>alert('\\n提示：\\n\\n恭喜您，日记修改成功！\\n');window.location.href='DiaryShow.aspx';</script>");
        }
        #endregion
    }
}
