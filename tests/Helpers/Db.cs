using System;
using System.Data;
using System.Globalization;
using BraraRia.N_MISPRO.Data;
using Xunit;

namespace SalesQuote.Tests.Helpers
{
    /// <summary>Rows for the tests, written and read through DBERP with :name parameters given as name, value pairs.</summary>
    public static class Db
    {
        public static TDatabase Erp { get { return TContextDatabases.GetDatabase("DBERP"); } }

        public static SqlBuilder Sql(string text, params object[] nameValues)
        {
            var sql = new SqlBuilder(Erp);
            sql.Add(text);
            for (int i = 0; i < nameValues.Length; i += 2) sql.ParamByName((string)nameValues[i]).Value = nameValues[i + 1];
            return sql;
        }

        public static int Exec(string text, params object[] nameValues) { return Erp.ExecSQL(Sql(text, nameValues)); }

        public static DataTable Table(string text, params object[] nameValues) { return Erp.OpenDataSet(Sql(text, nameValues)).Tables[0]; }

        public static DataRow Row(string text, params object[] nameValues)
        {
            DataTable t = Table(text, nameValues);
            Assert.True(t.Rows.Count > 0, "no row for " + text);
            return t.Rows[0];
        }

        /// <summary>The first column of the first row, trimmed ("" when there is no row).</summary>
        public static string Value(string text, params object[] nameValues)
        {
            DataTable t = Table(text, nameValues);
            return t.Rows.Count == 0 ? "" : Convert.ToString(t.Rows[0][0]).Trim();
        }

        public static int Count(string text, params object[] nameValues) { return Convert.ToInt32(Row(text, nameValues)[0]); }

        /// <summary>Removes a test's rows: for each column TABLE_COLUMN, the rows of TABLE whose column starts with prefix.</summary>
        public static void DeleteLike(string prefix, params string[] columns)
        {
            foreach (string c in columns)
                Exec("delete from " + c.Substring(0, c.IndexOf('_')) + " where " + c + " like :p", "p", prefix + "%");
        }

        /// <summary>A number as a row or a page gives it.</summary>
        public static double Num(object v) { return Convert.ToDouble(Convert.ToString(v, CultureInfo.InvariantCulture).Trim(), CultureInfo.InvariantCulture); }

        /// <summary>The module is active and the test user holds its open right.</summary>
        public static void AllowModule(int umid)
        {
            Exec("insert into ACTIVEMODULE (AMID) values (:p) on conflict do nothing", "p", umid);
            Exec("insert into USERRIGHT (URUSERID, URMDID) values (:u, :m) on conflict do nothing", "u", WebPage.UserId, "m", umid);
        }

        public static void ForbidModule(int umid)
        {
            Exec("delete from USERRIGHT where URUSERID=:u and URMDID=:m", "u", WebPage.UserId, "m", umid);
        }

        /// <summary>A prefix for ids that no other test uses.</summary>
        public static string UniquePrefix(string tag) { return tag + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(); }
    }
}
