// Stand-in for the game's remote servers (their stored data): the local SaIServer and SaActivityMgr keep their data as a JSON object in a file under Application.persistentDataPath. No network.
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Base of the local server stand-ins: loads the saved JSON object at creation (a missing or
/// unreadable file starts empty) and writes it back on Save.
/// </summary>
public abstract class SaLocalServer
{
    protected JsonData store;

    private readonly string fileName;

    protected SaLocalServer(string fileName)
    {
        this.fileName = fileName;
        string path = FilePath();
        if (File.Exists(path))
        {
            store = JsonMapper.ToObject(File.ReadAllText(path));
        }
        if (null == store || !store.IsObject)
        {
            store = NewObject();
        }
    }

    /// <summary>
    /// Makes store[key] a value of the given type, empty unless it already is one.
    /// </summary>
    protected void Section(string key, JsonType type)
    {
        if (!store.ContainsKey(key) || store[key] == null || store[key].GetJsonType() != type)
        {
            JsonData section = new JsonData();
            section.SetJsonType(type);
            store[key] = section;
        }
    }

    protected void Save()
    {
        // JsonData.ToJson() returns the text it made last time while a nested change is not seen; a writer writes it anew.
        JsonWriter writer = new JsonWriter();
        store.ToJson(writer);
        File.WriteAllText(FilePath(), writer.ToString());
    }

    private string FilePath()
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    protected static JsonData NewObject()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        return data;
    }

    protected static JsonData NewArray()
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Array);
        return data;
    }
}
