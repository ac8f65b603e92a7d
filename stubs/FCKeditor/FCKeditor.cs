// Stand-in for the FCKeditor.Net editor control (FredCK.FCKeditorV2.FCKeditor), which no package registry serves.
// It keeps only what the pages use: Value, shown in a plain textarea and taken back from the posted form.
using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace FredCK.FCKeditorV2
{
    public class FCKeditor : Control, IPostBackDataHandler
    {
        public string Value
        {
            get
            {
                object value = ViewState["Value"];
                return value == null ? "" : (string)value;
            }
            set
            {
                ViewState["Value"] = value;
            }
        }

        /// <summary>
        /// Renders a bare textarea, unlike FCKeditor, which emits its rich-text editor.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Rows, "15");
            writer.AddAttribute(HtmlTextWriterAttribute.Style, "width:98%");
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            writer.WriteEncodedText(Value);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted != null)
            {
                Value = posted;
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
