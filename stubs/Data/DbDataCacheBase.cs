// Stands in for the missing framework: process-wide caches of whole tables.
using System;
using System.Collections.Generic;
using BraraRia.N_MISPRO.Data;

namespace BraraRia.N_MISPROAS.Caching
{
    /// <summary>
    /// One filled instance per cache key, shared by the process. GetData fills it again when the
    /// table it depends on has changed since the last fill (row count and a checksum of all rows).
    /// </summary>
    public abstract class DbDataCacheBase
    {
        private static readonly Dictionary<string, DbDataCacheBase> filled = new Dictionary<string, DbDataCacheBase>();
        private static readonly object sync = new object();

        private readonly string dbName;
        private readonly string key;
        private readonly string table;
        private string stamp;

        protected DbDataCacheBase(string dbName, string key, string table)
        {
            this.dbName = dbName;
            this.key = key;
            this.table = table;
        }

        public bool CacheEnabled { get { return true; } }

        public object GetData(string subKey)
        {
            string fullKey = key + "|" + subKey;
            lock (sync)
            {
                string now = TableStamp();
                DbDataCacheBase current;
                if (filled.TryGetValue(fullKey, out current) && current.stamp == now)
                    return current;
                FillData(subKey);
                stamp = now;
                filled[fullKey] = this;
                return this;
            }
        }

        protected virtual void FillData(string subKey) { }

        private string TableStamp()
        {
            TDatabase db = TContextDatabases.GetDatabase(dbName);
            SqlBuilder sql = new SqlBuilder(db);
            sql.Add("select count(*) || ':' || coalesce(sum(hashtext(t::text)::bigint), 0) as STAMP from " + table + " t");
            return db.OpenDataSet(sql).Tables[0].Rows[0][0].ToString();
        }
    }
}
