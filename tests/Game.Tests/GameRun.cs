using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does: a fresh engine and save folder, then the first scene.</summary>
public static class GameRun
{
    /// <summary>The repository's Assets folder, found from this source file's place.</summary>
    public static string Assets => AssetsBeside();

    static string AssetsBeside([CallerFilePath] string file = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "Assets"));
    }

    /// <summary>Boots from SaInit and runs until the map scene is up.</summary>
    public static void Boot(float seconds = 5f)
    {
        data = Path.Combine(Path.GetTempPath(), "match3-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Restart(seconds);
    }

    static string data;

    /// <summary>Quits the game and starts it again on the same save, as a new process would.</summary>
    public static void Restart(float seconds = 5f)
    {
        // Ends the previous game first (its scripts' OnDestroy take them out of the game's statics),
        // then starts the game's static state anew.
        Engine.Quit();
        ResetStatics();
        Engine.Start(Assets, data);
        SceneManager.LoadScene("Init");
        Engine.Run(seconds);
    }

    /// <summary>
    /// The game's lazily made plain singletons (a class's static "instance", "sInstance" or "sCurrent" of its
    /// own type, not an engine object) are dropped to be made anew, and its once-a-process flags cleared.
    /// </summary>
    static void ResetStatics()
    {
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (Type type in typeof(SaInit).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters || typeof(UnityEngine.Object).IsAssignableFrom(type)) continue;
            foreach (FieldInfo f in type.GetFields(statics))
            {
                if (f.FieldType == type && (f.Name == "instance" || f.Name == "sInstance" || f.Name == "sCurrent")) f.SetValue(null, null);
            }
        }
        CRUnityMessenger.applicationIsQuitting = false;
        Platform.isInited = false;
    }

    /// <summary>The levels below the given one won with 3 stars, saved as the game saves a won level.</summary>
    public static void ClearLevelsBelow(int level)
    {
        for (int l = 1; l < level; l++)
        {
            UIUserDatasMgr.SaveGameLevelData(l, 3, 100, true);
        }
    }

    /// <summary>No script threw (missing bundles are logged as errors before their Resources fallback).</summary>
    public static void NoScriptExceptions()
    {
        Assert.DoesNotContain(Engine.Errors, e => e.Contains("Exception"));
    }

    /// <summary>Closes the map's pop-ups in front, each by its last Close (or a pop-up's Button), until the awaited one shows.</summary>
    public static void CloseDialogsUntil(Func<bool> shown)
    {
        for (int i = 0; i < 10 && !shown(); i++)
        {
            Button close = Engine.FindByPath("Canvas/Dialogs").GetComponentsInChildren<Button>().LastOrDefault(b => b.name == "Close" || b.name == "Button");
            Assert.NotNull(close);
            close.onClick.Invoke();
            Engine.Run(3f);
        }
        Assert.True(shown());
    }

    /// <summary>Taps a button by its object path, as the host does, and lets a second pass.</summary>
    public static void Tap(string path, float seconds = 1f)
    {
        GameObject go = Engine.FindByPath(path);
        Assert.True(go != null && go.activeInHierarchy, "no active object " + path);
        go.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Engine.Run(seconds);
    }
}
