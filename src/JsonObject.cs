using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A JSON object as the saves and data files use it: string keys to plain values (numbers, strings,
/// booleans, null), JsonObject and JsonArray. Reads and writes real JSON text.
/// </summary>
public class JsonObject : Dictionary<string, object>
{
    public JsonObject() { }

    /// <summary>
    /// The value under the key converted to T, or the default when the key is missing or does not convert.
    /// </summary>
    public T Get<T>(string _key, T _default = default)
    {
        object value;
        return TryGetValue(_key, out value) ? value.Cast(_default) : _default;
    }

    /// <summary>
    /// Sets the field from the key when the key is present; otherwise the field keeps its value.
    /// </summary>
    public void Get<T>(string _key, ref T _field)
    {
        object value;
        if (TryGetValue(_key, out value))
            _field = value.Cast(_field);
    }

    public string ToJson() => JsonText.ToJson(this);

    public override string ToString()
    {
        return ToJson();
    }

    /// <summary>
    /// Parses JSON text of an object; null when the text is not a JSON object.
    /// </summary>
    public static JsonObject FromJson(string _json)
    {
        try
        {
            return JsonText.Parse(_json) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }
}

/// <summary>
/// A JSON array: plain values, JsonObject and JsonArray in order.
/// </summary>
public class JsonArray : List<object>
{
    public JsonArray() { }

    public JsonArray(int _capacity) : base(_capacity) { }

    public string ToJson() => JsonText.ToJson(this);

    public override string ToString()
    {
        return ToJson();
    }
}

/// <summary>
/// Text form of JsonObject and JsonArray. Only JSON values are written: anything else
/// (custom classes and structures) throws, as PlayerData expects.
/// </summary>
static class JsonText
{
    public static string ToJson(object _value)
    {
        var sb = new StringBuilder();
        Write(sb, _value);
        return sb.ToString();
    }

    public static void Write(StringBuilder _sb, object _value)
    {
        switch (_value)
        {
            case null:
                _sb.Append("null");
                return;
            case string s:
                _sb.Append(JsonConvert.ToString(s));
                return;
            case bool b:
                _sb.Append(b ? "true" : "false");
                return;
            case float f:
                _sb.Append(JsonConvert.ToString(f));
                return;
            case double d:
                _sb.Append(JsonConvert.ToString(d));
                return;
            case decimal m:
                _sb.Append(m.ToString(CultureInfo.InvariantCulture));
                return;
            case Enum e:
                _sb.Append(Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture));
                return;
            case IConvertible c when c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.UInt64:
                _sb.Append(c.ToString(CultureInfo.InvariantCulture));
                return;
            case IDictionary dict:
                _sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry kv in dict)
                {
                    if (!first) _sb.Append(',');
                    first = false;
                    _sb.Append(JsonConvert.ToString(Convert.ToString(kv.Key, CultureInfo.InvariantCulture)));
                    _sb.Append(':');
                    Write(_sb, kv.Value);
                }
                _sb.Append('}');
                return;
            case IEnumerable list:
                _sb.Append('[');
                bool firstItem = true;
                foreach (object item in list)
                {
                    if (!firstItem) _sb.Append(',');
                    firstItem = false;
                    Write(_sb, item);
                }
                _sb.Append(']');
                return;
        }
        throw new InvalidOperationException("Type " + _value.GetType() + " can't be written as JSON");
    }

    /// <summary>
    /// Strings stay strings (no date guessing); whole numbers read as long, others as double.
    /// </summary>
    public static object Parse(string _json)
    {
        using (var reader = new JsonTextReader(new System.IO.StringReader(_json)) { DateParseHandling = DateParseHandling.None })
        {
            var token = JToken.ReadFrom(reader);
            if (reader.Read())
                throw new JsonReaderException("Additional text after JSON");
            return FromToken(token);
        }
    }

    static object FromToken(JToken _token)
    {
        switch (_token.Type)
        {
            case JTokenType.Object:
                var obj = new JsonObject();
                foreach (var p in (JObject)_token)
                    obj[p.Key] = FromToken(p.Value);
                return obj;
            case JTokenType.Array:
                var arr = new JsonArray();
                foreach (var t in (JArray)_token)
                    arr.Add(FromToken(t));
                return arr;
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return ((JValue)_token).Value;
        }
    }
}
