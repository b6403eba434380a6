// Stands in for the missing framework (BraraRia.N_MODEL): the attributes that map the module's
// entity classes to tables, the field-type enums and the small model types the module names.

namespace BraraRia.N_MODEL.Page
{
    using System;
    using BraraRia.N_MISPRO.Data;

    /// <summary>Maps an EntityManager subclass to a table and carries its SQL (values as :name parameters).</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TableMapAttribute : Attribute
    {
        public string DB { get; set; } = "DBERP";
        public string DbTableName { get; set; } = "";
        public int Umid { get; set; }
        public bool IsWorkFlow { get; set; }
        public bool IsAttach { get; set; }
        public bool UseWhr { get; set; }
        public string DOCFJSFieldName { get; set; } = "";
        public string DOCGRPIDFieldName { get; set; } = "";
        /// <summary>The list query; pages set it at run time before GridDataBind.</summary>
        public string QuerySelSql { get; set; } = "";
        public string TreeQuerySelSql { get; set; } = "";
        /// <summary>A condition always applied to the list query (blank = none).</summary>
        public string DefaultFilter { get; set; } = "";
        public string EntitySelSql { get; set; } = "";
        public string InsertSql { get; set; } = "";
        public string UpdateSql { get; set; } = "";
        public string DeleteSql { get; set; } = "";
    }

    /// <summary>Older column mapping of a property.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class ColumnMapAttribute : Attribute
    {
        public string DbField { get; set; } = "";
        public string DbTitle { get; set; } = "";
        public string CtrlName { get; set; } = "";
        public string DefaultValue { get; set; } = "";
        public bool IsAllowNull { get; set; } = true;
        public bool IsKey { get; set; }
        public int Length { get; set; }
        public FieldType Type { get; set; }
    }

    /// <summary>Maps an EntityObject property to a column and to the card control that shows it.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class DataMemberAttribute : Attribute
    {
        public string DbField { get; set; } = "";
        public string DbTitle { get; set; } = "";
        public TGtdbType DbType { get; set; }
        public int Len { get; set; }
        public bool IsKey { get; set; }
        public bool IsNullable { get; set; } = true;
        public string DefValue { get; set; } = "";
        public string CtlName { get; set; } = "";
        public FieldType CtlType { get; set; }
        public bool PrintVisible { get; set; } = true;
    }

    /// <summary>Maps an EntityObject subclass to its table and the services it uses.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class EntityTypeAttribute : Attribute
    {
        public string Db { get; set; } = "DBERP";
        public string Table { get; set; } = "";
        /// <summary>Under workflow (the WF columns of the table).</summary>
        public bool IsWf { get; set; }
        /// <summary>Has attachments (DocFjs = attachment count column, DocGrpId = document group column).</summary>
        public bool IsAttach { get; set; }
        public string DocFjs { get; set; } = "";
        public string DocGrpId { get; set; } = "";
        /// <summary>Stamp the maintainer columns (WhrPrefix_WHR, _WHRID, _WHSJ) on insert and update.</summary>
        public bool IsWhr { get; set; }
        public string WhrPrefix { get; set; } = "";
    }

    /// <summary>Links a bill to its detail object.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class AssociationAttribute : Attribute
    {
        public string Name { get; set; } = "";
        public string Storage { get; set; } = "";
        public string ThisKey { get; set; } = "";
        public string OtherKey { get; set; } = "";
        public bool DeleteOnNull { get; set; }
    }

    /// <summary>The kind of control a field is shown in (every spelling the module uses).</summary>
    public enum FieldType
    {
        Text, TEXTBOX, TextArea, CHAR, CHAR3,
        Number, NUMERIC, NUM,
        Date, DATE, DateTime, DATETIMEPICKER,
        Select, COMBOX, ENM, REFCALL,
        CheckBox, CHECKBOX,
        Hidden
    }

    /// <summary>How a grid column looks values up.</summary>
    public enum TSearchModle
    {
        Clientsearch, ServerSearch, SearchNoButton, SearchWithSQLSorted, smDropdownList, smSelector
    }
}

namespace BraraRia.N_MODEL
{
    using System;
    using BraraRia.N_MISPRO.Data;

    /// <summary>An adjustment factor's settings.</summary>
    public class TZYZXX
    {
        public string XLXSTZYZ_TJLX { get; set; } = "";
    }
}
