using UnityEngine;

/// <summary>
/// Scene singleton for the built-in avatars. A built-in picture is stored as its id, "1" to
/// avatars.Length; anything else (a URL, null) shows placeHolder. Current is null before Awake and
/// after OnDestroy.
/// </summary>
public class AvatarRes : MonoBehaviour
{
    static AvatarRes instance;

    public Texture[] avatars;
    public Texture placeHolder;

    public static AvatarRes Current
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public bool IsAvatar(string picture)
    {
        int id;
        return int.TryParse(picture, out id) && id >= 1 && id <= avatars.Length;
    }

    public Texture GetAvatar(int id)
    {
        if (id >= 1 && id <= avatars.Length)
        {
            return avatars[id - 1];
        }
        return placeHolder;
    }

    public Texture GetAvatar(string picture)
    {
        return GetAvatar(GetId(picture));
    }

    /// <summary>
    /// The picture string of built-in avatar number index.
    /// </summary>
    public string GetAvatarByIndex(int index)
    {
        return index.ToString();
    }

    /// <summary>
    /// 0 when the picture is not a built-in avatar.
    /// </summary>
    public int GetId(string picture)
    {
        return IsAvatar(picture) ? int.Parse(picture) : 0;
    }

    public int GetId(Texture texture)
    {
        return System.Array.IndexOf(avatars, texture) + 1;
    }

    public string RandomAvatar()
    {
        return Random.Range(1, avatars.Length + 1).ToString();
    }
}
