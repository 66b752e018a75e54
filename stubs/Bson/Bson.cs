// Stands in for the SimpleBSON library (BSONValue, BSONObject, BSONArray, SimpleBSON) in namespace Bson; reads and writes standard BSON bytes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Bson
{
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

        public virtual BSONValue this[int index]
        {
            get { throw new InvalidOperationException("BSON value is not an array"); }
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

        public override BSONValue this[int index]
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
            using (var reader = new BinaryReader(new MemoryStream(data)))
                return (BSONObject)ReadDocument(reader, false);
        }

        public static byte[] Dump(BSONObject obj)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
                WriteDocument(writer, obj);
            return stream.ToArray();
        }

        // Array element keys are skipped: items are taken in the order written.
        static BSONValue ReadDocument(BinaryReader r, bool isArray)
        {
            var obj = new BSONObject();
            var array = new BSONArray();
            r.ReadInt32();
            byte type;
            while ((type = r.ReadByte()) != 0)
            {
                string key = ReadCString(r);
                BSONValue value = ReadValue(r, type);
                if (isArray)
                    array.Add(value);
                else
                    obj[key] = value;
            }
            return isArray ? array : (BSONValue)obj;
        }

        static BSONValue ReadValue(BinaryReader r, byte type)
        {
            switch (type)
            {
                case 0x01: return r.ReadDouble();
                case 0x02:
                    string s = Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32() - 1));
                    r.ReadByte();
                    return s;
                case 0x03: return ReadDocument(r, false);
                case 0x04: return ReadDocument(r, true);
                case 0x08: return r.ReadByte() != 0;
                case 0x0A: return null;
                case 0x10: return r.ReadInt32();
                case 0x12: return r.ReadInt64();
                default: throw new NotSupportedException("BSON type 0x" + type.ToString("X2"));
            }
        }

        static string ReadCString(BinaryReader r)
        {
            var bytes = new List<byte>();
            byte b;
            while ((b = r.ReadByte()) != 0)
                bytes.Add(b);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        static void WriteDocument(BinaryWriter w, BSONValue doc)
        {
            long start = w.BaseStream.Position;
            w.Write(0);
            if (doc is BSONArray array)
                for (int i = 0; i < array.Count; i++)
                    WriteElement(w, i.ToString(CultureInfo.InvariantCulture), array[i]);
            else
                foreach (string key in ((BSONObject)doc).Keys)
                    WriteElement(w, key, doc[key]);
            w.Write((byte)0);
            long end = w.BaseStream.Position;
            w.BaseStream.Position = start;
            w.Write((int)(end - start));
            w.BaseStream.Position = end;
        }

        static void WriteElement(BinaryWriter w, string key, BSONValue v)
        {
            if (v is BSONObject || v is BSONArray)
            {
                WriteHead(w, (byte)(v is BSONArray ? 0x04 : 0x03), key);
                WriteDocument(w, v);
                return;
            }
            switch (v == null ? null : v.value)
            {
                case double d: WriteHead(w, 0x01, key); w.Write(d); break;
                case string s:
                    WriteHead(w, 0x02, key);
                    byte[] bytes = Encoding.UTF8.GetBytes(s);
                    w.Write(bytes.Length + 1);
                    w.Write(bytes);
                    w.Write((byte)0);
                    break;
                case bool b: WriteHead(w, 0x08, key); w.Write((byte)(b ? 1 : 0)); break;
                case int i: WriteHead(w, 0x10, key); w.Write(i); break;
                case long l: WriteHead(w, 0x12, key); w.Write(l); break;
                default: WriteHead(w, 0x0A, key); break;
            }
        }

        static void WriteHead(BinaryWriter w, byte type, string key)
        {
            w.Write(type);
            WriteCString(w, key);
        }

        static void WriteCString(BinaryWriter w, string s)
        {
            w.Write(Encoding.UTF8.GetBytes(s));
            w.Write((byte)0);
        }
    }
}
