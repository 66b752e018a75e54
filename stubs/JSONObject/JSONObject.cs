// Stands in for the Unity "JSONObject" library (v1.4-style JSONObject class); parsing is done by System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// Builds a tree of JSONObject nodes with System.Text.Json: the string constructor parses with
/// trailing commas and comments allowed, and Set recurses, filling keys and list side by side for
/// objects and list alone for arrays. Numbers keep a float in f and n and an integer in i,
/// truncated when the text is not integral, so 1.5 gives i = 1. Text that fails to parse leaves a
/// NULL node. ToString writes the tree back through Write, as an integer where n equals i.
/// </summary>
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }
    public delegate void FieldNotFound(string name);

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float f;
    public float n;
    public long i;
    public bool b;

    public JSONObject() { }

    // maxDepth, storeExcessLevels and strict are accepted for the callers' sake and not used.
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrEmpty(str))
            return;
        try
        {
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(str, options))
                Set(doc.RootElement);
        }
        catch (JsonException)
        {
            type = Type.NULL;
            list = null;
            keys = null;
        }
    }

    JSONObject(JsonElement e)
    {
        Set(e);
    }

    void Set(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                keys = new List<string>();
                list = new List<JSONObject>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    keys.Add(p.Name);
                    list.Add(new JSONObject(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                list = new List<JSONObject>();
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(new JSONObject(item));
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = e.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                double d = e.GetDouble();
                f = n = (float)d;
                i = e.TryGetInt64(out long l) ? l : (long)d;
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = e.GetBoolean();
                break;
        }
    }

    public int Count
    {
        get { return list == null ? -1 : list.Count; }
    }

    public JSONObject this[string name]
    {
        get { return GetField(name); }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    public JSONObject GetField(string name)
    {
        int index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return index < 0 ? null : list[index];
    }

    public bool GetField(ref float field, string name, FieldNotFound fail = null)
    {
        JSONObject value = GetField(name);
        if (value == null)
        {
            if (fail != null)
                fail(name);
            return false;
        }
        field = value.n;
        return true;
    }

    public bool HasField(string name)
    {
        return GetField(name) != null;
    }

    public void AddField(string name, float value)
    {
        if (type == Type.NULL)
        {
            type = Type.OBJECT;
            keys = new List<string>();
            list = new List<JSONObject>();
        }
        keys.Add(name);
        list.Add(new JSONObject { type = Type.NUMBER, f = value, n = value, i = (long)value });
    }

    public void Add(string s)
    {
        if (type == Type.NULL)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
        }
        list.Add(new JSONObject { type = Type.STRING, str = s });
    }

    public override string ToString()
    {
        var stream = new MemoryStream();
        using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            Write(writer);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    void Write(Utf8JsonWriter w)
    {
        switch (type)
        {
            case Type.OBJECT:
                w.WriteStartObject();
                for (int k = 0; k < list.Count; k++)
                {
                    w.WritePropertyName(keys[k]);
                    list[k].Write(w);
                }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                foreach (JSONObject item in list)
                    item.Write(w);
                w.WriteEndArray();
                break;
            case Type.STRING: w.WriteStringValue(str); break;
            case Type.NUMBER:
                if (n == i) w.WriteNumberValue(i); else w.WriteNumberValue(n);
                break;
            case Type.BOOL: w.WriteBooleanValue(b); break;
            default: w.WriteNullValue(); break;
        }
    }
}
