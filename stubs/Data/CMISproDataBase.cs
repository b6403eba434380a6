// Stands in for the missing framework: SQL condition builders, existence checks and numbering.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_MISPRO.Utility
{
    public static class CMISproDataBase
    {
        private static string Quote(string s) { return "'" + (s ?? "").Replace("'", "''") + "'"; }

        /// <summary>"(F='a' or F='b')" for a value or a comma list of values.</summary>
        public static string GetWhereEqual(string field, object value)
        {
            string[] values = Convert.ToString(value).Split(',');
            var parts = new List<string>();
            foreach (string v in values)
                parts.Add(field + "=" + Quote(v));
            return "(" + string.Join(" or ", parts) + ")";
        }

        /// <summary>"F like '%v%'".</summary>
        public static object GetWhereLike(string field, string value)
        {
            return field + " like " + Quote("%" + value + "%");
        }

        public static bool ExistsRecord(string dbName, string sql)
        {
            TDatabase db = TContextDatabases.GetDatabase(dbName);
            return db.OpenDataSet(sql).Tables[0].Rows.Count > 0;
        }

        /// <summary>The largest value of field in table (under an optional where), 0 when there is none.</summary>
        public static int GetMaxXH(string dbName, string table, string field, string where)
        {
            TDatabase db = TContextDatabases.GetDatabase(dbName);
            string sql = "select max(" + field + ") as MAXXH from " + table;
            if (!string.IsNullOrEmpty(where) && where.Trim() != "") sql += " where " + where;
            object v = db.OpenDataSet(sql).Tables[0].Rows[0][0];
            return v == DBNull.Value ? 0 : Convert.ToInt32(v);
        }

        /// <summary>" and F >= from and F &lt; to+1day" for dates; an empty bound is left out.</summary>
        public static string GetTimeConditionSQL(string field, string from, string to)
        {
            return GetTimeConditionSQL(field, from, to, DateTimeType.Date, DateTimeType.Date);
        }

        public static string GetTimeConditionSQL(string field, string from, string to, DateTimeType fromType, DateTimeType toType)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(from) && from.Trim() != "")
            {
                DateTime d = CMISproConvert.StrToDateTime(from);
                if (fromType == DateTimeType.Date) d = d.Date;
                sb.Append(" and " + field + " >= " + Quote(d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
            }
            if (!string.IsNullOrEmpty(to) && to.Trim() != "")
            {
                DateTime d = CMISproConvert.StrToDateTime(to);
                if (toType == DateTimeType.Date)
                    sb.Append(" and " + field + " < " + Quote(d.Date.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
                else
                    sb.Append(" and " + field + " <= " + Quote(d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
            }
            return sb.ToString();
        }

        /// <summary>Next value of a named counter (table sq_counter), inside the caller's transaction if one is open.</summary>
        private static long NextCounter(TDatabase db, string name, string period, long floor)
        {
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add("select sq_next_counter(:pName, :pPeriod, :pFloor) as NEXTVAL");
            sql.ParamByName("pName").Value = name;
            sql.ParamByName("pPeriod").Value = period;
            sql.ParamByName("pFloor").Value = floor;
            return Convert.ToInt64(db.OpenDataSet(sql).Tables[0].Rows[0][0]);
        }

        /// <summary>A new run id for a work table: a counter per table name.</summary>
        public static int NewID(string dbName, string table)
        {
            return (int)NextCounter(TContextDatabases.GetDatabase(dbName), "NEWID." + table.ToUpperInvariant(), "", 0);
        }

        /// <summary>
        /// A document number: the given parts in order, the date as yyMMdd and a 4-digit serial
        /// counted per name and prefix.
        /// </summary>
        public static string NewDH(string name, DateTime date, Dictionary<string, string> parts)
        {
            var prefix = new StringBuilder();
            if (parts != null)
                foreach (KeyValuePair<string, string> p in parts) prefix.Append((p.Value ?? "").Trim());
            prefix.Append(date.ToString("yyMMdd", CultureInfo.InvariantCulture));
            long n = NextCounter(TContextDatabases.GetDatabase("DBERP"), "NEWDH." + name.ToUpperInvariant(), prefix.ToString(), 0);
            return prefix + n.ToString("0000", CultureInfo.InvariantCulture);
        }

        /// <summary>A business number of n digits, above every n-digit number already in table.field.</summary>
        public static string GetYWBHByN(string dbName, string table, string field, int n)
        {
            TDatabase db = TContextDatabases.GetDatabase(dbName);
            long floor = MaxNumber(db, table, field, "", n);
            long v = NextCounter(db, "YWBH." + table.ToUpperInvariant() + "." + field.ToUpperInvariant(), "", floor);
            return v.ToString(new string('0', n), CultureInfo.InvariantCulture);
        }

        /// <summary>A business number: the year and a serial of n digits that restarts each year.</summary>
        public static string GetYWBHByNY(string dbName, string table, string field, int n)
        {
            TDatabase db = TContextDatabases.GetDatabase(dbName);
            string year = MISproUtils.GetServerTime().Year.ToString(CultureInfo.InvariantCulture);
            long floor = MaxNumber(db, table, field, year, n);
            long v = NextCounter(db, "YWBH." + table.ToUpperInvariant() + "." + field.ToUpperInvariant(), year, floor);
            return year + v.ToString(new string('0', n), CultureInfo.InvariantCulture);
        }

        // The serial part of the largest existing number prefix+n digits, so that numbers already
        // in the table are not handed out again.
        private static long MaxNumber(TDatabase db, string table, string field, string prefix, int n)
        {
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add("select max(rtrim(" + field + ")) as MAXBH from " + table);
            sql.Add(" where rtrim(" + field + ") like :pPrefix and char_length(rtrim(" + field + ")) = :pLen");
            sql.ParamByName("pPrefix").Value = prefix + "%";
            sql.ParamByName("pLen").Value = prefix.Length + n;
            string max = db.OpenDataSet(sql).Tables[0].Rows[0][0].ToString();
            long v;
            return max.Length > prefix.Length && long.TryParse(max.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }
}
