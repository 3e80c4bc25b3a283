using LitJson;

/// <summary>
/// A social-network account: id, name, picture and the friends list with the time it was fetched
/// (Unix seconds). JSON keys: fb_id, name, picture, and with extra the friends, with local the
/// timestamp.
/// </summary>
public class SaAccount
{
    public string uid;
    public string name;
    public string picture;
    public SaAccount[] friends;
    public double timestamp;

    /// <summary>
    /// Friends whose uid is not in uids.
    /// </summary>
    public SaAccount[] Excludes(string[] uids)
    {
        if (null == friends)
        {
            return null;
        }
        System.Collections.Generic.List<SaAccount> list = new System.Collections.Generic.List<SaAccount>();
        for (int i = 0; i < friends.Length; i++)
        {
            if (System.Array.IndexOf(uids, friends[i].uid) < 0)
            {
                list.Add(friends[i]);
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Drops the login and the friends; the name and picture stay for the local profile.
    /// </summary>
    public void Logout()
    {
        uid = null;
        friends = null;
        timestamp = 0;
    }

    public void SetJsonData(JsonData data)
    {
        if (JsonHelper.ContainsKey(data, "fb_id"))
        {
            uid = JsonHelper.GetString(data, "fb_id", null);
        }
        if (JsonHelper.ContainsKey(data, "name"))
        {
            name = JsonHelper.GetString(data, "name");
        }
        if (JsonHelper.ContainsKey(data, "picture"))
        {
            picture = JsonHelper.GetString(data, "picture");
        }
        if (JsonHelper.ContainsKey(data, "timestamp"))
        {
            timestamp = JsonHelper.GetDouble(data, "timestamp");
        }
        if (JsonHelper.ContainsKey(data, "friends"))
        {
            JsonData f = data["friends"];
            if (f.IsArray)
            {
                friends = new SaAccount[f.Count];
                for (int i = 0; i < f.Count; i++)
                {
                    friends[i] = new SaAccount();
                    friends[i].SetJsonData(f[i]);
                }
            }
        }
    }

    public JsonData ToJsonData(bool extra, bool local)
    {
        JsonData data = new JsonData();
        data.SetJsonType(JsonType.Object);
        if (null != uid)
        {
            data["fb_id"] = uid;
        }
        data["name"] = name;
        data["picture"] = picture;
        if (extra && null != friends)
        {
            JsonData f = new JsonData();
            f.SetJsonType(JsonType.Array);
            for (int i = 0; i < friends.Length; i++)
            {
                f.Add(friends[i].ToJsonData(false, local));
            }
            data["friends"] = f;
        }
        if (local)
        {
            data["timestamp"] = timestamp;
        }
        return data;
    }
}
