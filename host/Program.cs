// The start: does the engine's part and no more. Boots the first scene (its SaInit), runs frames,
// takes typed input and prints the active screen as text.
//
//   dotnet run --project host                 commands are read from standard input, one a line
//   dotnet run --project host -- "wait 3; tap Canvas/Play; screen"
//
// Commands: tap <object path> | swipe <x1> <y1> <x2> <y2> (screen pixels) | key back |
//           wait <seconds> | screen | quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    const string FirstScene = "Init";

    static int Main(string[] args)
    {
        string assets = FindAssets();
        string data = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Path.GetTempPath(), "match3-host");
        Directory.CreateDirectory(data);
        Engine.Start(assets, data);
        SceneManager.LoadScene(FirstScene);
        Engine.Run(3f);
        Console.WriteLine(Screen());

        IEnumerable<string> commands = args.Length > 0
            ? string.Join(";", args).Split(';')
            : ReadLines(Console.In);
        foreach (string line in commands)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            try
            {
                if (!Do(w)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
            }
        }
        Engine.Quit();
        return 0;
    }

    static bool Do(string[] w)
    {
        switch (w[0])
        {
            case "quit":
                return false;
            case "wait":
                Engine.Run(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "screen":
                break;
            case "tap":
                Tap(string.Join(" ", w.Skip(1)));
                Engine.Run(1f);
                break;
            case "swipe":
                float[] p = w.Skip(1).Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                Swipe(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                Engine.Run(1.5f);
                break;
            case "key":
                Input.SimulateKeyPress(KeyCode.Escape);
                Engine.Run(1f);
                break;
            default:
                Console.WriteLine("? tap <path> | swipe x1 y1 x2 y2 | key back | wait <s> | screen | quit");
                return true;
        }
        Console.WriteLine(Screen());
        return true;
    }

    static void Tap(string path)
    {
        GameObject go = Engine.FindByPath(path);
        if (go == null || !go.activeInHierarchy) throw new ArgumentException("no active object " + path);
        var button = go.GetComponent<UnityEngine.UI.Button>();
        var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
        if (button != null && button.interactable) button.onClick.Invoke();
        else if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
        else throw new ArgumentException(path + " is not a button");
    }

    /// <summary>A finger down at a, moved in five frames to b, lifted there.</summary>
    static void Swipe(Vector2 a, Vector2 b)
    {
        Input.SimulateTouch(a, TouchPhase.Began);
        Engine.Step(1f / 30f);
        for (int i = 1; i <= 5; i++)
        {
            Input.SimulateTouch(Vector2.Lerp(a, b, i / 5f), TouchPhase.Moved);
            Engine.Step(1f / 30f);
        }
        Input.SimulateTouch(b, TouchPhase.Ended);
    }

    /// <summary>Active objects that show a text or take a tap, by path, under the scene's name.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        sb.AppendLine("== " + SceneManager.GetActiveScene().name + " ==");
        foreach (GameObject root in Engine.RootObjects())
        {
            if (root.activeSelf) Print(root.transform, root.name, sb);
        }
        return sb.ToString();
    }

    static void Print(Transform t, string path, StringBuilder sb)
    {
        var text = t.GetComponent<UnityEngine.UI.Text>();
        bool button = t.GetComponent<UnityEngine.UI.Button>() != null || t.GetComponent<UnityEngine.UI.Toggle>() != null;
        if (button || (text != null && text.enabled && !string.IsNullOrEmpty(text.text)))
        {
            sb.Append(button ? "[" + path + "]" : path);
            if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"" + text.text.Replace("\n", " ") + "\"");
            sb.AppendLine();
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform c = t.GetChild(i);
            if (c.gameObject.activeSelf) Print(c, path + "/" + c.name, sb);
        }
    }

    static IEnumerable<string> ReadLines(TextReader r)
    {
        string line;
        while ((line = r.ReadLine()) != null) yield return line;
    }

    static string FindAssets()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string a = Path.Combine(d.FullName, "Assets");
                if (File.Exists(Path.Combine(a, "FORMAT.md"))) return a;
            }
        }
        return Path.GetFullPath("Assets");
    }
}
