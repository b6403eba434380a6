// Stands in for the missing framework (BraraRia.N_MODEL): fills the :name parameters of the
// entity layer's SQL from a set of values.

namespace BraraRia.N_MODEL.Page
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using BraraRia.N_MISPRO.Data;

    internal static class ModelSql
    {
        private static readonly Regex Literal = new Regex("'[^']*'");
        private static readonly Regex ParamName = new Regex(@"(?<![:\w]):([A-Za-z_][A-Za-z0-9_]*)");

        /// <summary>The :name parameters the text uses (outside quoted literals), each once.</summary>
        public static List<string> ParamNames(string text)
        {
            List<string> names = new List<string>();
            if (string.IsNullOrEmpty(text)) return names;
            foreach (Match m in ParamName.Matches(Literal.Replace(text, "''")))
            {
                string n = m.Groups[1].Value;
                if (!names.Exists(x => string.Equals(x, n, StringComparison.OrdinalIgnoreCase))) names.Add(n);
            }
            return names;
        }

        /// <summary>A builder over text whose parameters take their values from values (looked up
        /// by name, case-insensitively); a parameter with no value there is NULL.</summary>
        public static SqlBuilder Build(TDatabase db, string text, IDictionary values)
        {
            SqlBuilder sql = new SqlBuilder(db);
            sql.Clear();
            sql.Add(text);
            SetParams(sql, text, values);
            return sql;
        }

        public static void SetParams(SqlBuilder sql, string text, IDictionary values)
        {
            foreach (string name in ParamNames(text))
            {
                object v;
                TryGet(values, name, out v);
                sql.ParamByName(name).Value = v ?? DBNull.Value;
            }
        }

        public static bool TryGet(IDictionary values, string name, out object value)
        {
            value = null;
            if (values == null) return false;
            if (values.Contains(name)) { value = values[name]; return true; }
            foreach (DictionaryEntry e in values)
            {
                if (string.Equals(Convert.ToString(e.Key), name, StringComparison.OrdinalIgnoreCase))
                {
                    value = e.Value;
                    return true;
                }
            }
            return false;
        }
    }
}
