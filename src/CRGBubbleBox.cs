using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed box that blows a bubble over a random plain piece after each valid move
/// (CRMgrGame.WaitUser); it cannot be cleared.
/// </summary>
public class CRGBubbleBox : GIElement
{
    void Awake()
    {
        base.Awake();
        vanished = false;
        transed = false;
        exchanged = false;
        canDisBySpade = false;
    }

    /// <summary>
    /// Sends a bubble to a plain piece without one, arriving after time. False when there is none.
    /// </summary>
    public bool SpawnBubble(float time)
    {
        List<int> rows = new List<int>();
        List<int> columns = new List<int>();
        for (int i = 0; i < GData.ROWS; i++)
        {
            for (int j = 0; j < GData.COLS; j++)
            {
                if (GUtils.CanBubbleOnPos(i, j))
                {
                    rows.Add(i);
                    columns.Add(j);
                }
            }
        }
        if (rows.Count == 0)
        {
            return false;
        }
        int k = Random.Range(0, rows.Count);
        GUtils.SpawnBubble(transform.position, rows[k], columns[k], time);
        return true;
    }
}
