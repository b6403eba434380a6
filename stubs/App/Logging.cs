// Stands in for the missing framework: trace logging. GetMacLogger gives a logger that appends trace lines to
// <temp>/salesquote/logs/<id>.log; its other arguments are kept as given and checked for nothing.
using System;
using System.IO;

namespace BraraRia.N_MISPROAS.Logging
{
    public interface ILog
    {
        void TraceFormat(string format, params object[] args);
    }

    public static class LogManager
    {
        public static ILog GetMacLogger(string id, string name, string date)
        {
            return new FileLog(string.IsNullOrEmpty(id) ? "framework" : id);
        }
    }

    internal class FileLog : ILog
    {
        static readonly object Sync = new object();
        readonly string file;

        public FileLog(string name)
        {
            file = Path.Combine(Path.GetTempPath(), "salesquote", "logs", name + ".log");
        }

        public void TraceFormat(string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            lock (Sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine);
            }
        }
    }
}

namespace Mac
{
    /// <summary>The framework's global trace log (the files with a top-level `using Mac;` call it).</summary>
    public static class MacLog
    {
        static readonly BraraRia.N_MISPROAS.Logging.ILog log = BraraRia.N_MISPROAS.Logging.LogManager.GetMacLogger("framework", "", "");

        public static void TraceFormat(string format, params object[] args)
        {
            log.TraceFormat(format, args);
        }
    }
}
