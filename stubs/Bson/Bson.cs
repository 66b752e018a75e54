// Stands in for the SimpleBSON library (BSONValue, BSONObject, BSONArray, SimpleBSON) in namespace Bson; its bytes are read and written by the MongoDB.Bson package.
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace Bson
{
    /// <summary>
    /// Mirrors BSON data as a tree: BSONObject maps keys to values, BSONArray lists items, and
    /// plain BSONValues hold an int, long, double, string or bool. SimpleBSON.Load parses bytes
    /// into a MongoDB.Bson BsonDocument and From rebuilds it node by node; Dump runs To over the
    /// tree the other way and serialises the result. From handles documents, arrays, doubles,
    /// strings, booleans, nulls and 32- and 64-bit integers only, throwing NotSupportedException on
    /// any other BSON type, and a BSON null becomes a C# null.
    /// </summary>
    public class BSONValue
    {
        // int, long, double, string or bool; unused by BSONObject and BSONArray.
        readonly object m_Value;

        protected BSONValue() { }
        public BSONValue(bool v) { m_Value = v; }
        public BSONValue(string v) { m_Value = v; }
        public BSONValue(int v) { m_Value = v; }
        public BSONValue(long v) { m_Value = v; }
        public BSONValue(double v) { m_Value = v; }

        internal object value { get { return m_Value; } }

        public virtual BSONValue this[string key]
        {
            get { throw new InvalidOperationException("BSON value is not an object"); }
            set { throw new InvalidOperationException("BSON value is not an object"); }
        }

        public virtual void Add(string key, BSONValue value)
        {
            throw new InvalidOperationException("BSON value is not an object");
        }

        // Every numeric getter takes Int32, Int64 and Double alike; doubles are truncated.
        public long int64Value
        {
            get
            {
                switch (m_Value)
                {
                    case int i: return i;
                    case long l: return l;
                    case double d: return (long)d;
                    default: throw new InvalidCastException("BSON value is not a number");
                }
            }
        }

        public int int32Value { get { return (int)int64Value; } }
        public double doubleValue { get { return m_Value is double d ? d : int64Value; } }
        public string stringValue { get { return (string)m_Value; } }
        public bool boolValue { get { return (bool)m_Value; } }

        public static implicit operator BSONValue(int v) { return new BSONValue(v); }
        public static implicit operator BSONValue(long v) { return new BSONValue(v); }
        public static implicit operator BSONValue(double v) { return new BSONValue(v); }
        public static implicit operator BSONValue(bool v) { return new BSONValue(v); }
        public static implicit operator BSONValue(string v) { return v == null ? null : new BSONValue(v); }

        public static explicit operator string(BSONValue v) { return v == null ? null : v.stringValue; }
        public static explicit operator int(BSONValue v) { return v.int32Value; }
        public static explicit operator long(BSONValue v) { return v.int64Value; }
    }

    // Keys keep their insertion order.
    public class BSONObject : BSONValue
    {
        readonly OrderedDictionary<string, BSONValue> m_Map = new OrderedDictionary<string, BSONValue>();

        public override BSONValue this[string key]
        {
            get { return m_Map[key]; }
            set { m_Map[key] = value; }
        }

        public override void Add(string key, BSONValue value) { m_Map.Add(key, value); }
        public bool ContainsKey(string key) { return m_Map.ContainsKey(key); }
        public bool Remove(string key) { return m_Map.Remove(key); }
        public ICollection<string> Keys { get { return m_Map.Keys; } }
        public int Count { get { return m_Map.Count; } }
        public void Clear() { m_Map.Clear(); }
    }

    public class BSONArray : BSONValue
    {
        readonly List<BSONValue> m_List = new List<BSONValue>();

        public BSONValue this[int index]
        {
            get { return m_List[index]; }
        }

        public void Add(BSONValue value) { m_List.Add(value); }
        public int Count { get { return m_List.Count; } }
    }

    public static class SimpleBSON
    {
        public static BSONObject Load(byte[] data)
        {
            return (BSONObject)From(BsonSerializer.Deserialize<BsonDocument>(data));
        }

        public static byte[] Dump(BSONObject obj)
        {
            return To(obj).AsBsonDocument.ToBson();
        }

        static BSONValue From(BsonValue v)
        {
            switch (v.BsonType)
            {
                case BsonType.Document:
                    var obj = new BSONObject();
                    foreach (BsonElement e in v.AsBsonDocument)
                        obj[e.Name] = From(e.Value);
                    return obj;
                case BsonType.Array:
                    var array = new BSONArray();
                    foreach (BsonValue item in v.AsBsonArray)
                        array.Add(From(item));
                    return array;
                case BsonType.Double: return v.AsDouble;
                case BsonType.String: return v.AsString;
                case BsonType.Boolean: return v.AsBoolean;
                case BsonType.Null: return null;
                case BsonType.Int32: return v.AsInt32;
                case BsonType.Int64: return v.AsInt64;
                default: throw new NotSupportedException("BSON type " + v.BsonType);
            }
        }

        static BsonValue To(BSONValue v)
        {
            if (v is BSONObject obj)
            {
                var doc = new BsonDocument();
                foreach (string key in obj.Keys)
                    doc.Add(key, To(obj[key]));
                return doc;
            }
            if (v is BSONArray array)
            {
                var items = new BsonArray();
                for (int i = 0; i < array.Count; i++)
                    items.Add(To(array[i]));
                return items;
            }
            return v == null ? BsonNull.Value : BsonValue.Create(v.value);
        }
    }
}
