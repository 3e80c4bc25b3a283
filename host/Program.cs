// The start: does the engine's part and no more. Boots the first scene (its SaInit), runs frames,
// takes typed input and prints the active screen as text.
//
//   dotnet run --project host                 commands are read from standard input, one a line
//   dotnet run --project host -- "wait 3; tap Canvas/Play; screen"
//
// Commands: tap <object path> | tap <row> <col> (a board cell) |
//           swipe <x1> <y1> <x2> <y2> (screen pixels) | swipe <row> <col> <up|down|left|right> (board cells) |
//           key back | type <input path> <text> | wait <seconds> | screen | quit
// While a level runs, the screen print ends with the board under its column numbers, each row after its number.
// The host ends when the game quits (Application.Quit).
// A toggle's path is followed by on/off; "music:" names the looping music that plays.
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
            if (Engine.QuitRequested)
            {
                Console.WriteLine("the game quit");
                break;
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
                int row, col;
                if (w.Length == 3 && int.TryParse(w[1], out row) && int.TryParse(w[2], out col))
                {
                    Input.SimulateTap(CellPoint(row, col));
                }
                else
                {
                    Tap(string.Join(" ", w.Skip(1)));
                }
                Engine.Run(1f);
                break;
            case "swipe":
                if (w.Length == 4)
                {
                    int r = int.Parse(w[1]), c = int.Parse(w[2]);
                    int dr = w[3] == "up" ? -1 : w[3] == "down" ? 1 : 0;
                    int dc = w[3] == "left" ? -1 : w[3] == "right" ? 1 : 0;
                    if (dr == 0 && dc == 0) throw new ArgumentException("direction: up, down, left or right");
                    Swipe(CellPoint(r, c), CellPoint(r + dr, c + dc));
                }
                else
                {
                    float[] p = w.Skip(1).Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    Swipe(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                }
                Engine.Run(1.5f);
                break;
            case "key":
                Input.SimulateKeyPress(KeyCode.Escape);
                Engine.Run(1f);
                break;
            case "type":
                Find(w[1]).GetComponent<UnityEngine.UI.InputField>().text = string.Join(" ", w.Skip(2));
                Engine.Run(0.5f);
                break;
            default:
                Console.WriteLine("? tap <path> | tap <row> <col> | swipe <row> <col> <up|down|left|right> | swipe x1 y1 x2 y2 | key back | type <input path> <text> | wait <s> | screen | quit");
                return true;
        }
        Console.WriteLine(Screen());
        return true;
    }

    static void Tap(string path)
    {
        GameObject go = Find(path);
        if (go == null || !go.activeInHierarchy) throw new ArgumentException("no active object " + path);
        var button = go.GetComponent<UnityEngine.UI.Button>();
        var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
        if (button != null && button.interactable) button.onClick.Invoke();
        else if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
        else throw new ArgumentException(path + " is not a button");
    }

    /// <summary>An object by the path the screen prints: names from a root, "#n" picks the n-th of same-named siblings.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        IEnumerable<Transform> level = Engine.RootObjects().Select(g => g.transform);
        Transform found = null;
        foreach (string part in parts)
        {
            string name = part;
            int nth = 1, hash = part.LastIndexOf('#');
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out nth)) name = part.Substring(0, hash);
            found = level.Where(t => t.name == name).Skip(nth - 1).FirstOrDefault();
            if (found == null) return null;
            level = Children(found);
        }
        return found.gameObject;
    }

    static IEnumerable<Transform> Children(Transform t)
    {
        for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
    }

    /// <summary>The screen point of a board cell's centre in the running level.</summary>
    static Vector2 CellPoint(int row, int col)
    {
        if (CRMgrGame.Instance == null) throw new ArgumentException("no level is running");
        return Camera.main.WorldToScreenPoint(CRMgrGame.Instance.basePostion[row, col]);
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
        Print(Engine.RootObjects().Select(g => g.transform), "", sb);
        var music = Engine.RootObjects().SelectMany(g => g.GetComponentsInChildren<AudioSource>()).Where(a => a.loop && a.isPlaying);
        if (music.Any()) sb.AppendLine("music: " + string.Join(", ", music.Select(a => a.clip.name)));
        if (CRMgrGame.Instance != null && CRMgrGame.Instance.lData != null) PrintBoard(CRMgrGame.Instance, sb);
        return sb.ToString();
    }

    /// <summary>
    /// The level's cells from top to bottom: the colour of a piece (0-6), with its bomb kind
    /// (H row, V column, A area, R rainbow...); other kinds by their letter, the piece under a chain or
    /// ice after its letter, and a kind under the top one (a meadow, wall or water under a piece) by its
    /// letter after it; '.' an empty cell, ' ' no cell.
    /// </summary>
    static void PrintBoard(CRMgrGame game, StringBuilder sb)
    {
        sb.AppendLine("board:");
        sb.AppendLine("   " + string.Concat(Enumerable.Range(0, GData.COLS).Select(c => c.ToString().PadRight(4))).TrimEnd());
        for (int r = 0; r < GData.ROWS; r++)
        {
            var line = new StringBuilder();
            for (int c = 0; c < GData.COLS; c++)
            {
                List<GIElement> cell = game.seats[r][c] != null ? game.elements[r][c] : null;
                string s = cell == null ? "" : cell.Count == 0 || cell[0] == null ? "." : CellText(cell[0]);
                // A chain or ice is followed by the piece under it, which its lines take (C2).
                GIElement under = cell != null && cell.Count > 0 && GMapAnalysis.IsCover(cell[0]) ? cell[0].GetMoveElement() : null;
                if (under != null) s += CellText(under);
                if (cell != null && cell.Count > 1 && cell[cell.Count - 1].gElement == null) s += Letter(cell[cell.Count - 1]);
                line.Append(s.PadRight(4));
            }
            if (line.ToString().Trim().Length > 0) sb.AppendLine(r.ToString().PadRight(3) + line.ToString().TrimEnd());
        }
    }

    static string CellText(GIElement e)
    {
        CRGElement piece = e.gElement;
        if (piece == null) return Letter(e);
        if (e.GetComponent<CRGButterfly>() != null) return "Y";
        string kind = piece.bombType == BombType.Not ? "" : piece.bombType.ToString().Substring(0, 1);
        // Active bombs join no line and go off when swiped: h, v, a.
        switch (piece.bombType)
        {
            case BombType.ActHor: kind = "h"; break;
            case BombType.ActVer: kind = "v"; break;
            case BombType.ActArea: kind = "a"; break;
        }
        return piece.typeIndex + kind;
    }

    /// <summary>Each kind on the board by a letter of its own (the README lists them).</summary>
    static string Letter(GIElement e)
    {
        switch (e)
        {
            case CRGWoodIceSoil w:
                if (w.type == 0) return w.isQuestion ? "Q" : w.isWhite ? "U" : "W";
                return w.type == 1 ? "I" : w.type == 5 ? "K" : w.type == 6 ? "P" : w.type == 7 ? "X" : "W";
            case CRGChain: return "C";
            case CRGLeaf: return "L";
            case CRGWall: return "E";
            case CRGWater: return "w";
            case CRGBubble: return "B";
            case CRGBubbleBox: return "O";
            case CRGBag: return "G";
            case CRGZhenzi: return "Z";
            case CRGMeadow: return "M";
            case CRGFlower: return "F";
            case CRGDrinkBottle: return "D";
        }
        string name = e.GetType().Name;
        return name.Substring(0, 1);
    }

    static void Print(IEnumerable<Transform> level, string parent, StringBuilder sb)
    {
        var seen = new Dictionary<string, int>();
        foreach (Transform t in level)
        {
            seen[t.name] = seen.TryGetValue(t.name, out int n) ? n + 1 : 1;
            // Inactive objects and those scaled to nothing (hidden by a scale tween) are not on the screen.
            if (!t.gameObject.activeSelf || t.localScale.x == 0 || t.localScale.y == 0) continue;
            string path = parent + t.name + (seen[t.name] > 1 ? "#" + seen[t.name] : "");
            bool button = t.GetComponent<UnityEngine.UI.Button>() != null || t.GetComponent<UnityEngine.UI.Toggle>() != null;
            string text = Text(t);
            if (button || text != null)
            {
                sb.Append(button ? "[" + path + "]" : path);
                var toggle = t.GetComponent<UnityEngine.UI.Toggle>();
                if (toggle != null) sb.Append(toggle.isOn ? " on" : " off");
                var selectable = t.GetComponent<UnityEngine.UI.Selectable>();
                if (selectable != null && !selectable.interactable) sb.Append(" disabled");
                if (text != null) sb.Append(" \"" + text.Replace("\n", " ") + "\"");
                sb.AppendLine();
            }
            Print(Children(t), path + "/", sb);
        }
    }

    /// <summary>The text an enabled component of the object shows (Text, the game's sprite-digit texts...), if any.</summary>
    static string Text(Transform t)
    {
        foreach (Behaviour b in t.GetComponents<Behaviour>())
        {
            var p = b.enabled ? b.GetType().GetProperty("text", typeof(string)) : null;
            string s = p != null && p.CanRead ? p.GetValue(b) as string : null;
            if (!string.IsNullOrEmpty(s)) return s;
        }
        return null;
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
