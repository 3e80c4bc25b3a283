using UnityEngine;

/// <summary>
/// Bubble over a piece (from a bubble box or a bubble flower): the piece cannot be swapped until a
/// match next to it or a bomb pops the bubble. It falls with its piece.
/// </summary>
public class CRGBubble : GIElement
{
    public int taskId = 0;

    void Awake()
    {
        base.Awake();
        vanished = true;
        transed = true;
        exchanged = false;
        singleScore = 50;
    }

    public override void BrokeEffectProcess(GIElement element, bool isEntire = false, bool isNear = false)
    {
        if (element != this)
        {
            return;
        }
        CRMgrGame.Instance.isVanishBubble = true;
        GUtils.CreateLifeChangeScoreEffect(this);
        DeleteElement();
        GUtils.ElementDestoryByVanish(this, true, true, 0f);
    }

    public override int GetTaskId()
    {
        return taskId;
    }
}
