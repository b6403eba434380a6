// Stands in for the missing framework: module registration. A module's Mac class sets its identity and calls
// AddModuleInfo/AddModulePage/AddAjaxService in its constructor; what it registers is kept in a static registry
// that the start page, the Ajax handler and MacInfoUtils read.
using System;
using System.Collections.Generic;

namespace BraraRia.N_MISPRO
{
    public class Mac
    {
        public string ID { get; set; }
        public string ClassID { get; set; }
        /// <summary>The same value as ClassID (the code uses both spellings).</summary>
        public string ClassId { get { return ClassID; } set { ClassID = value; } }
        public string Name { get; set; }
        public string Protocol { get; set; }
        public int OACBVersion { get; set; }
        public int Version { get; set; }
        public int DBVersion { get; set; }
        public int DbExtVersion { get; set; }
        public string Vendor { get; set; }
        public string Comment { get; set; }

        static readonly object Sync = new object();
        static readonly List<ModuleInfo> modules = new List<ModuleInfo>();
        static readonly List<ModulePage> pages = new List<ModulePage>();
        static readonly List<AjaxService> services = new List<AjaxService>();

        /// <summary>The menu entries registered so far, in registration order.</summary>
        public static List<ModuleInfo> Modules { get { lock (Sync) return new List<ModuleInfo>(modules); } }
        /// <summary>The pages registered so far.</summary>
        public static List<ModulePage> Pages { get { lock (Sync) return new List<ModulePage>(pages); } }

        /// <summary>A menu entry: module umid under parent, its caption, its type and its start page.</summary>
        protected void AddModuleInfo(int umid, int parent, string name, string type, string page)
        {
            lock (Sync)
            {
                modules.RemoveAll(m => m.Umid == umid);
                modules.Add(new ModuleInfo { Umid = umid, ParentId = parent, Name = name, Type = type, PageFile = page, MacInfo = this });
            }
        }

        /// <summary>A page of module umid, its type and its workflow id.</summary>
        protected void AddModulePage(int umid, string page, string type, string wfid)
        {
            lock (Sync)
            {
                pages.RemoveAll(p => p.Umid == umid && string.Equals(p.PageFile, page, StringComparison.OrdinalIgnoreCase));
                pages.Add(new ModulePage { Umid = umid, PageFile = page, Type = type, WfId = wfid, MacInfo = this });
            }
        }

        /// <summary>A class whose public static methods pages may call by Ajax under the given name.</summary>
        protected void AddAjaxService(int umid, string name, Type type)
        {
            lock (Sync)
            {
                services.RemoveAll(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
                services.Add(new AjaxService { Umid = umid, Name = name, ServiceType = type, MacInfo = this });
            }
        }

        /// <summary>The registered Ajax service of that name, or null.</summary>
        public static AjaxService FindAjaxService(string name)
        {
            lock (Sync) return services.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class ModuleInfo
    {
        public int Umid { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string PageFile { get; set; }
        public Mac MacInfo { get; set; }
    }

    public class ModulePage
    {
        public int Umid { get; set; }
        public string PageFile { get; set; }
        public string Type { get; set; }
        public string WfId { get; set; }
        public Mac MacInfo { get; set; }
    }

    public class AjaxService
    {
        public int Umid { get; set; }
        public string Name { get; set; }
        public Type ServiceType { get; set; }
        public Mac MacInfo { get; set; }
    }
}

namespace BraraRia.N_MISPROAS.SysData
{
    using BraraRia.N_MISPRO;

    public static class MacInfoUtils
    {
        /// <summary>The registered menu entry of module umid, or null when no module registered it.</summary>
        public static ModuleInfo GetModuleInfo(int umid)
        {
            return Mac.Modules.Find(m => m.Umid == umid);
        }
    }
}
