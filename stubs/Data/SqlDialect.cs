// Stands in for the missing framework: turns the module's neutral (SQL Server flavoured) SQL into
// PostgreSQL just before a command runs, for the shapes that a function in stubs/tsql.sql cannot
// cover; and gives result columns back the spelling the SQL text uses.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace BraraRia.N_MISPRO.Data
{
    internal static class SqlDialect
    {
        private enum K { Space, Word, Num, Str, QIdent, Param, Op }

        private class Tok
        {
            public K Kind;
            public string Text;
            public Tok(K kind, string text) { Kind = kind; Text = text; }
            public bool Is(string word) { return Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
            public bool IsOp(string op) { return Kind == K.Op && Text == op; }
        }

        // SQL Server type names in convert(type, x) and the PostgreSQL type they become; a length
        // or precision given in the text is kept.
        private static readonly Dictionary<string, string> TypeMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "char", "char" }, { "nchar", "char" }, { "varchar", "varchar" }, { "nvarchar", "varchar" },
            { "text", "text" }, { "ntext", "text" },
            { "datetime", "timestamp" }, { "smalldatetime", "timestamp" }, { "datetime2", "timestamp" }, { "date", "date" },
            { "float", "float8" }, { "real", "float4" }, { "decimal", "numeric" }, { "numeric", "numeric" }, { "money", "numeric(19,4)" },
            { "int", "int" }, { "integer", "int" }, { "bigint", "bigint" }, { "smallint", "smallint" }, { "bit", "smallint" },
        };

        private static readonly HashSet<string> DateFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "dateadd", "datediff", "datepart" };

        public static string Translate(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            List<Tok> t = Tokenize(sql);
            RewriteConvert(t);
            QuoteDateParts(t);
            RewriteTop(t);
            StripSetAliases(t);
            DropUpdateTargetFromFrom(t);
            var sb = new StringBuilder();
            foreach (Tok x in t) sb.Append(x.Text);
            return sb.ToString();
        }

        private static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                int st = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(s[i])) i++;
                    list.Add(new Tok(K.Space, s.Substring(st, i - st)));
                }
                else if (c == '-' && i + 1 < n && s[i + 1] == '-')
                {
                    while (i < n && s[i] != '\n') i++;
                    list.Add(new Tok(K.Space, s.Substring(st, i - st)));
                }
                else if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? n : e + 2;
                    list.Add(new Tok(K.Space, s.Substring(st, i - st)));
                }
                else if (c == '\'' || c == '"')
                {
                    i++;
                    while (i < n)
                    {
                        if (s[i] == c)
                        {
                            if (i + 1 < n && s[i + 1] == c) { i += 2; continue; }
                            i++;
                            break;
                        }
                        i++;
                    }
                    list.Add(new Tok(c == '\'' ? K.Str : K.QIdent, s.Substring(st, i - st)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '@' || s[i] == '$')) i++;
                    list.Add(new Tok(K.Word, s.Substring(st, i - st)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < n && char.IsDigit(s[i + 2]))))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(s[i])) i++;
                    }
                    list.Add(new Tok(K.Num, s.Substring(st, i - st)));
                }
                else if (c == ':' && i + 1 < n && s[i + 1] == ':')
                {
                    i += 2;
                    list.Add(new Tok(K.Op, "::"));
                }
                else if (c == ':' && i + 1 < n && (char.IsLetter(s[i + 1]) || s[i + 1] == '_'))
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_')) i++;
                    list.Add(new Tok(K.Param, s.Substring(st, i - st)));
                }
                else
                {
                    i++;
                    list.Add(new Tok(K.Op, c.ToString()));
                }
            }
            return list;
        }

        private static int NextSig(List<Tok> t, int i)
        {
            while (i < t.Count && t[i].Kind == K.Space) i++;
            return i;
        }

        private static int PrevSig(List<Tok> t, int i)
        {
            while (i >= 0 && t[i].Kind == K.Space) i--;
            return i;
        }

        /// <summary>Index of the ')' that closes the '(' at open.</summary>
        private static int Close(List<Tok> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")") && --depth == 0) return i;
            }
            return -1;
        }

        private static string Join(List<Tok> t, int from, int to)
        {
            var sb = new StringBuilder();
            for (int i = from; i < to; i++) sb.Append(t[i].Text);
            return sb.ToString();
        }

        /// <summary>convert(type, x[, style]) -> CAST(x AS pgtype).</summary>
        private static void RewriteConvert(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("convert")) continue;
                int open = NextSig(t, i + 1);
                if (open >= t.Count || !t[open].IsOp("(")) continue;
                int close = Close(t, open);
                int ti = NextSig(t, open + 1);
                string pgType;
                if (close < 0 || ti >= close || t[ti].Kind != K.Word || !TypeMap.TryGetValue(t[ti].Text, out pgType)) continue;
                int after = NextSig(t, ti + 1);
                if (t[after].IsOp("("))
                {
                    int sizeClose = Close(t, after);
                    if (pgType.IndexOf('(') < 0) pgType += Join(t, after, sizeClose + 1).Replace(" ", "");
                    after = NextSig(t, sizeClose + 1);
                }
                else if (pgType == "char")
                    pgType = "varchar"; // SQL Server's char without a length is char(30); PostgreSQL's is char(1)
                if (!t[after].IsOp(",")) continue;
                // The value runs to the next comma at this level (a style argument) or to the end.
                int end = close, depth = 0;
                for (int j = after + 1; j < close; j++)
                {
                    if (t[j].IsOp("(")) depth++;
                    else if (t[j].IsOp(")")) depth--;
                    else if (depth == 0 && t[j].IsOp(",")) { end = j; break; }
                }
                var repl = new List<Tok> { new Tok(K.Word, "CAST"), new Tok(K.Op, "(") };
                repl.AddRange(t.GetRange(after + 1, end - after - 1));
                repl.Add(new Tok(K.Space, " "));
                repl.Add(new Tok(K.Word, "AS"));
                repl.Add(new Tok(K.Space, " "));
                repl.Add(new Tok(K.Word, pgType));
                repl.Add(new Tok(K.Op, ")"));
                t.RemoveRange(i, close - i + 1);
                t.InsertRange(i, repl);
            }
        }

        /// <summary>dateadd(month, ...) -> dateadd('month', ...), so the datepart reaches the function as text.</summary>
        private static void QuoteDateParts(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != K.Word || !DateFunctions.Contains(t[i].Text)) continue;
                int open = NextSig(t, i + 1);
                if (open >= t.Count || !t[open].IsOp("(")) continue;
                int w = NextSig(t, open + 1);
                if (w < t.Count && t[w].Kind == K.Word)
                    t[w] = new Tok(K.Str, "'" + t[w].Text.ToLowerInvariant() + "'");
            }
        }

        /// <summary>select [distinct] top N ... -> select [distinct] ... LIMIT N at the end of that (sub)query.</summary>
        private static void RewriteTop(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("top")) continue;
                int p = PrevSig(t, i - 1);
                if (p < 0) continue;
                if (t[p].Is("distinct")) p = PrevSig(t, p - 1);
                if (p < 0 || !t[p].Is("select")) continue;
                int ni = NextSig(t, i + 1);
                int last;
                string count;
                if (ni < t.Count && t[ni].Kind == K.Num) { count = t[ni].Text; last = ni; }
                else if (ni < t.Count && t[ni].IsOp("(") && Close(t, ni) > 0) { last = Close(t, ni); count = Join(t, ni + 1, last).Trim(); }
                else continue;
                // The query ends at the ')' that closes the parenthesis it sits in, or at the end.
                int end = t.Count, depth = 0;
                for (int j = last + 1; j < t.Count; j++)
                {
                    if (t[j].IsOp("(")) depth++;
                    else if (t[j].IsOp(")") && --depth < 0) { end = j; break; }
                    else if (depth == 0 && t[j].IsOp(";")) { end = j; break; }
                }
                t.Insert(end, new Tok(K.Word, " LIMIT " + count + " "));
                t.RemoveRange(i, last - i + 1);
            }
        }

        /// <summary>update ... set a.col = ... -> set col = ... (PostgreSQL takes no alias on a SET target).</summary>
        private static void StripSetAliases(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("set")) continue;
                // Only a SET that belongs to an UPDATE: "update set", "update T set", "update T a set".
                int p = PrevSig(t, i - 1), words = 0;
                while (p >= 0 && t[p].Kind == K.Word && !t[p].Is("update") && words < 2) { p = PrevSig(t, p - 1); words++; }
                if (p < 0 || !t[p].Is("update")) continue;
                int j = i + 1;
                while (true)
                {
                    int a = NextSig(t, j);
                    if (a + 2 < t.Count && t[a].Kind == K.Word && t[a + 1].IsOp(".") && t[a + 2].Kind == K.Word)
                    {
                        int eq = NextSig(t, a + 3);
                        if (eq < t.Count && t[eq].IsOp("=")) t.RemoveRange(a, 2);
                    }
                    // Skip the assigned value to the next comma at this level, or stop at the end of the list.
                    int depth = 0, cases = 0;
                    bool more = false;
                    for (j = a; j < t.Count; j++)
                    {
                        Tok x = t[j];
                        if (x.IsOp("(")) depth++;
                        else if (x.IsOp(")")) { if (--depth < 0) break; }
                        else if (depth == 0 && x.Is("case")) cases++;
                        else if (depth == 0 && x.Is("end") && cases > 0) cases--;
                        else if (depth == 0 && cases == 0 && (x.Is("where") || x.Is("from") || x.Is("when") || x.IsOp(";"))) break;
                        else if (depth == 0 && cases == 0 && x.IsOp(",")) { more = true; j++; break; }
                    }
                    if (!more) break;
                }
                i = j - 1;
            }
        }

        /// <summary>
        /// update T set ... from T where ... -> update T set ... where ...; and from T, U -> from U.
        /// SQL Server reads a FROM item naming the target as the target itself; PostgreSQL takes
        /// it as a second table (42712, or a cross join under another alias).
        /// </summary>
        private static void DropUpdateTargetFromFrom(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("update")) continue;
                int ti = NextSig(t, i + 1);
                if (ti >= t.Count || t[ti].Kind != K.Word || t[ti].Is("set")) continue;
                string target = t[ti].Text;
                // The FROM of this UPDATE: the first "from" at its own level after SET, before WHERE.
                int from = -1, depth = 0;
                for (int j = ti + 1; j < t.Count && from < 0; j++)
                {
                    if (t[j].IsOp("(")) depth++;
                    else if (t[j].IsOp(")")) { if (--depth < 0) break; }
                    else if (depth == 0 && (t[j].Is("where") || t[j].IsOp(";") || t[j].Is("update"))) break;
                    else if (depth == 0 && t[j].Is("from")) from = j;
                }
                if (from < 0) continue;
                // Items of the comma list; drop the one that is the target, unaliased.
                int start = NextSig(t, from + 1);
                while (start < t.Count)
                {
                    int end = start;
                    depth = 0;
                    while (end < t.Count)
                    {
                        if (t[end].IsOp("(")) depth++;
                        else if (t[end].IsOp(")")) { if (--depth < 0) break; }
                        else if (depth == 0 && (t[end].IsOp(",") || t[end].Is("where") || t[end].IsOp(";"))) break;
                        end++;
                    }
                    bool comma = end < t.Count && t[end].IsOp(",");
                    int last = PrevSig(t, end - 1);
                    if (last == start && t[start].Kind == K.Word && string.Equals(t[start].Text, target, StringComparison.OrdinalIgnoreCase))
                    {
                        if (comma) t.RemoveRange(start, NextSig(t, end + 1) - start);               // "T, U" -> "U"
                        else if (PrevSig(t, start - 1) == from) { t.RemoveRange(from, end - from); t.Insert(from, new Tok(K.Space, " ")); } // "from T" -> ""
                        else t.RemoveRange(PrevSig(t, start - 1), last - PrevSig(t, start - 1) + 1); // "U, T" -> "U"
                        break;
                    }
                    if (!comma) break;
                    start = NextSig(t, end + 1);
                }
            }
        }

        public static bool IsMerge(string sql)
        {
            List<Tok> t = Tokenize(sql);
            int i = NextSig(t, 0);
            return i < t.Count && t[i].Is("merge");
        }

        /// <summary>The statement with each :name replaced by its value as a literal (untyped text for strings).</summary>
        public static string InlineParams(string sql, IEnumerable<TSqlParam> ps)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (ps != null) foreach (TSqlParam p in ps) values[p.Name] = p.Value;
            var sb = new StringBuilder();
            foreach (Tok x in Tokenize(sql))
            {
                object v;
                if (x.Kind != K.Param || !values.TryGetValue(x.Text.Substring(1), out v)) { sb.Append(x.Text); continue; }
                if (v == null || v == DBNull.Value) sb.Append("NULL");
                else if (v is DateTime) sb.Append("'" + ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.ffffff", System.Globalization.CultureInfo.InvariantCulture) + "'::timestamp");
                else if (v is int || v is long || v is short || v is byte || v is decimal) sb.Append(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                else if (v is double || v is float) sb.Append(Convert.ToDouble(v).ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "::float8");
                else if (v is bool) sb.Append((bool)v ? "'1'" : "'0'");
                else sb.Append("'" + Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture).Replace("'", "''") + "'");
            }
            return sb.ToString();
        }

        /// <summary>
        /// PostgreSQL gives unquoted result names in lower case: give each column the spelling
        /// the SQL text uses for it (an AS alias first), or upper case when the text has none.
        /// </summary>
        public static void RestoreColumnNames(DataTable table, string sql)
        {
            var spelling = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(sql))
            {
                List<Tok> t = Tokenize(sql);
                for (int i = 0; i < t.Count; i++)
                {
                    if (t[i].Kind != K.Word) continue;
                    int p = PrevSig(t, i - 1);
                    bool alias = p >= 0 && t[p].Is("as");
                    if (alias) spelling[t[i].Text] = t[i].Text;
                    else if (!spelling.ContainsKey(t[i].Text)) spelling.Add(t[i].Text, t[i].Text);
                }
            }
            foreach (DataColumn col in table.Columns)
            {
                string name;
                if (!spelling.TryGetValue(col.ColumnName, out name)) name = col.ColumnName.ToUpperInvariant();
                if (name == col.ColumnName) continue;
                try { col.ColumnName = name; }
                catch (DuplicateNameException) { }
            }
        }
    }
}
