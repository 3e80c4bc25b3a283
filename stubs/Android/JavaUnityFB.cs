// Stand-in for the native Facebook bridge (Java class com.cocos2d.fendetec.template.UnityFB, reached by DGFacebook_Android):
// a local sign-in. The player of this machine logs in with a token made on the spot and kept in a file of the save folder,
// as the SDK keeps its session; answers come through the messenger (Platform.UnityMessenger) on a later frame. No network:
// the player's friends are the local game server's (SaIServer), and requests and shares are answered sent.
using System;
using LitJson;
using UnityEngine;

[JavaClass("com.cocos2d.fendetec.template.UnityFB")]
public class JavaUnityFB : SaLocalServer
{
    private static JavaUnityFB instance = null;

    // { id: "<player id>", token: "<token while logged in>" }
    private JavaUnityFB() : base("facebook.json")
    {
        if (!store.ContainsKey("id"))
        {
            store["id"] = Guid.NewGuid().ToString("N");
            Save();
        }
    }

    private static JavaUnityFB Current
    {
        get
        {
            if (instance == null)
            {
                instance = new JavaUnityFB();
            }
            return instance;
        }
    }

    private static void Answer(Action<CRUnityMessenger> call)
    {
        SaServerQueue.Post(delegate ()
        {
            if (Platform.UnityMessenger != null)
            {
                call(Platform.UnityMessenger);
            }
        });
    }

    static bool isLogin()
    {
        return Current.store.ContainsKey("token");
    }

    static bool isMessengerInstalled()
    {
        return true;
    }

    static string getToken()
    {
        if (!isLogin())
        {
            return string.Empty;
        }
        JsonData token = NewObject();
        token["userID"] = Current.store["id"];
        token["tokenString"] = Current.store["token"];
        return token.ToJson();
    }

    static string getPromotionCodes()
    {
        return string.Empty;
    }

    static void login(string permissions)
    {
        Current.store["token"] = Guid.NewGuid().ToString("N");
        Current.Save();
        string token = getToken();
        Answer(m => m.onFBLogin(token));
    }

    static void logout()
    {
        Current.store.Remove("token");
        Current.Save();
    }

    /// <summary>
    /// "me" is the player: id, name (the machine's user) and a picture without an address.
    /// </summary>
    static void graphRequest(string path, string param)
    {
        JsonData answer = NewObject();
        answer["path"] = path;
        if ("me" == path && isLogin())
        {
            JsonData me = NewObject();
            me["id"] = Current.store["id"];
            me["name"] = Environment.UserName;
            me["picture"] = NewObject();
            me["picture"]["data"] = NewObject();
            me["picture"]["data"]["url"] = string.Empty;
            answer["result"] = me;
        }
        else
        {
            answer["err"] = "unknown path " + path;
        }
        string result = answer.ToJson();
        Answer(m => m.onFBGraphRequest(result));
    }

    /// <summary>
    /// The friends who play: the game server's friends, as {id, name, picture: {data: {url}}}.
    /// </summary>
    static void fetchFriends(int limits, string param)
    {
        JsonData friends = NewArray();
        JsonData known = SaIServer.Current.Friends();
        for (int i = 0; i < known.Count; i++)
        {
            JsonData friend = NewObject();
            friend["id"] = JsonHelper.GetString(known[i], "fb_id");
            friend["name"] = JsonHelper.GetString(known[i], "name");
            friend["picture"] = NewObject();
            friend["picture"]["data"] = NewObject();
            friend["picture"]["data"]["url"] = JsonHelper.GetString(known[i], "picture");
            friends.Add(friend);
        }
        string result = friends.ToJson();
        Answer(m => m.onFBFriends(result));
    }

    /// <summary>
    /// Sent to the recipients named (a JSON array of ids), else to every friend (the player picks them all).
    /// </summary>
    static void sendRequest(string title, string message, string recipients, int filter)
    {
        JsonData answer = NewObject();
        answer["request"] = Guid.NewGuid().ToString("N");
        answer["to"] = JsonMapper.ToObject(string.IsNullOrEmpty(recipients) ? JsonMapper.ToJson(SaIServer.Current.FriendIds()) : recipients);
        string result = answer.ToJson();
        Answer(m => m.onFBGameRequest(result));
    }

    static void share(string title, string content, string image, string link)
    {
        Shared();
    }

    static void share2Messenger(string pageId, string title, string content, string image, string link, string button)
    {
        Shared();
    }

    private static void Shared()
    {
        JsonData answer = NewObject();
        answer["postId"] = Guid.NewGuid().ToString("N");
        string result = answer.ToJson();
        Answer(m => m.onFBShare(result));
    }
}
