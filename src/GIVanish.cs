using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the vanish rules (CRGVanishThree ... CRGVanishSeven, CRGVanishBomb,
/// CRGVanishMagicBottle). A rule registers itself with the game manager while enabled; DoVanish
/// runs them by descending priority and stops at the first that clears something.
/// </summary>
public class GIVanish : GIPriority
{
    protected void OnEnable()
    {
        if (null != CRMgrGame.Instance)
        {
            CRMgrGame.Instance.AddVanish(this);
        }
    }

    protected void OnDisable()
    {
        if (null != CRMgrGame.Instance)
        {
            CRMgrGame.Instance.RemoveVanish(this);
        }
    }

    public virtual bool Vanish()
    {
        return false;
    }

    /// <summary>
    /// Clears every matched group of at least num pieces found by the last analysis. A group of
    /// four in a line leaves a line bomb, five in a line a rainbow, a crossing group an area bomb.
    /// The swap that made the match counts as a move.
    /// </summary>
    protected bool CheckVanishByNum(int num)
    {
        if (CRMgrGame.Instance.needToAnalysis)
        {
            GMapAnalysis.Instance.DoAnalysis(3);
        }
        List<List<GIElement>> groups = GMapAnalysis.Instance.GetVanishElementByNum(num);
        if (groups.Count == 0)
        {
            return false;
        }

        CRMgrGame game = CRMgrGame.Instance;
        GIElement touch = game.exchangeTouch;
        GIElement touchTo = game.exchangeTo;
        if (touch != null)
        {
            GUtils.LevelCountUpdate();
            game.exchangeTouch = null;
            game.exchangeTo = null;
        }

        for (int i = 0; i < groups.Count; i++)
        {
            List<GIElement> group = groups[i];
            BombType bt = GMapAnalysis.Instance.GetGroupBombType(group);
            GIElement bombAt = null;
            if (bt != BombType.Not)
            {
                bombAt = GetBombPlace(group, touch, touchTo);
            }

            GUtils.SortCollectElement(group);
            int score = 0;
            for (int j = 0; j < group.Count; j++)
            {
                GIElement elem = group[j];
                elem.vanishByType = BombVanishType.Basic;
                if (elem.gElement != null)
                {
                    score += elem.gElement.normalScore;
                }
            }
            if (group.Count > 0 && score > 0)
            {
                GUtils.CreateNormalScoreEffect(group[group.Count / 2], score, group.Count);
            }
            game.comboTimes++;

            if (bombAt != null)
            {
                if (bombAt.IsBomb())
                {
                    // A bomb in the group goes off and leaves the new bomb behind (CRGBombs.VanishSelf).
                    bombAt.gElement.bombElem = bombAt;
                    bombAt.gElement.cBombType = bt;
                }
                else
                {
                    group.Remove(bombAt);
                    bombAt.DeleteElement();
                    bombAt.animatorCtrl.PlayAnimation("vanish", "animation/candy");
                    GIElement bomb = GUtils.AddBombAnimation(bombAt, bt);
                    bomb.GetComponent<CRGBombs>().isNewBomb = true;
                }
            }
            // Also marks the board as vanished and due for analysis.
            GUtils.VanishChainProcess(group.ConvertAll(GMapAnalysis.GetCover), false, false);
        }
        return true;
    }

    /// <summary>
    /// The new bomb appears where the player's swap ended when that piece is in the group, else in
    /// the middle of the group (or on its first uncovered piece).
    /// </summary>
    private GIElement GetBombPlace(List<GIElement> group, GIElement touch, GIElement touchTo)
    {
        if (touch != null && group.Contains(touch))
        {
            return touch;
        }
        if (touchTo != null && group.Contains(touchTo))
        {
            return touchTo;
        }
        // Not on a piece under a chain or ice, which stays.
        GIElement middle = group[group.Count / 2];
        return GMapAnalysis.GetCover(middle) == middle ? middle : group.Find(e => GMapAnalysis.GetCover(e) == e);
    }
}
