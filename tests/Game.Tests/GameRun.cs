using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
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
        // Ends the previous test's game first: its scripts' OnDestroy take them out of the game's statics.
        Engine.Quit();
        string data = Path.Combine(Path.GetTempPath(), "match3-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Engine.Start(Assets, data);
        SceneManager.LoadScene("Init");
        Engine.Run(seconds);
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
