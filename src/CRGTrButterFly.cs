/*
 * Makes butterflies on the board rise, one at a time from the top row down, once elements have
 * vanished. Transfer keeps asking CanLadyBirdRise whether any eligible butterfly is left. Each
 * time, it lets GetHighestLaydBird pick the one with the smallest row and calls RiseUp on it.
 * Afterwards it clears isNewFly on every listed butterfly, so those added during this pass become
 * eligible on the next call.
 */
using UnityEngine;

/// <summary>
/// 不是一只而是一群，蝴蝶效应
/// </summary>
public class CRGTrButterFly : GITransfer
{
    public CRGTrButterFly() { }
    /// <summary>
    /// 是否有蝴蝶能够起飞
    /// </summary>
    /// <returns></returns>
    private bool CanLadyBirdRise()
    {
        // Eligible means the entry is not null, was not flagged new during this pass, and has not
        // already risen.
        for (int i = 0; i < CRMgrGame.Instance.butterflyList.Count; i++)
        {
            CRGButterfly bird = CRMgrGame.Instance.butterflyList[i];
            if (bird && !bird.isNewFly && !bird.isRise)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取可起飞的最高蝴蝶
    /// </summary>
    /// <returns></returns>
    private CRGButterfly GetHighestLaydBird()
    {
        // Starting at 10 means only rows 0 to 9 can be picked. The strict comparison keeps the
        // earliest list entry on a tie: rows 4, 2, 2 select index 1.
        int highestHeight = 10;
        int highestBirdIndex = -1;
        for (int i = 0; i < CRMgrGame.Instance.butterflyList.Count; i++)
        {
            CRGButterfly bird = CRMgrGame.Instance.butterflyList[i];
            if (bird && !bird.isNewFly && !bird.isRise)
            {
                GIElement comp = bird.gameObject.GetComponent<GIElement>();
                int birdRow = comp.row;

                if (highestHeight > birdRow)
                {
                    highestBirdIndex = i;
                    highestHeight = birdRow;
                }
            }
        }
        if (highestBirdIndex != -1)
        {
            return CRMgrGame.Instance.butterflyList[highestBirdIndex];
        }
        return null;
    }

    public override bool Transfer()
    {
        bool isMove = false;
        if (CRMgrGame.Instance.isElementVanished && CRMgrGame.Instance.butterflyList.Count > 0)
        {
			// The check is repeated after every rise, so the loop runs until no eligible butterfly
			// remains.
			for (bool canLadyBirdRise = CanLadyBirdRise(); canLadyBirdRise; canLadyBirdRise = CanLadyBirdRise())
            {
                CRGButterfly bird = GetHighestLaydBird();
                if (bird)
                {
                    bird.RiseUp();
                    isMove = true;
                }
            }
        }

        // This runs even when nothing vanished, so a butterfly flagged new is skipped for exactly
        // one Transfer call.
        for (int i = 0; i < CRMgrGame.Instance.butterflyList.Count; i++)
        {
            CRGButterfly bird = CRMgrGame.Instance.butterflyList[i];
            if (bird && bird.isNewFly)
            {
                bird.isNewFly = false;
            }
        }

        return isMove;
    }
}
