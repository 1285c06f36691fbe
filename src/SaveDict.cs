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
    /// A missing key, or a saved value that does not fit T, gives defaultValue.
    /// </summary>
    public T GetValueOrDefault<T>(string key, T defaultValue)
    {
        object value;
        if (!values.TryGetValue(key, out value) || value == null)
        {
            return defaultValue;
        }
        if (value is T)
        {
            return (T)value;
        }
        if (value is JsonElement)
        {
            try
            {
                T result = ((JsonElement)value).Deserialize<T>(jsonOptions);
                return result == null ? defaultValue : result;
            }
            catch (JsonException)
            {
            }
        }
        return defaultValue;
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
