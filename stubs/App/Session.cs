// Stands in for the missing framework: the signed-in session. Sign-in is not rebuilt: the user comes from
// Web.config appSettings UserId, UserName and RYID; one session object per ASP.NET session (or per request outside one).
using System;
using System.Configuration;
using System.Data;
using System.Web;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_MISPRO
{
    public class CMISproSession
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string RYID { get; set; }
        /// <summary>The database the user signed in to; empty when nobody is signed in.</summary>
        public string DbId { get; set; }

        public CMISproSession()
        {
            UserId = ConfigurationManager.AppSettings["UserId"] ?? "";
            UserName = ConfigurationManager.AppSettings["UserName"] ?? "";
            RYID = ConfigurationManager.AppSettings["RYID"] ?? "";
            DbId = UserId == "" ? "" : "DBERP";
        }

        /// <summary>A module option (framework table MODULEOPTION); "" when it is not set. Kept for the request.</summary>
        public string GetOption(int umid, string code)
        {
            HttpContext ctx = HttpContext.Current;
            string key = "BraraRia.Option:" + umid + ":" + code;
            if (ctx != null && ctx.Items[key] is string cached) return cached;
            string value = ReadOption(umid, code);
            if (ctx != null) ctx.Items[key] = value;
            return value;
        }

        static string ReadOption(int umid, string code)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" select MOVALUE from MODULEOPTION where MOMDID=:pMOMDID and MOCODE=:pMOCODE ");
            sql.ParamByName("pMOMDID").Value = umid;
            sql.ParamByName("pMOCODE").Value = code;
            DataSet ds = db.OpenDataSet(sql);
            if (ds.Tables[0].Rows.Count == 0) return "";
            return ds.Tables[0].Rows[0][0].ToString().Trim();
        }
    }

    public static class CMISproSessionManager
    {
        const string Key = "BraraRia.CMISproSession";

        public static CMISproSession GetCurrentSession()
        {
            HttpContext ctx = HttpContext.Current;
            if (ctx == null) return new CMISproSession();
            if (ctx.Session != null)
            {
                CMISproSession s = ctx.Session[Key] as CMISproSession;
                if (s == null) { s = new CMISproSession(); ctx.Session[Key] = s; }
                return s;
            }
            CMISproSession r = ctx.Items[Key] as CMISproSession;
            if (r == null) { r = new CMISproSession(); ctx.Items[Key] = r; }
            return r;
        }
    }

    public static class CMISproApp
    {
        public static CMISproSession GetSession()
        {
            return CMISproSessionManager.GetCurrentSession();
        }
    }
}
