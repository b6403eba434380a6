// Stands in for the missing framework (BraraRia.N_MODEL): named query conditions. A query page
// fills the fields from its controls, hands them on with SerializeCondition(), and the list page
// reads them back (UnSerializeCondition) to build its filter.

namespace BraraRia.N_MODEL.Page
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>One query condition: its key, caption and current value ("" when unset).</summary>
    public class TQueryField
    {
        public TQueryField(string name, string title, bool visible)
        {
            Name = name;
            Title = title;
            Visible = visible;
        }

        public string Name { get; private set; }
        public string Title { get; private set; }
        /// <summary>False for the fields registered with the third argument false (not shown in the condition summary).</summary>
        public bool Visible { get; private set; }

        private string _value = "";
        public string Value
        {
            get { return _value; }
            set { _value = value ?? ""; }
        }
    }

    public class TBaseNamedQuery
    {
        private readonly Dictionary<string, TQueryField> _fields = new Dictionary<string, TQueryField>(StringComparer.OrdinalIgnoreCase);
        private readonly List<TQueryField> _order = new List<TQueryField>();

        /// <summary>The fields in the order they were declared.</summary>
        public IList<TQueryField> Fields { get { return _order.AsReadOnly(); } }

        public void AddFieldDefs(string name, string title)
        {
            AddFieldDefs(name, title, true);
        }

        public void AddFieldDefs(string name, string title, bool visible)
        {
            TQueryField f = new TQueryField(name, title, visible);
            TQueryField old;
            if (_fields.TryGetValue(name, out old)) _order.Remove(old);
            _fields[name] = f;
            _order.Add(f);
        }

        public TQueryField FieldByName(string name)
        {
            TQueryField f;
            if (!_fields.TryGetValue(name, out f))
                throw new ArgumentException("Query field '" + name + "' is not defined in " + GetType().Name + ".");
            return f;
        }

        /// <summary>Sets every value back to "".</summary>
        public void ClearValues()
        {
            foreach (TQueryField f in _order) f.Value = "";
        }

        /// <summary>The non-empty values as a JSON object {"NAME":"value",...}.</summary>
        public string SerializeCondition()
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (TQueryField f in _order)
                if (f.Value != "") d[f.Name] = f.Value;
            return JsonConvert.SerializeObject(d);
        }

        /// <summary>Takes values written by SerializeCondition(); names this query doesn't define are ignored,
        /// fields not named are cleared.</summary>
        public void UnSerializeCondition(string condition)
        {
            ClearValues();
            if (string.IsNullOrWhiteSpace(condition)) return;
            Dictionary<string, string> d = JsonConvert.DeserializeObject<Dictionary<string, string>>(condition);
            if (d == null) return;
            foreach (KeyValuePair<string, string> kv in d)
            {
                TQueryField f;
                if (_fields.TryGetValue(kv.Key, out f)) f.Value = kv.Value;
            }
        }
    }
}
