using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-level board settings, on the root of every level prefab (read by CRMgrGame.Awake,
/// CRGFillRand and CRGBombs). Element ids are one-based: id 1 is colour 0.
/// </summary>
public class CRLevelData : MonoBehaviour
{
    // Colours of the starting board and their weights in percent (empty: even).
    public int[] createElementId = new int[0];
    public float[] cEleProbability = new float[0];
    // Extra colours for refills and their weights (with createElementId first).
    public int[] freshElementId = new int[0];
    public float[] fEleProbability = new float[0];

    // Refill weights per colour (7 entries) when the level table gives none, and the easier set.
    public int[] targetElemRatio = new int[0];
    public int[] targetElemRatio1 = new int[0];
    // A colour whose board share is at least targetShare * thresholdRatio[j] is weighted with
    // adjustRatio[j] (first match wins).
    public float[] thresholdRatio = new float[0];
    public float[] adjustRatio = new float[0];

    // Fairy progress: pieces needed per fairy release.
    public int[] progressNeedNum = new int[0];
    // Tutorial steps shown at the start of the level.
    public GuideType[] guideTypes = new GuideType[0];
    public FairyPropType fairyPropType = FairyPropType.None;
    public LevelType levelType = LevelType.None;

    // Fruit drops: totals for the level, most on the board at once, moves between drops.
    public int totalApples = 0;
    public int totalPears = 0;
    public int maxDrop = 0;
    public int dropGap = 0;

    // Classic modes: numbered pieces may hold at most curLimitPct of the total, boardLimitNum on
    // the board, and a refill gets a number with chance elemNumRatio.
    public float curLimitPct = 0f;
    public int boardLimitNum = 0;
    public float elemNumRatio = 0f;

    /// <summary>
    /// Optional scripted refill: one line per move, each a list of element ids (one-based)
    /// separated by commas or spaces, handed out in order during that move.
    /// </summary>
    public TextAsset elemFile = null;

    private List<int[]> fileLines = null;
    private int fileMove = -1;
    private int fileCursor = 0;

    public bool CanReadFile()
    {
        if (fileLines == null)
        {
            fileLines = new List<int[]>();
            if (elemFile != null)
            {
                string[] lines = elemFile.text.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] parts = lines[i].Split(new char[] { ',', ' ', '\t', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
                    List<int> ids = new List<int>();
                    for (int k = 0; k < parts.Length; k++)
                    {
                        int id;
                        if (int.TryParse(parts[k], out id))
                        {
                            ids.Add(id);
                        }
                    }
                    if (ids.Count > 0)
                    {
                        fileLines.Add(ids.ToArray());
                    }
                }
            }
        }
        return fileLines.Count > 0;
    }

    /// <summary>
    /// The next scripted id of this move; past the last line the last line is used again.
    /// </summary>
    public int GetElemID(int moveCount)
    {
        if (!CanReadFile())
        {
            return 1;
        }
        if (moveCount != fileMove)
        {
            fileMove = moveCount;
            fileCursor = 0;
        }
        int[] line = fileLines[Mathf.Min(moveCount, fileLines.Count - 1)];
        int id = line[fileCursor % line.Length];
        fileCursor++;
        return id;
    }
}
