// Stands in for the missing framework (BraraRia.N_MODEL): bill entities. An EntityObject
// subclass carries [EntityType] and [DataMember] properties; its records live in Entites (one
// current row, ActIndex).
//
// API for the page bases:
//   QueryByKey()   loads the bill's record: SetQuerySqlByKey() (SetQuerySql() when that is empty)
//                  -> Querying hook -> Entites. A bill page uses this one: XLBJD_BDOBill's
//                  SetQuerySql() has no key condition (the page sets entity.BJDID in InitQueryString).
//   Query()        loads Entites with SetQuerySql() (detail lists: entity.DetailItems.Query()).
//   NewRecord()    empties Entites and starts one row with the DataMember DefValues.
//   SetField/GetField on the current row; Insert()/Update()/Delete() write it: Set*Sql() ->
//                  Inserting/Updating/Deleting hook -> statement -> Inserted/Updated/Deleted hook,
//                  in the database's open transaction or in their own one; they return false (with
//                  WarningMsg set by the hook) when a hook refuses, and roll their own transaction back.
//   Parameters a builder leaves unset take the current row's field of that name (numbers and
//   dates typed after the DataMember DbType, blank ones as NULL). With IsWhr the maintainer
//   fields (WhrPrefix_WHR, _WHRID, _WHSJ) are stamped with the session's user on insert/update.

namespace BraraRia.N_MODEL.Page
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Reflection;
    using BraraRia.N_MISPRO;
    using BraraRia.N_MISPRO.Data;
    using BraraRia.N_WORKFLOW;

    public class EntityObject
    {
        public EntityObject()
        {
            EntityTable = (EntityTypeAttribute)Attribute.GetCustomAttribute(GetType(), typeof(EntityTypeAttribute), true)
                          ?? new EntityTypeAttribute();
            EntityFields = new Dictionary<string, DataMemberAttribute>(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                DataMemberAttribute dm = (DataMemberAttribute)Attribute.GetCustomAttribute(p, typeof(DataMemberAttribute), true);
                if (dm != null && !string.IsNullOrEmpty(dm.DbField)) EntityFields[dm.DbField] = dm;
            }
            Entites = new DataTable(EntityTable.Table);
            foreach (string f in EntityFields.Keys) Entites.Columns.Add(f, typeof(object));
            WarningMsg = "";
        }

        public EntityTypeAttribute EntityTable { get; private set; }
        /// <summary>The [DataMember] attributes by DbField.</summary>
        public Dictionary<string, DataMemberAttribute> EntityFields { get; private set; }
        /// <summary>The records (columns of type object: loaded values, or the strings set by SetField).</summary>
        public DataTable Entites { get; set; }
        /// <summary>Index of the current row in Entites.</summary>
        public int ActIndex { get; set; }
        /// <summary>Why the last hook refused (shown by the page).</summary>
        public string WarningMsg { get; set; }

        public TDatabase Database
        {
            get { return TContextDatabases.GetDatabase(string.IsNullOrEmpty(EntityTable.Db) ? "DBERP" : EntityTable.Db); }
        }

        #region fields
        /// <summary>The current row's value of a field; DBNull when there is no such row or column.</summary>
        public object GetField(string name)
        {
            if (ActIndex < 0 || ActIndex >= Entites.Rows.Count || !Entites.Columns.Contains(name)) return DBNull.Value;
            return Entites.Rows[ActIndex][name];
        }

        /// <summary>Sets a field of the current row, adding the row (when there is none) or the column.</summary>
        public void SetField(string name, string value)
        {
            if (Entites.Rows.Count == 0) AddRow();
            if (!Entites.Columns.Contains(name)) Entites.Columns.Add(name, typeof(object));
            Entites.Rows[ActIndex][name] = value == null ? (object)DBNull.Value : value;
        }

        /// <summary>Appends a row holding the fields' default values and makes it current.</summary>
        public int AddRow()
        {
            DataRow r = Entites.NewRow();
            foreach (KeyValuePair<string, DataMemberAttribute> f in EntityFields)
                if (!string.IsNullOrEmpty(f.Value.DefValue) && Entites.Columns.Contains(f.Key)) r[f.Key] = f.Value.DefValue;
            Entites.Rows.Add(r);
            ActIndex = Entites.Rows.Count - 1;
            return ActIndex;
        }

        /// <summary>Drops the records and starts one new record.</summary>
        public void NewRecord()
        {
            Entites.Rows.Clear();
            AddRow();
        }
        #endregion

        #region query
        /// <summary>Loads Entites with SetQuerySql().</summary>
        public bool Query()
        {
            return RunQuery(SetQuerySql());
        }

        /// <summary>Loads the record of the current key with SetQuerySqlByKey() (SetQuerySql() when that is empty).</summary>
        public bool QueryByKey()
        {
            SqlBuilder sql = SetQuerySqlByKey();
            if (string.IsNullOrWhiteSpace(sql.Text)) sql = SetQuerySql();
            return RunQuery(sql);
        }

        private bool RunQuery(SqlBuilder sql)
        {
            FillParams(sql);
            if (!Querying(sql)) return false;
            if (string.IsNullOrWhiteSpace(sql.Text)) return false;
            DataTable result = Database.OpenDataSet(sql).Tables[0];
            Entites.Rows.Clear();
            foreach (DataColumn c in result.Columns)
                if (!Entites.Columns.Contains(c.ColumnName)) Entites.Columns.Add(c.ColumnName, typeof(object));
            foreach (DataRow src in result.Rows)
            {
                DataRow r = Entites.NewRow();
                foreach (DataColumn c in result.Columns) r[c.ColumnName] = src[c];
                Entites.Rows.Add(r);
            }
            Entites.AcceptChanges();
            ActIndex = 0;
            return true;
        }
        #endregion

        #region insert, update, delete
        public bool Insert()
        {
            StampMaintainer();
            return Write(SetInsertSql, Inserting, Inserted);
        }

        public bool Update()
        {
            StampMaintainer();
            return Write(SetUpdateSql, Updating, Updated);
        }

        public bool Delete()
        {
            return Write(SetDeleteSql, Deleting, Deleted);
        }

        private bool Write(Func<SqlBuilder> build, Func<SqlBuilder, bool> before, Func<SqlBuilder, bool> after)
        {
            WarningMsg = "";
            TDatabase db = Database;
            bool own = !db.InTransaction;
            if (own) db.BeginTrans();
            try
            {
                SqlBuilder sql = build();
                bool done = before(sql);
                if (done)
                {
                    FillParams(sql);
                    db.ExecSQL(sql);
                    done = after(sql);
                }
                if (own)
                {
                    if (done) db.CommitTrans(); else db.RollbackTrans();
                }
                return done;
            }
            catch
            {
                if (own && db.InTransaction) db.RollbackTrans();
                throw;
            }
        }

        /// <summary>With IsWhr, the current user and time into Prefix_WHR, _WHRID, _WHSJ.</summary>
        private void StampMaintainer()
        {
            if (!EntityTable.IsWhr) return;
            CMISproSession s = CMISproSessionManager.GetCurrentSession();
            if (s == null) return;
            string p = string.IsNullOrEmpty(EntityTable.WhrPrefix) ? EntityTable.Table : EntityTable.WhrPrefix;
            SetField(p + "_WHR", s.UserName);
            SetField(p + "_WHRID", s.UserId);
            SetField(p + "_WHSJ", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>Gives each :name parameter still without a value the current row's field of that name,
        /// typed after its [DataMember] (blank numbers and dates go as NULL); NULL when there is no such field.</summary>
        protected void FillParams(SqlBuilder sql)
        {
            foreach (string name in ModelSql.ParamNames(sql.Text))
            {
                TSqlParam p = sql.ParamByName(name);
                if (p.Value == null) p.Value = Entites.Columns.Contains(name) ? ParamValue(name) : DBNull.Value;
            }
        }

        private object ParamValue(string name)
        {
            object v = GetField(name);
            string s = v as string;
            DataMemberAttribute dm;
            if (s == null || !EntityFields.TryGetValue(name, out dm)) return v;
            switch (dm.DbType)
            {
                case TGtdbType.gtInteger:
                case TGtdbType.Number:
                    {
                        if (s.Trim() == "") return DBNull.Value;
                        decimal d;
                        if (decimal.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                        return s;
                    }
                case TGtdbType.DateTime:
                case TGtdbType.gtDateTime:
                    {
                        if (s.Trim() == "") return DBNull.Value;
                        DateTime t;
                        if (DateTime.TryParse(s.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out t)) return t;
                        return s;
                    }
                default:
                    return s;
            }
        }
        #endregion

        #region builders and hooks (overridden by the bills)
        public virtual SqlBuilder SetQuerySql() { return new SqlBuilder(Database); }
        public virtual SqlBuilder SetQuerySqlByKey() { return new SqlBuilder(Database); }
        public virtual SqlBuilder SetInsertSql() { return new SqlBuilder(Database); }
        public virtual SqlBuilder SetUpdateSql() { return new SqlBuilder(Database); }
        public virtual SqlBuilder SetDeleteSql() { return new SqlBuilder(Database); }

        public virtual bool Querying(SqlBuilder sql) { return true; }
        public virtual bool Inserting(SqlBuilder sql) { return true; }
        public virtual bool Inserted(SqlBuilder sql) { return true; }
        public virtual bool Updating(SqlBuilder sql) { return true; }
        public virtual bool Updated(SqlBuilder sql) { return true; }
        public virtual bool Deleting(SqlBuilder sql) { return true; }
        public virtual bool Deleted(SqlBuilder sql) { return true; }

        public virtual bool CanEdit() { return true; }
        public virtual bool CanSubmit() { return true; }

        /// <summary>Names of the extra parameters the bill offers its workflow.</summary>
        public virtual void WFOnGetParamName(ref List<string> ParamList) { }

        /// <summary>A workflow parameter's value: the base answers with the field of that name.</summary>
        public virtual void WFOnGetParam(TWorkflow Sender, string ParamName, ref string Value, ref bool Succeess)
        {
            if (Entites.Columns.Contains(ParamName))
            {
                Value = GetField(ParamName).ToString().Trim();
                Succeess = true;
            }
        }

        public virtual void WFBeforeAction(TWorkflow Sender, TWFAction Action, ref bool CanAction) { }
        public virtual void WFAfterAction(TWorkflow Sender, TWFAction Action, bool ActionIsDone) { }
        #endregion
    }
}
