// Stands in for the missing framework (BraraRia.N_MODEL): list entities. An EntityManager
// subclass carries a [TableMap] with its SQL; pages set QuerySelSql, put the values of its
// :name parameters in Param and call GridDataBind.
//
// API for the page bases:
//   EntityTable            the [TableMap] instance of this manager (pages may change its SQL).
//   Param                  values for the :name parameters (Add replaces an existing key).
//   Filter                 extra condition ANDed to the list query (with EntityTable.DefaultFilter);
//                          OrderBy overrides the grid's sort; both blank = the SQL as written.
//   Select()               runs the list query (QuerySelSql + filters + sort) with Param -> DataTable.
//   GridDataBind(grid, s)  Select() and bind it to the grid (paging by the grid's PageIndex/PageSize);
//                          a bound column the query lacks is bound to an empty column.
//   Select(values)         runs EntitySelSql (one record) with values (null = Param).
//   Insert/Update/Delete(values[, db])  run InsertSql/UpdateSql/DeleteSql with values (null = Param)
//                          on db (default: the DB of the attribute; pass the page's db to join its
//                          transaction); they return the affected row count.
//   SetCondition(query)    starts a new query from a page's conditions: clears Param and Filter,
//                          keeps the query as Condition (the page then adds its parameters).
//   RecordCount            rows bound by the last GridDataBind.

namespace BraraRia.N_MODEL.Page
{
    using System;
    using System.Collections;
    using System.Data;
    using BraraRia.N_CONTROL;
    using BraraRia.N_MISPRO;
    using BraraRia.N_MISPRO.Data;

    public class EntityManager
    {
        /// <summary>A Hashtable whose Add sets the value, so that a query can be built again with the same names.</summary>
        [Serializable]
        private class ParamTable : Hashtable
        {
            public ParamTable() : base(StringComparer.OrdinalIgnoreCase) { }
            public override void Add(object key, object value) { this[key] = value; }
        }

        public EntityManager()
        {
            EntityTable = (TableMapAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TableMapAttribute), true)
                          ?? new TableMapAttribute();
            Param = new ParamTable();
            Filter = "";
            OrderBy = "";
        }

        public TableMapAttribute EntityTable { get; private set; }
        public Hashtable Param { get; private set; }
        public string Filter { get; set; }
        public string OrderBy { get; set; }
        public int RecordCount { get; private set; }
        /// <summary>The conditions of the last SetCondition.</summary>
        public TBaseNamedQuery Condition { get; private set; }

        public void SetCondition(TBaseNamedQuery query)
        {
            Condition = query;
            Param.Clear();
            Filter = "";
        }

        public TDatabase Database
        {
            get { return TContextDatabases.GetDatabase(string.IsNullOrEmpty(EntityTable.DB) ? "DBERP" : EntityTable.DB); }
        }

        /// <summary>The list query as it will run: QuerySelSql (or the whole table when blank), wrapped
        /// when a filter or a sort applies.</summary>
        public string BuildQuerySql(string sort)
        {
            string sql = EntityTable.QuerySelSql;
            if (string.IsNullOrWhiteSpace(sql)) sql = "select * from " + EntityTable.DbTableName;
            string where = "";
            if (!string.IsNullOrWhiteSpace(EntityTable.DefaultFilter)) where = "(" + EntityTable.DefaultFilter.Trim() + ")";
            if (!string.IsNullOrWhiteSpace(Filter)) where += (where == "" ? "" : " and ") + "(" + Filter.Trim() + ")";
            if (where == "" && string.IsNullOrWhiteSpace(sort)) return sql;
            string wrapped = "select * from (" + sql + ") T";
            if (where != "") wrapped += " where " + where;
            if (!string.IsNullOrWhiteSpace(sort)) wrapped += " order by " + sort.Trim();
            return wrapped;
        }

        public DataTable Select()
        {
            return Select(OrderBy);
        }

        private DataTable Select(string sort)
        {
            string text = BuildQuerySql(sort);
            return Database.OpenDataSet(ModelSql.Build(Database, text, Param)).Tables[0];
        }

        public virtual void GridDataBind(gtGridView grid, CMISproSession session)
        {
            DataTable table = Select(SortOf(grid));
            GridDataBind(grid, table, table.Rows.Count);
        }

        public virtual void GridDataBind(gtGridView grid, DataTable table, int recordCount)
        {
            RecordCount = recordCount;
            if (grid.AllowPaging && grid.PageSize > 0)
            {
                int pages = Math.Max(1, (recordCount + grid.PageSize - 1) / grid.PageSize);
                if (grid.PageIndex >= pages) grid.PageIndex = pages - 1;
                if (grid.PageIndex < 0) grid.PageIndex = 0;
            }
            AddMissingColumns(grid, table);
            grid.DataSource = table;
            grid.DataBind();
        }

        /// <summary>A bound column whose field the query does not return gets an empty column (the grid binds by name).</summary>
        private static void AddMissingColumns(gtGridView grid, DataTable table)
        {
            if (table == null) return;
            foreach (System.Web.UI.WebControls.DataControlField f in grid.Columns)
            {
                var b = f as System.Web.UI.WebControls.BoundField;
                if (b != null && !string.IsNullOrEmpty(b.DataField) && !table.Columns.Contains(b.DataField))
                    table.Columns.Add(b.DataField);
            }
        }

        /// <summary>OrderBy when set, else the grid's current sort column and direction.</summary>
        private string SortOf(gtGridView grid)
        {
            if (!string.IsNullOrWhiteSpace(OrderBy)) return OrderBy;
            if (grid == null || string.IsNullOrWhiteSpace(grid.SortField)) return "";
            string order = Convert.ToString(grid.SortOrder).Trim();
            if (order.Equals("Descending", StringComparison.OrdinalIgnoreCase) || order.Equals("desc", StringComparison.OrdinalIgnoreCase))
                return grid.SortField + " desc";
            return grid.SortField;
        }

        /// <summary>EntitySelSql with values (null = Param).</summary>
        public DataTable Select(Hashtable values)
        {
            return Database.OpenDataSet(ModelSql.Build(Database, EntityTable.EntitySelSql, values ?? Param)).Tables[0];
        }

        public int Insert(Hashtable values) { return Insert(values, null); }
        public int Update(Hashtable values) { return Update(values, null); }
        public int Delete(Hashtable values) { return Delete(values, null); }

        public int Insert(Hashtable values, TDatabase db) { return Exec(EntityTable.InsertSql, Stamped(values ?? Param), db); }
        public int Update(Hashtable values, TDatabase db) { return Exec(EntityTable.UpdateSql, Stamped(values ?? Param), db); }
        public int Delete(Hashtable values, TDatabase db) { return Exec(EntityTable.DeleteSql, values ?? Param, db); }

        private int Exec(string text, Hashtable values, TDatabase db)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new InvalidOperationException(GetType().Name + ": the [TableMap] has no SQL for this action.");
            db = db ?? Database;
            return db.ExecSQL(ModelSql.Build(db, text, values));
        }

        /// <summary>With UseWhr, the maintainer values (table_WHR, _WHRID, _WHSJ) the caller did not give.</summary>
        private Hashtable Stamped(Hashtable values)
        {
            if (!EntityTable.UseWhr) return values;
            CMISproSession s = CMISproSessionManager.GetCurrentSession();
            if (s == null) return values;
            Hashtable v = new Hashtable(values, StringComparer.OrdinalIgnoreCase);
            string p = EntityTable.DbTableName;
            if (!v.ContainsKey(p + "_WHR")) v[p + "_WHR"] = s.UserName;
            if (!v.ContainsKey(p + "_WHRID")) v[p + "_WHRID"] = s.UserId;
            if (!v.ContainsKey(p + "_WHSJ")) v[p + "_WHSJ"] = DateTime.Now;
            return v;
        }
    }

    /// <summary>A list entity whose left tree comes from TreeQuerySelSql.</summary>
    public class TreeEntityManager : EntityManager { }
}
