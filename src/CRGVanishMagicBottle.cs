/*
 * Walks every board cell in row-major order and fires each top-of-cell bomb of type Hor, Ver,
 * Area, Plane or Rainbow that has isbombing set, by calling BombProcess. If any fired, the game
 * manager's isElementVanished is set, exchangeTouch and exchangeTo are cleared, and true is
 * returned.
 */
using System.Collections.Generic;

/// <summary>
/// 使用魔瓶道具，立即爆炸横竖炸弹、方块炸弹、飞机炸弹和彩虹炸弹
/// </summary>
public class CRGVanishMagicBottle : GIVanish
{
    public override bool Vanish()
    {
        bool reBool = false;
        for (int i = 0; i < Const.mapRow; i++)
        {
            for (int j = 0; j < Const.mapColumn; j++)
            {
                List<GIElement> listEle = CRMgrGame.Instance.elements[i][j];
                if (listEle == null || listEle.Count <= 0)
                {
                    continue;
                }
                if (!listEle[0].IsBomb())
                {
                    continue;
                }
                CRGBombs bomb = listEle[0].GetComponent<CRGBombs>();
                BombType bombType = bomb.bombType;
                // The filter is the complement of CRGVanishBomb's: the Act types and Squib are
                // skipped here, and a matching bomb still needs isbombing set before it fires.
                if (bombType != BombType.Hor && bombType != BombType.Ver && bombType != BombType.Area && bombType != BombType.Plane && bombType != BombType.Rainbow)
                {
                    continue;
                }
                if (!bomb.isbombing)
                {
                    continue;
                }
                bomb.BombProcess();
                reBool = true;
            }
        }
        if (reBool)
        {
            CRMgrGame.Instance.isElementVanished = true;
            CRMgrGame.Instance.exchangeTouch = null;
            CRMgrGame.Instance.exchangeTo = null;
        }
        return reBool;
    }
}
