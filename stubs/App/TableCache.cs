// Stands in for the missing framework: rights, active modules, users, system info and grid labels, read from
// the framework tables in stubs/tsql.sql (USERRIGHT, SYSUSER, SYSTEMINFO, BQBM) and ACTIVEMODULE.
// Nothing is cached across requests, so a test grants or withholds by inserting or deleting rows.
using System;
using System.Collections.Generic;
using System.Data;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_MISPRO
{
    public class TUser
    {
        public string UserId { get; set; }
        /// <summary>The user's department.</summary>
        public string RzBmId { get; set; }
        /// <summary>Whether the account may sign in.</summary>
        public bool Open { get; set; }
    }
}

namespace BraraRia.N_MISPRO.TableCache
{
    internal static class FrameworkData
    {
        /// <summary>Runs a one-parameter query on DBERP.</summary>
        public static DataTable Open(string text, string param, object value)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(text);
            if (param != null) sql.ParamByName(param).Value = value;
            return db.OpenDataSet(sql).Tables[0];
        }
    }

    public class UserRight
    {
        /// <summary>Whether the user may open the module.</summary>
        public bool Open { get; set; }
    }

    public static class OpRightUtils
    {
        /// <summary>The user's right on module umid: Open when USERRIGHT grants it.</summary>
        public static UserRight GetUserRight(string userId, int umid)
        {
            TDatabase db = TContextDatabases.GetDatabase("DBERP");
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add(" select 1 from USERRIGHT where URUSERID=:pURUSERID and URMDID=:pURMDID ");
            sql.ParamByName("pURUSERID").Value = (userId ?? "").Trim();
            sql.ParamByName("pURMDID").Value = umid;
            return new UserRight { Open = db.OpenDataSet(sql).Tables[0].Rows.Count > 0 };
        }
    }

    public static class DSActiveModule
    {
        /// <summary>Whether module umid is active: a row of ACTIVEMODULE names it.</summary>
        public static bool IsActiveModule(int umid)
        {
            return FrameworkData.Open(" select 1 from ACTIVEMODULE where AMID=:pAMID ", "pAMID", umid).Rows.Count > 0;
        }
    }

    public static class UserUtils
    {
        /// <summary>The user's row in SYSUSER; a closed user without department when there is none.</summary>
        public static TUser GetUser(string userId)
        {
            DataTable t = FrameworkData.Open(" select SURZBMID, SUOPEN from SYSUSER where SUUSERID=:pSUUSERID ", "pSUUSERID", (userId ?? "").Trim());
            TUser u = new TUser { UserId = userId, RzBmId = "", Open = false };
            if (t.Rows.Count > 0)
            {
                u.RzBmId = t.Rows[0]["SURZBMID"].ToString().Trim();
                u.Open = t.Rows[0]["SUOPEN"].ToString().Trim() == "Y";
            }
            return u;
        }
    }

    public class TSystemInfo
    {
        /// <summary>The installation's system id.</summary>
        public string Id { get; set; }
        /// <summary>The 工号 of the system's responsible person.</summary>
        public object FzrGh { get; set; }
    }

    public static class SystemInfoUtils
    {
        /// <summary>The installation's row of SYSTEMINFO; empty values when there is none.</summary>
        public static TSystemInfo GetSystem()
        {
            DataTable t = FrameworkData.Open(" select SIID, SIFZRGH from SYSTEMINFO ", null, null);
            TSystemInfo s = new TSystemInfo { Id = "", FzrGh = "" };
            if (t.Rows.Count > 0)
            {
                s.Id = t.Rows[0]["SIID"].ToString().Trim();
                s.FzrGh = t.Rows[0]["SIFZRGH"].ToString().Trim();
            }
            return s;
        }
    }

    public static class BQBMUtils
    {
        /// <summary>Custom column captions of a form (field name -> caption) from BQBM; empty when none.</summary>
        public static Dictionary<string, string> GetBQBMDic(string formCode)
        {
            DataTable t = FrameworkData.Open(" select BQBMZD, BQBMMC from BQBM where BQBMBDBM=:pBQBMBDBM ", "pBQBMBDBM", (formCode ?? "").Trim());
            Dictionary<string, string> dic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow r in t.Rows) dic[r["BQBMZD"].ToString().Trim()] = r["BQBMMC"].ToString().Trim();
            return dic;
        }
    }
}
