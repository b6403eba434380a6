// Stands in for the missing framework: the start page (~/stubs/Default.aspx). It lists the menu entries that the
// modules registered with AddModuleInfo, each as a link to its page under ~/src/, keeping only modules that are
// active (ACTIVEMODULE) and that the signed-in user may open (USERRIGHT).
using System.Collections.Generic;
using BraraRia.N_MISPRO.TableCache;

namespace BraraRia.N_MISPRO
{
    public class StartPage : System.Web.UI.Page
    {
        /// <summary>The signed-in session.</summary>
        protected CMISproSession CurSession { get { return CMISproSessionManager.GetCurrentSession(); } }

        /// <summary>Whether any module registered a menu entry.</summary>
        protected bool AnyRegistered { get { return Mac.Modules.Count > 0; } }

        /// <summary>The menu entries the user may open, in registration order.</summary>
        protected List<ModuleInfo> MenuEntries()
        {
            List<ModuleInfo> list = new List<ModuleInfo>();
            foreach (ModuleInfo m in Mac.Modules)
            {
                if (DSActiveModule.IsActiveModule(m.Umid) && OpRightUtils.GetUserRight(CurSession.UserId, m.Umid).Open)
                    list.Add(m);
            }
            return list;
        }

        /// <summary>The URL of a menu entry's page.</summary>
        protected string PageUrl(ModuleInfo m)
        {
            return ResolveUrl("~/src/" + m.PageFile);
        }
    }
}
