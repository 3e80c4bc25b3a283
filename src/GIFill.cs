using UnityEngine;

/// <summary>
/// Base of the refill rule of a level (CRGFillRand), set on the level prefab root. fillFrom are
/// the spawn seats; fillTypes, fillGaps and fillRatios are read side by side per spawn seat and
/// describe the special piece a seat may drop, how many moves apart and with which chance.
/// </summary>
public class GIFill : MonoBehaviour
{
    public Transform[] fillFrom = new Transform[0];
    public FillType[] fillTypes = new FillType[0];
    public int[] fillGaps = new int[0];
    public float[] fillRatios = new float[0];

    /// <summary>
    /// (row, column) of each fillFrom seat, set by GetFillPosInfo.
    /// </summary>
    [HideInInspector]
    public Vector2[] fillPosInfo = new Vector2[0];
    /// <summary>
    /// Spawn slot chosen for the next special piece, -1 when none is chosen.
    /// </summary>
    [HideInInspector]
    public int specialCol = -1;
    /// <summary>
    /// Moves since the last special piece.
    /// </summary>
    [HideInInspector]
    public int curFillGap = 0;
    [HideInInspector]
    public bool needResetGap = false;
    /// <summary>
    /// The last special piece was a bomb.
    /// </summary>
    [HideInInspector]
    public bool isPreBomb = false;

    public virtual void GetFillPosInfo()
    {
    }

    public virtual void DoFillInit(GameObject parent)
    {
    }

    public virtual bool DoFillLine(GameObject parent)
    {
        return false;
    }

    public virtual bool DoFillButterFly(GameObject parent)
    {
        return false;
    }

    public virtual void CreateMaskBlockByFillPos()
    {
    }

    /// <summary>
    /// Called once per move: counts the move toward the fill gaps, or starts a new count after a
    /// special piece was dropped.
    /// </summary>
    public void IncreaseGaps()
    {
        if (needResetGap)
        {
            needResetGap = false;
            curFillGap = 0;
        }
        else
        {
            curFillGap++;
        }
    }

    public bool IsFillBomb(FillType type)
    {
        return type == FillType.Plane1 || type == FillType.Plane2 || type == FillType.BombH || type == FillType.BombV
            || type == FillType.BombArea || type == FillType.BombHV || type == FillType.BombHVA;
    }

    /// <summary>
    /// True when (row, column) is one of the spawn seats.
    /// </summary>
    public bool IsFillPos(int row, int column)
    {
        for (int i = 0; i < fillPosInfo.Length; i++)
        {
            if ((int)fillPosInfo[i].x == row && (int)fillPosInfo[i].y == column)
            {
                return true;
            }
        }
        return false;
    }
}
