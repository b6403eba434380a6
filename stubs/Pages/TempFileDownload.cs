// Stands in for the missing framework: the download handler behind ~/N_MODEL/Dialog/TempFileDownload.ashx.
// TempFileName = a plain file name in the stand-in's temp folder (FileService.TempFolder), no path parts;
// FileName = the name the browser saves it under (defaults to TempFileName). Answers the file as an attachment.
using System;
using System.IO;
using System.Web;
using BraraRia.N_MISPRO.MISPROAS;

namespace BraraRia.N_MODEL.Dialog
{
    public class TempFileDownload : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string name = context.Request["TempFileName"] ?? "";
            if (name.Length == 0 || name != Path.GetFileName(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || name == "." || name == "..")
            {
                context.Response.StatusCode = 400;
                context.Response.Write("bad file name");
                return;
            }
            string path = FileService.CombineTempPath(name);
            if (!File.Exists(path))
            {
                context.Response.StatusCode = 404;
                context.Response.Write("no such file");
                return;
            }
            string saveAs = context.Request["FileName"];
            if (string.IsNullOrEmpty(saveAs)) saveAs = name;
            context.Response.ContentType = "application/octet-stream";
            context.Response.AddHeader("Content-Disposition",
                "attachment; filename=\"" + HttpUtility.UrlPathEncode(Path.GetFileName(saveAs)) + "\"; filename*=UTF-8''" + Uri.EscapeDataString(Path.GetFileName(saveAs)));
            context.Response.TransmitFile(path);
        }
    }
}
