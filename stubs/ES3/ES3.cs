// Stand-in for Easy Save 3 (ES3): keys saved to a JSON file under persistentDataPath (Newtonsoft) and loaded back in a later run.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES3
{
    /// <summary>The save file: each key holds its value and the value's type.</summary>
    public static string FilePath => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

    public static void Save(string key, object value)
    {
        var all = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
        all[key] = new JObject
        {
            ["type"] = value?.GetType().AssemblyQualifiedName,
            ["value"] = value == null ? JValue.CreateNull() : JToken.FromObject(value),
        };
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, all.ToString(Formatting.Indented));
    }

    /// <summary>The value saved under the key, as its saved type. A missing file throws FileNotFoundException,
    /// a missing key KeyNotFoundException.</summary>
    public static object Load(string key)
    {
        if (!File.Exists(FilePath)) throw new FileNotFoundException("No save file at " + FilePath, FilePath);
        if (!(JObject.Parse(File.ReadAllText(FilePath))[key] is JObject entry)) throw new KeyNotFoundException($"Key \"{key}\" was not found in {FilePath}");
        var typeName = (string)entry["type"];
        return typeName == null ? null : entry["value"].ToObject(Type.GetType(typeName, true));
    }
}
