using System.Globalization;
using LitJson;

/// <summary>
/// Typed reads from LitJson data with defaults. A missing key, a null value or a value that does
/// not convert gives the default; numbers stored as text are parsed ("12" reads as 12).
/// </summary>
public static class JsonHelper
{
    public static bool ContainsKey(JsonData data, string key)
    {
        return data != null && data.IsObject && data.ContainsKey(key);
    }

    static JsonData Get(JsonData data, string key)
    {
        return ContainsKey(data, key) ? data[key] : null;
    }

    public static int GetInt(JsonData data, string key, int defaultValue = 0)
    {
        return GetInt(Get(data, key), defaultValue);
    }

    public static int GetInt(JsonData value, int defaultValue = 0)
    {
        if (value == null)
        {
            return defaultValue;
        }
        switch (value.GetJsonType())
        {
            case JsonType.Int: return (int)value;
            case JsonType.Long: return (int)(long)value;
            case JsonType.Double: return (int)(double)value;
            case JsonType.Boolean: return (bool)value ? 1 : 0;
            case JsonType.String:
                double d;
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : defaultValue;
        }
        return defaultValue;
    }

    public static float GetFloat(JsonData data, string key, float defaultValue = 0f)
    {
        return (float)GetDouble(data, key, defaultValue);
    }

    public static double GetDouble(JsonData data, string key, double defaultValue = 0)
    {
        return GetDouble(Get(data, key), defaultValue);
    }

    public static double GetDouble(JsonData value, double defaultValue = 0)
    {
        if (value == null)
        {
            return defaultValue;
        }
        switch (value.GetJsonType())
        {
            case JsonType.Int: return (int)value;
            case JsonType.Long: return (long)value;
            case JsonType.Double: return (double)value;
            case JsonType.Boolean: return (bool)value ? 1 : 0;
            case JsonType.String:
                double d;
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : defaultValue;
        }
        return defaultValue;
    }

    public static string GetString(JsonData data, string key, string defaultValue = null)
    {
        return AsString(Get(data, key), defaultValue);
    }

    public static string GetString(JsonData value)
    {
        return AsString(value, null);
    }

    /// <summary>
    /// Text values come back as they are; numbers and booleans as their JSON text.
    /// </summary>
    static string AsString(JsonData value, string defaultValue)
    {
        if (value == null)
        {
            return defaultValue;
        }
        if (value.IsString)
        {
            return (string)value;
        }
        if (value.IsInt || value.IsLong || value.IsDouble || value.IsBoolean)
        {
            return value.ToJson();
        }
        return defaultValue;
    }

    /// <summary>
    /// true, a non-zero number or the text "true"/"1".
    /// </summary>
    public static bool GetBool(JsonData data, string key, bool defaultValue = false)
    {
        JsonData value = Get(data, key);
        if (value == null)
        {
            return defaultValue;
        }
        if (value.IsBoolean)
        {
            return (bool)value;
        }
        if (value.IsString)
        {
            string s = (string)value;
            return s == "1" || string.Equals(s, "true", System.StringComparison.OrdinalIgnoreCase);
        }
        if (value.IsInt || value.IsLong || value.IsDouble)
        {
            return GetDouble(value) != 0;
        }
        return defaultValue;
    }

    /// <summary>
    /// Equal when both are null or both write the same JSON text.
    /// </summary>
    public static bool Equals(JsonData a, JsonData b)
    {
        if (a == null || b == null)
        {
            return a == null && b == null;
        }
        return a.ToJson() == b.ToJson();
    }

    /// <summary>
    /// A JSON array of strings as a string array; e.g. "[\"a\",\"b\"]" gives {"a","b"}.
    /// </summary>
    public static string[] ToArray(string json)
    {
        JsonData data = JsonMapper.ToObject(json);
        if (data == null || !data.IsArray)
        {
            return new string[0];
        }
        string[] result = new string[data.Count];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = AsString(data[i], null);
        }
        return result;
    }
}
