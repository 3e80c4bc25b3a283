// Stand-in for the game's remote servers (network transport): answers of the local SaIServer and SaActivityMgr stand-ins (and of the Facebook stand-in, stubs/Android/JavaUnityFB.cs) are delivered from here on a later frame, as network replies would be. No network.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hidden DontDestroyOnLoad object that runs posted answers on the next Update, so callers that
/// subscribe after sending a request still get the reply.
/// </summary>
public class SaServerQueue : MonoBehaviour
{
    private static SaServerQueue sCurrent = null;

    private List<Action> pending = new List<Action>();

    public static SaServerQueue Current
    {
        get
        {
            if (sCurrent == null && !CRUnityMessenger.applicationIsQuitting)
            {
                GameObject go = new GameObject("SaServerStandIn");
                DontDestroyOnLoad(go);
                sCurrent = go.AddComponent<SaServerQueue>();
            }
            return sCurrent;
        }
    }

    public static void Post(Action answer)
    {
        if (Current != null)
        {
            Current.pending.Add(answer);
        }
    }

    void Update()
    {
        if (pending.Count == 0)
        {
            return;
        }
        Action[] answers = pending.ToArray();
        pending.Clear();
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i]();
        }
    }

    void OnDestroy()
    {
        if (sCurrent == this)
        {
            sCurrent = null;
        }
    }
}
