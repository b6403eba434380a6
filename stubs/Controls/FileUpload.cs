// Stand-in for the missing framework: the file upload (gtAsyncFileUpload) that saves the posted file to a temp folder.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BraraRia.N_CONTROL
{
    /// <summary>
    /// Renders an input type=file; on the postback that carries a file it saves it under the temp folder and
    /// FilePath gives the saved file's full path (kept across later postbacks). Filter is a comma list of allowed
    /// extensions ("XLS,XLSX"); a file of another type is not taken. The page's form is made multipart.
    /// </summary>
    public class gtAsyncFileUpload : WebControl, IPostBackDataHandler
    {
        public enum DFileSaveType { 客户端 }

        public gtAsyncFileUpload() : base(HtmlTextWriterTag.Input) { }

        public DFileSaveType FileSaveType { get; set; }

        public string Filter
        {
            get { return (string)ViewState["Filter"] ?? ""; }
            set { ViewState["Filter"] = value; }
        }

        public string FilePath
        {
            get { return (string)ViewState["FilePath"] ?? ""; }
            set { ViewState["FilePath"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null && Page.Form != null) Page.Form.Enctype = "multipart/form-data";
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            HttpPostedFile file = Page.Request.Files[UniqueID];
            if (file == null || file.ContentLength == 0 || string.IsNullOrEmpty(file.FileName)) return false;
            string name = Path.GetFileName(file.FileName.Replace('\\', '/'));
            string ext = Path.GetExtension(name).TrimStart('.');
            if (Filter.Trim() != "" && !Filter.Split(',').Any(f => f.Trim().TrimStart('*', '.').Equals(ext, StringComparison.OrdinalIgnoreCase)))
                return false;
            string dir = Path.Combine(Path.GetTempPath(), "gtupload", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            file.SaveAs(path);
            FilePath = path;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (Filter.Trim() != "")
                writer.AddAttribute("accept", string.Join(",", Filter.Split(',').Select(f => "." + f.Trim().TrimStart('*', '.').ToLowerInvariant())));
            base.AddAttributesToRender(writer);
        }
    }
}
