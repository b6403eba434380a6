// Stands in for the missing framework: named databases, SQL builders with :name parameters and
// transactions, run on PostgreSQL through Npgsql.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using Npgsql;
using NpgsqlTypes;

namespace BraraRia.N_MISPRO.Data
{
    public enum TGtdbType { String, gtString, Text, Number, gtInteger, DateTime, gtDateTime }

    public class TSqlParam
    {
        public TSqlParam(string name) { Name = name; }
        public string Name { get; private set; }
        public TGtdbType? DbType { get; set; }
        public int Size { get; set; }
        public object Value { get; set; }
    }

    /// <summary>SQL text built line by line, with its :name parameters.</summary>
    public class SqlBuilder
    {
        private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();
        private readonly Dictionary<string, TSqlParam> parameters = new Dictionary<string, TSqlParam>(StringComparer.OrdinalIgnoreCase);

        public SqlBuilder(TDatabase db) { Database = db; }
        public TDatabase Database { get; private set; }
        public string SqlId { get; set; }
        public string ClassId { get; set; }

        public string Text
        {
            get { return text.ToString(); }
            set { text.Clear(); text.Append(value); }
        }

        public IEnumerable<TSqlParam> Params { get { return parameters.Values; } }

        public void Add(string line) { text.Append(line).Append('\n'); }

        public void Clear()
        {
            text.Clear();
            parameters.Clear();
        }

        public TSqlParam ParamByName(string name)
        {
            TSqlParam p;
            if (!parameters.TryGetValue(name, out p))
            {
                p = new TSqlParam(name);
                parameters.Add(name, p);
            }
            return p;
        }

        public TSqlParam AddParam(string name, TGtdbType type, int size, object value)
        {
            TSqlParam p = ParamByName(name);
            p.DbType = type;
            p.Size = size;
            p.Value = value;
            return p;
        }
    }

    /// <summary>
    /// One named database. While a transaction is open it keeps one connection; otherwise each
    /// command takes a pooled connection for its own run.
    /// </summary>
    public class TDatabase
    {
        private NpgsqlConnection conn;
        private NpgsqlTransaction trans;
        private int transLevel;

        public TDatabase(string name, string connectionString)
        {
            Name = name;
            ConnectionString = connectionString;
        }

        public string Name { get; private set; }
        public string ConnectionString { get; private set; }

        // The module branches on "ORACLE"/"DM"; every other driver takes its SQL Server branch.
        public string DriverName { get { return "SQLSERVER"; } }

        public bool InTransaction { get { return trans != null; } }

        public void BeginTrans()
        {
            if (trans == null)
            {
                conn = Open();
                trans = conn.BeginTransaction();
                transLevel = 0;
            }
            transLevel++;
        }

        public void CommitTrans()
        {
            if (trans == null) return;
            if (--transLevel > 0) return;
            try { trans.Commit(); }
            finally { EndTrans(); }
        }

        public void RollbackTrans()
        {
            if (trans == null) return;
            try { trans.Rollback(); }
            finally { EndTrans(); }
        }

        private void EndTrans()
        {
            trans.Dispose();
            trans = null;
            transLevel = 0;
            conn.Dispose();
            conn = null;
        }

        private NpgsqlConnection Open()
        {
            var c = new NpgsqlConnection(ConnectionString);
            c.Open();
            return c;
        }

        public int ExecSQL(string sql)
        {
            return Exec(sql, null);
        }

        public int ExecSQL(SqlBuilder sql)
        {
            return Exec(sql.Text, sql.Params);
        }

        private int Exec(string sql, IEnumerable<TSqlParam> ps)
        {
            string text = SqlDialect.Translate(sql);
            if (!SqlDialect.IsMerge(text))
                return Run(text, ps, cmd => cmd.ExecuteNonQuery(), true);
            // Npgsql 4.1 does not read PostgreSQL 15's MERGE row count; the server function
            // sq_exec_rowcount runs the statement and reports it.
            var merge = new List<TSqlParam> { new TSqlParam("pSql") { Value = SqlDialect.InlineParams(text, ps) } };
            return Run("select sq_exec_rowcount(:pSql)", merge, cmd => Convert.ToInt32(cmd.ExecuteScalar()), true);
        }

        public DataSet OpenDataSet(SqlBuilder sql)
        {
            return OpenDataSet(sql.Text, sql.Params);
        }

        internal DataSet OpenDataSet(string sql)
        {
            return OpenDataSet(sql, null);
        }

        private DataSet OpenDataSet(string sql, IEnumerable<TSqlParam> ps)
        {
            string text = SqlDialect.Translate(sql);
            return Run(text, ps, cmd =>
            {
                var ds = new DataSet();
                var table = new DataTable("Table");
                using (var reader = cmd.ExecuteReader())
                {
                    // Plain columns, no constraints: callers add and change rows of the result.
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string name = reader.GetName(i), unique = name;
                        for (int n = 1; table.Columns.Contains(unique); n++) unique = name + n;
                        table.Columns.Add(unique, reader.GetFieldType(i));
                    }
                    SqlDialect.RestoreColumnNames(table, sql);
                    table.BeginLoadData();
                    var values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    table.EndLoadData();
                    table.AcceptChanges();
                }
                ds.Tables.Add(table);
                return ds;
            }, true);
        }

        /// <summary>Runs one command; inside a transaction a failed statement rolls back only itself, as on SQL Server.
        /// Blank text where the statement wants a date or a number fails on PostgreSQL; SQL Server reads it as
        /// 1900-01-01 or 0, so the command runs once more with those values (BlankAsSqlServer).</summary>
        private T Run<T>(string sql, IEnumerable<TSqlParam> ps, Func<NpgsqlCommand, T> body, bool translated = false)
        {
            string text = translated ? sql : SqlDialect.Translate(sql);
            try { return RunOnce(text, ps, body); }
            catch (PostgresException e) when ((e.SqlState == "22007" || e.SqlState == "22P02") && ps != null
                                             && ps.Any(p => p.Value is string && ((string)p.Value).Trim() == ""))
            {
                return RunOnce(text, ps, cmd => { if (!BlankAsSqlServer(cmd)) throw e; return body(cmd); });
            }
        }

        /// <summary>Gives each blank text parameter that the statement compares with or stores into a date
        /// '1900-01-01', into a number '0'; false when there was none (or the types could not be read).</summary>
        private static bool BlankAsSqlServer(NpgsqlCommand cmd)
        {
            var typed = new NpgsqlCommand(cmd.CommandText, cmd.Connection, cmd.Transaction);
            try { NpgsqlCommandBuilder.DeriveParameters(typed); }
            catch (PostgresException) { return false; }
            bool changed = false;
            foreach (NpgsqlParameter t in typed.Parameters)
            {
                if (!cmd.Parameters.Contains(t.ParameterName)) continue;
                NpgsqlParameter p = cmd.Parameters[t.ParameterName];
                if (!(p.Value is string) || ((string)p.Value).Trim() != "") continue;
                switch (t.NpgsqlDbType)
                {
                    case NpgsqlDbType.Timestamp: case NpgsqlDbType.TimestampTz: case NpgsqlDbType.Date:
                        p.Value = "1900-01-01"; changed = true; break;
                    case NpgsqlDbType.Numeric: case NpgsqlDbType.Integer: case NpgsqlDbType.Smallint:
                    case NpgsqlDbType.Bigint: case NpgsqlDbType.Double: case NpgsqlDbType.Real: case NpgsqlDbType.Money:
                        p.Value = "0"; changed = true; break;
                }
            }
            return changed;
        }

        private T RunOnce<T>(string text, IEnumerable<TSqlParam> ps, Func<NpgsqlCommand, T> body)
        {
            if (trans == null)
            {
                using (var c = Open())
                using (var cmd = NewCommand(c, null, text, ps))
                    return body(cmd);
            }
            using (var sp = new NpgsqlCommand("SAVEPOINT sq_stmt", conn, trans)) sp.ExecuteNonQuery();
            try
            {
                T result;
                using (var cmd = NewCommand(conn, trans, text, ps))
                    result = body(cmd);
                using (var rel = new NpgsqlCommand("RELEASE SAVEPOINT sq_stmt", conn, trans)) rel.ExecuteNonQuery();
                return result;
            }
            catch
            {
                using (var rb = new NpgsqlCommand("ROLLBACK TO SAVEPOINT sq_stmt", conn, trans)) rb.ExecuteNonQuery();
                throw;
            }
        }

        private static NpgsqlCommand NewCommand(NpgsqlConnection c, NpgsqlTransaction t, string text, IEnumerable<TSqlParam> ps)
        {
            var cmd = new NpgsqlCommand(text, c, t);
            if (ps != null)
                foreach (TSqlParam p in ps)
                    cmd.Parameters.Add(ToNpgsql(p));
            return cmd;
        }

        // Text goes untyped, so PostgreSQL gives it the type its place in the statement asks for
        // ('2024-01-01' against a timestamp, '12.5' against a numeric), as SQL Server converts it.
        private static NpgsqlParameter ToNpgsql(TSqlParam p)
        {
            object v = p.Value;
            if (v == null || v == DBNull.Value)
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Unknown) { Value = DBNull.Value };
            if (v is string || v is char)
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Unknown) { Value = v.ToString() };
            if (v is int || v is short || v is byte)
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Integer) { Value = Convert.ToInt32(v) };
            if (v is long)
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Bigint) { Value = v };
            if (v is double || v is float)
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Double) { Value = Convert.ToDouble(v) };
            if (v is decimal)
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Numeric) { Value = v };
            if (v is DateTime)
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Timestamp) { Value = v };
            if (v is bool)
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Unknown) { Value = ((bool)v) ? "1" : "0" };
            if (v is byte[])
                return new NpgsqlParameter(p.Name, NpgsqlDbType.Bytea) { Value = v };
            return new NpgsqlParameter(p.Name, NpgsqlDbType.Unknown) { Value = Convert.ToString(v) };
        }
    }

    /// <summary>
    /// Hands out the named databases: one TDatabase per name within an HTTP request (or per thread
    /// outside one), so that helpers asking again join their caller's transaction.
    /// </summary>
    public static class TContextDatabases
    {
        [ThreadStatic] private static Dictionary<string, TDatabase> threadDatabases;

        public static TDatabase GetDatabase(string name)
        {
            Dictionary<string, TDatabase> map;
            HttpContext ctx = HttpContext.Current;
            if (ctx != null)
            {
                map = ctx.Items["BraraRia.TContextDatabases"] as Dictionary<string, TDatabase>;
                if (map == null)
                {
                    map = new Dictionary<string, TDatabase>(StringComparer.OrdinalIgnoreCase);
                    ctx.Items["BraraRia.TContextDatabases"] = map;
                }
            }
            else
            {
                if (threadDatabases == null)
                    threadDatabases = new Dictionary<string, TDatabase>(StringComparer.OrdinalIgnoreCase);
                map = threadDatabases;
            }
            TDatabase db;
            if (!map.TryGetValue(name, out db))
            {
                ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings[name];
                if (cs == null)
                    throw new InvalidOperationException("No connection string named " + name);
                db = new TDatabase(name, cs.ConnectionString);
                map.Add(name, db);
            }
            return db;
        }
    }
}
