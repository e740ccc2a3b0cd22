// Stand-in for Sage Data Objects (SageDataObject340), the COM library of the accounting program
// (Sage 50 UK). It is a plain replacement that lets the program's code run: a company is a folder
// holding company.json, whose tables (Users, SalesRecord, StockRecord, StockCategory,
// NominalRecord, Transactions, Invoices) are read through records with cursors, found, added,
// updated and written back, and invoices are posted into it.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SageDataObject340
{
    public enum InvoiceType { sdoProductInvoice, sdoServiceInvoice }

    public class SDOEngine
    {
        public SDOEngine() { Workspaces = new Workspaces(this); }
        public Workspaces Workspaces { get; }
        public SDOError LastError { get; } = new SDOError();
        /// <summary>There is no company picker here: the path given is the company chosen.</summary>
        public string SelectCompany(string path) => path;
    }

    public class SDOError
    {
        public int Code { get; private set; }
        public string Text { get; private set; } = "";
        internal bool Fail(int code, string text) { Code = code; Text = text; return false; }
    }

    public class Workspaces
    {
        private readonly SDOEngine engine;
        internal Workspaces(SDOEngine engine) { this.engine = engine; }
        public WorkSpace Add(string name) => new WorkSpace(engine);
    }

    public class WorkSpace
    {
        internal readonly SDOEngine Engine;
        internal JObject Data;
        private string file;
        internal WorkSpace(SDOEngine engine) { Engine = engine; }

        /// <summary>True only for a company folder whose users hold that name and password.</summary>
        public bool Connect(string path, string user, string password, string name)
        {
            string candidate = Path.Combine(path ?? "", "company.json");
            if (!File.Exists(candidate))
                return Engine.LastError.Fail(1001, "No company data found at " + path);
            JObject data = JObject.Parse(File.ReadAllText(candidate));
            if (!Table(data, "Users").Any(u => string.Equals((string)u["Name"], user, StringComparison.OrdinalIgnoreCase) && (string)u["Password"] == password))
                return Engine.LastError.Fail(1002, "Invalid username or password");
            Data = data;
            file = candidate;
            return true;
        }

        public void Disconnect() { Data = null; }

        public dynamic CreateObject(string name)
        {
            switch (name)
            {
                case "SalesRecord": return new SalesRecord(this);
                case "StockRecord": return new StockRecord(this);
                case "StockCategory": return new StockCategory(this);
                case "NominalRecord": return new NominalRecord(this);
                case "InvoicePost": return new InvoicePost(this);
                default: throw new ArgumentException("Unknown object " + name);
            }
        }

        internal static JArray Table(JObject data, string name)
        {
            if (!(data[name] is JArray rows)) data[name] = rows = new JArray();
            return rows;
        }

        internal JArray Table(string name)
        {
            if (Data == null) throw new InvalidOperationException("Not connected");
            return Table(Data, name);
        }

        internal void Save() => File.WriteAllText(file, Data.ToString(Formatting.Indented));
    }

    public class Field
    {
        private readonly Type type;
        private object value;
        internal Field(object initial) { type = initial?.GetType(); value = initial; }

        /// <summary>Assigned values are coerced to the field's type, as a COM variant would be.</summary>
        public dynamic Value
        {
            get => value;
            set => this.value = value == null || type == null || value.GetType() == type ? (object)value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A record's fields; names are case-insensitive, and a name it lacks is added empty.</summary>
    public class Fields
    {
        private readonly IDictionary<string, object> schema;
        private readonly Dictionary<string, Field> map = new Dictionary<string, Field>(StringComparer.OrdinalIgnoreCase);

        internal Fields(IDictionary<string, object> schema)
        {
            this.schema = schema;
            Reset();
        }

        public Field Item(ref object name) => Item(name);

        public Field Item(object name)
        {
            string key = Convert.ToString(name);
            if (!map.TryGetValue(key, out Field field)) map[key] = field = new Field(null);
            return field;
        }

        [IndexerName("Field")]
        public Field this[object name] => Item(name);

        internal void Reset()
        {
            map.Clear();
            foreach (var pair in schema) map[pair.Key] = new Field(pair.Value);
        }

        internal void Load(JObject row)
        {
            Reset();
            foreach (var property in row.Properties().Where(p => p.Value is JValue))
                Item(property.Name).Value = ((JValue)property.Value).Value;
        }

        internal void Save(JObject row)
        {
            foreach (var pair in map)
                row[pair.Key.ToUpperInvariant()] = pair.Value.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value.Value);
        }
    }

    /// <summary>A cursor over one table of the company, or over the rows that a link holds.</summary>
    public class Record
    {
        protected readonly WorkSpace workSpace;
        private readonly Func<JArray> rows;
        private readonly string key;
        private JObject row;
        private int index = -1;

        internal Record(WorkSpace workSpace, Func<JArray> rows, IDictionary<string, object> schema, string key = null)
        {
            this.workSpace = workSpace;
            this.rows = rows;
            this.key = key;
            Fields = new Fields(schema);
        }

        public Fields Fields { get; }

        public bool MoveFirst() => Move(0);
        public bool MoveNext() => Move(index + 1);

        protected bool Move(int to)
        {
            JArray all = rows();
            index = to;
            row = to >= 0 && to < all.Count ? (JObject)all[to] : null;
            if (row == null) Fields.Reset(); else Fields.Load(row);
            return row != null;
        }

        public bool AddNew()
        {
            row = null;
            Fields.Reset();
            return true;
        }

        /// <summary>Saves a new or loaded record; false, with LastError set, for an empty or taken key.</summary>
        public bool Update()
        {
            JArray all = rows();
            if (key != null)
            {
                string value = Convert.ToString(Fields.Item(key).Value);
                if (string.IsNullOrWhiteSpace(value))
                    return workSpace.Engine.LastError.Fail(2001, key + " must not be empty");
                if (all.Any(r => r != row && string.Equals((string)r[key], value, StringComparison.OrdinalIgnoreCase)))
                    return workSpace.Engine.LastError.Fail(2002, key + " " + value + " already exists");
            }
            if (row == null)
            {
                row = new JObject();
                all.Add(row);
                index = all.Count - 1;
            }
            Fields.Save(row);
            workSpace.Save();
            return true;
        }

        /// <summary>Loads the record whose key equals the key value set before the call.</summary>
        public bool Find(bool partial)
        {
            // The partial argument is ignored in this stub, so only a key equal to the set value
            // (ignoring case) is found; in Sage Data Objects, Find(true) also accepts a record
            // whose key starts with that value.
            string value = Convert.ToString(Fields.Item(key).Value);
            JArray all = rows();
            for (int i = 0; i < all.Count; i++)
                if (string.Equals((string)all[i][key], value, StringComparison.OrdinalIgnoreCase))
                    return Move(i);
            return false;
        }

        protected JArray Child(string name) => row?.GetValue(name, StringComparison.OrdinalIgnoreCase) as JArray ?? new JArray();

        protected static Dictionary<string, object> Schema(params object[] pairs)
        {
            var schema = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < pairs.Length; i += 2) schema[(string)pairs[i]] = pairs[i + 1];
            return schema;
        }
    }

    public class SalesRecord : Record
    {
        internal SalesRecord(WorkSpace ws) : base(ws, () => ws.Table("SalesRecord"), Schema(
            "ACCOUNT_REF", "", "NAME", "", "ADDRESS_1", "", "ADDRESS_2", "", "ADDRESS_3", "", "ADDRESS_4", "", "ADDRESS_5", "",
            "E_MAIL", "", "TELEPHONE", "", "CONTACT_NAME", "", "DEF_NOM_CODE", "", "DEF_TAX_CODE", (short)1, "INACTIVE_FLAG", 0), "ACCOUNT_REF") { }

        /// <summary>The transactions of this account.</summary>
        public HeaderData Link
        {
            get
            {
                string account = Convert.ToString(Fields.Item("ACCOUNT_REF").Value);
                return new HeaderData(workSpace, new JArray(workSpace.Table("Transactions").Where(t => string.Equals((string)t["ACCOUNT_REF"], account, StringComparison.OrdinalIgnoreCase))));
            }
        }
    }

    public class StockRecord : Record
    {
        internal StockRecord(WorkSpace ws) : base(ws, () => ws.Table("StockRecord"), Schema(
            "STOCK_CODE", "", "DESCRIPTION", "", "NOMINAL_CODE", "", "PURCHASE_NOMINAL_CODE", "", "ITEM_TYPE", 0, "SALES_PRICE", 0.0, "STOCK_CAT", 0), "STOCK_CODE") { }
    }

    public class StockCategory : Record
    {
        internal StockCategory(WorkSpace ws) : base(ws, () => ws.Table("StockCategory"), Schema("NAME", "")) { }

        /// <summary>Loads category number n, counted from 1.</summary>
        public bool Read(int n) => Move(n - 1);
    }

    public class NominalRecord : Record
    {
        internal NominalRecord(WorkSpace ws) : base(ws, () => ws.Table("NominalRecord"), Schema("ACCOUNT_REF", "", "NAME", "", "ACCOUNT_TYPE", 0), "ACCOUNT_REF") { }
    }

    /// <summary>An account's transactions; Link gives the current one's splits.</summary>
    public class HeaderData : Record
    {
        internal HeaderData(WorkSpace ws, JArray rows) : base(ws, () => rows, Schema("TYPE", (byte)0, "INV_REF", "", "AMOUNT_PAID", 0.0)) { }
        public SplitData Link => new SplitData(workSpace, Child("Splits"));
    }

    /// <summary>A transaction's splits; Link gives the current one's allocations.</summary>
    public class SplitData : Record
    {
        internal SplitData(WorkSpace ws, JArray rows) : base(ws, () => rows, Schema("SPLIT_NUMBER", 0, "AMOUNT_PAID", 0.0)) { }
        public UsageData Link => new UsageData(workSpace, Child("Usages"));
    }

    public class UsageData : Record
    {
        internal UsageData(WorkSpace ws, JArray rows) : base(ws, () => rows, Schema("SPLIT_NUMBER", 0, "AMOUNT", 0.0)) { }
    }

    /// <summary>
    /// An invoice's header, reached late-bound both as Header.Fields("NAME") and as
    /// Header.Fields.Item("NAME").
    /// </summary>
    public class InvoiceHeader : DynamicObject
    {
        internal readonly Fields Fields = new Fields(new Dictionary<string, object>());

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = binder.Name == "Fields" ? Fields : null;
            return result != null;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = binder.Name == "Fields" && args.Length == 1 ? Fields.Item(args[0]) : null;
            return result != null;
        }
    }

    public class InvoiceItem
    {
        public Fields Fields { get; } = new Fields(new Dictionary<string, object>());
        public string Text { get; set; }
    }

    public class InvoiceItems
    {
        internal readonly List<InvoiceItem> List = new List<InvoiceItem>();

        public InvoiceItem Add()
        {
            var item = new InvoiceItem();
            List.Add(item);
            return item;
        }
    }

    public class InvoicePost
    {
        private readonly WorkSpace workSpace;
        private readonly InvoiceHeader header = new InvoiceHeader();
        internal InvoicePost(WorkSpace workSpace) { this.workSpace = workSpace; }

        public InvoiceType Type { get; set; }
        public dynamic Header => header;
        public InvoiceItems Items { get; } = new InvoiceItems();

        public int GetNextNumber() => workSpace.Table("Invoices").Select(i => (int)i["INVOICE_NUMBER"]).DefaultIfEmpty(0).Max() + 1;

        /// <summary>Stores the invoice; false, with LastError set, for a missing account or a taken number.</summary>
        public bool Update()
        {
            string account = Convert.ToString(header.Fields.Item("ACCOUNT_REF").Value);
            int number = Convert.ToInt32(header.Fields.Item("INVOICE_NUMBER").Value);
            if (!workSpace.Table("SalesRecord").Any(r => string.Equals((string)r["ACCOUNT_REF"], account, StringComparison.OrdinalIgnoreCase)))
                return workSpace.Engine.LastError.Fail(3001, "Account " + account + " does not exist");
            if (workSpace.Table("Invoices").Any(i => (int)i["INVOICE_NUMBER"] == number))
                return workSpace.Engine.LastError.Fail(3002, "Invoice number " + number + " is already used");
            var invoice = new JObject();
            header.Fields.Save(invoice);
            invoice["INVOICE_NUMBER"] = number;
            invoice["TYPE"] = Type.ToString();
            var items = new JArray();
            foreach (InvoiceItem item in Items.List)
            {
                var line = new JObject { ["TEXT"] = item.Text };
                item.Fields.Save(line);
                items.Add(line);
            }
            invoice["Items"] = items;
            workSpace.Table("Invoices").Add(invoice);
            workSpace.Save();
            return true;
        }
    }
}
