using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Named values one ISavableUser saves: ints, floats, bools, strings and lists of LevelHighScore.
/// Values read back from a file stay JSON until asked for, then become the asked type.
/// </summary>
public class SaveDict
{
    private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

    private Dictionary<string, object> values = new Dictionary<string, object>();

    public void Add(string key, object value)
    {
        values[key] = value;
    }

    /// <summary>
    /// A missing key gives defaultValue.
    /// </summary>
    public T GetValueOrDefault<T>(string key, T defaultValue)
    {
        object value;
        if (!values.TryGetValue(key, out value))
        {
            return defaultValue;
        }
        if (value is JsonElement)
        {
            return ((JsonElement)value).Deserialize<T>(jsonOptions);
        }
        return (T)value;
    }

    public string ToJson()
    {
        return JsonSerializer.Serialize(values, jsonOptions);
    }

    public static SaveDict FromJson(string json)
    {
        SaveDict saveDict = new SaveDict();
        saveDict.values = JsonSerializer.Deserialize<Dictionary<string, object>>(json, jsonOptions) ?? saveDict.values;
        return saveDict;
    }
}
