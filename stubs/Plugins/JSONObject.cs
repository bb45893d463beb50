// Stand-in of the JSONObject store asset (a small JSON tree for Unity scripts, not available here); parsing and printing are handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// One JSON value: an object or array with its children in <see cref="list"/>, a string in
/// <see cref="str"/>, a number in <see cref="n"/> and <see cref="intgr"/>, a bool in <see cref="b"/>,
/// or null. Text that is not JSON gives a null value, whose fields are all empty.
/// </summary>
public class JSONObject
{
    private enum Kind
    {
        Null,
        String,
        Number,
        Bool,
        Object,
        Array
    }

    private Kind _kind;

    // The names of an object's children, in the order of list.
    private readonly List<string> _keys = new List<string>();

    public List<JSONObject> list = new List<JSONObject>();

    public string str;

    public float n;

    public int intgr;

    public bool b;

    /// <summary>
    /// An empty object, ready for AddField.
    /// </summary>
    public JSONObject()
    {
        _kind = Kind.Object;
    }

    public JSONObject(string text) : this(text, -2, false, false)
    {
    }

    /// <summary>
    /// Parses text. Levels deeper than maxDepth (none when it is negative) are dropped, or kept as
    /// their JSON text when storeExcessLevels is set. Unless strict, text whose quotes were escaped
    /// to sit inside another string (as the game stores activity data) is read with the escapes
    /// undone.
    /// </summary>
    public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
    {
        JToken token = Parse(text);
        if (token == null && !strict && text != null && text.Contains("\\\""))
        {
            token = Parse(text.Replace("\\\"", "\""));
        }
        Fill(token, 0, maxDepth, storeExcessLevels);
    }

    private JSONObject(JToken token, int depth, int maxDepth, bool storeExcessLevels)
    {
        Fill(token, depth, maxDepth, storeExcessLevels);
    }

    public int Count => list.Count;

    public bool IsInteger { get; private set; }

    public JSONObject this[int index] => list[index];

    public JSONObject this[string name] => GetField(name);

    public static JSONObject StringObject(string value)
    {
        return new JSONObject { _kind = Kind.String, str = value };
    }

    public void AddField(string name, string value)
    {
        AddField(name, StringObject(value));
    }

    public void AddField(string name, int value)
    {
        AddField(name, new JSONObject { _kind = Kind.Number, intgr = value, n = value, IsInteger = true });
    }

    public void AddField(string name, JSONObject value)
    {
        if (_kind != Kind.Object)
        {
            Clear();
            _kind = Kind.Object;
        }
        _keys.Add(name);
        list.Add(value);
    }

    /// <summary>
    /// Replaces the child with this name, or adds it.
    /// </summary>
    public void SetField(string name, JSONObject value)
    {
        int index = IndexOf(name);
        if (index < 0)
        {
            AddField(name, value);
        }
        else
        {
            list[index] = value;
        }
    }

    /// <summary>
    /// The child with this name; null when there is none.
    /// </summary>
    public JSONObject GetField(string name)
    {
        int index = IndexOf(name);
        return index < 0 ? null : list[index];
    }

    /// <summary>
    /// Sets field to the child's string; leaves it as it was when there is no such string.
    /// </summary>
    public void GetField(ref string field, string name)
    {
        JSONObject child = GetField(name);
        if (child != null && child._kind == Kind.String)
        {
            field = child.str;
        }
    }

    /// <summary>
    /// Sets field to the child's number; leaves it as it was when there is no such number.
    /// </summary>
    public void GetField(ref int field, string name)
    {
        JSONObject child = GetField(name);
        if (child != null && child._kind == Kind.Number)
        {
            field = child.intgr;
        }
    }

    public bool HasField(string name)
    {
        return IndexOf(name) >= 0;
    }

    public bool HasFields(string[] names)
    {
        foreach (string name in names)
        {
            if (!HasField(name))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// An object's string and number children by name, as text.
    /// </summary>
    public Dictionary<string, string> ToDictionary()
    {
        var result = new Dictionary<string, string>();
        for (int i = 0; i < _keys.Count; i++)
        {
            JSONObject child = list[i];
            if (child._kind == Kind.String)
            {
                result[_keys[i]] = child.str;
            }
            else if (child._kind == Kind.Number)
            {
                result[_keys[i]] = child.ToString();
            }
        }
        return result;
    }

    /// <summary>
    /// Compact JSON text.
    /// </summary>
    public override string ToString()
    {
        return ToToken().ToString(Formatting.None);
    }

    private int IndexOf(string name)
    {
        return _kind == Kind.Object ? _keys.IndexOf(name) : -1;
    }

    private void Clear()
    {
        _keys.Clear();
        list.Clear();
        str = null;
        n = 0f;
        intgr = 0;
        b = false;
        IsInteger = false;
    }

    private static JToken Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        // Strings that look like dates stay strings.
        using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
        {
            try
            {
                JToken token = JToken.ReadFrom(reader);
                return reader.Read() ? null : token;
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }
    }

    private void Fill(JToken token, int depth, int maxDepth, bool storeExcessLevels)
    {
        if (token == null)
        {
            _kind = Kind.Null;
            return;
        }
        if (maxDepth >= 0 && depth > maxDepth && (token.Type == JTokenType.Object || token.Type == JTokenType.Array))
        {
            _kind = storeExcessLevels ? Kind.String : Kind.Null;
            str = storeExcessLevels ? token.ToString(Formatting.None) : null;
            return;
        }
        switch (token.Type)
        {
            case JTokenType.Object:
                _kind = Kind.Object;
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    _keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value, depth + 1, maxDepth, storeExcessLevels));
                }
                break;
            case JTokenType.Array:
                _kind = Kind.Array;
                foreach (JToken item in (JArray)token)
                {
                    list.Add(new JSONObject(item, depth + 1, maxDepth, storeExcessLevels));
                }
                break;
            case JTokenType.String:
                _kind = Kind.String;
                str = (string)token;
                break;
            case JTokenType.Integer:
                _kind = Kind.Number;
                IsInteger = true;
                long whole = (long)token;
                intgr = unchecked((int)whole);
                n = whole;
                break;
            case JTokenType.Float:
                _kind = Kind.Number;
                n = (float)(double)token;
                intgr = (int)n;
                break;
            case JTokenType.Boolean:
                _kind = Kind.Bool;
                b = (bool)token;
                break;
            default:
                _kind = Kind.Null;
                break;
        }
    }

    private JToken ToToken()
    {
        switch (_kind)
        {
            case Kind.Object:
                var result = new JObject();
                for (int i = 0; i < _keys.Count; i++)
                {
                    result[_keys[i]] = list[i] == null ? JValue.CreateNull() : list[i].ToToken();
                }
                return result;
            case Kind.Array:
                var array = new JArray();
                foreach (JSONObject item in list)
                {
                    array.Add(item == null ? JValue.CreateNull() : item.ToToken());
                }
                return array;
            case Kind.String:
                return str == null ? JValue.CreateNull() : new JValue(str);
            case Kind.Number:
                return IsInteger ? new JValue(intgr) : new JValue(n);
            case Kind.Bool:
                return new JValue(b);
            default:
                return JValue.CreateNull();
        }
    }
}
