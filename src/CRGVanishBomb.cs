/*
 * Scans every board cell in row-major order. It looks for a top element that is a bomb of type
 * Squib, ActArea, ActHor or ActVer with isbombing set, and runs BombProcess on each one found.
 * When at least one fires, the game manager is flagged with isElementVanished and its
 * exchangeTouch and exchangeTo are cleared. The return value reports whether anything fired.
 */
using System.Collections.Generic;

/// <summary>
/// 引爆特殊道具，如果有引爆或者正在引爆中的道具，触发消除
/// </summary>
public class CRGVanishBomb : GIVanish
{
    public override bool Vanish()
    {
        bool reBool = false;
        for (int i = 0; i < Const.mapRow;i++ )
        {
            for (int j = 0; j < Const.mapColumn; j++)
            {
                List<GIElement> listEle = CRMgrGame.Instance.elements[i][j];
                if (listEle == null || listEle.Count <= 0)
                {
                    continue;
                }
                // Only the first element of a cell's list is examined; a bomb lower in the list is
                // never triggered here.
                if (!listEle[0].IsBomb())
                {
                    continue;
                }
                CRGBombs bomb = listEle[0].GetComponent<CRGBombs>();
                BombType bombType = bomb.bombType;
                if (bombType != BombType.Squib && bombType != BombType.ActArea && bombType != BombType.ActHor && bombType != BombType.ActVer)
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
