using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Beam of a rainbow bomb (bombEffectPools slot 3): a LineRenderer from the bomb to one target
/// piece, with the target glow (slot 4) placed on that piece. The bomb's maxDis keeps the longest
/// beam. A beam reaches its piece after its length / speed seconds and breaks it; the longest beam
/// (the bomb's lineCtrl) then lets the bomb itself vanish, whose vanish end clears magicBreakTrans.
/// A rainbow swapped with a bomb holds the board (CRGBombs.BombProcess raises breakTransNum) until
/// that longest beam ends.
/// </summary>
public class CRLineControl : MonoBehaviour
{
    [HideInInspector]
    public GIElement linkElement;
    public float speed = 10f;
    private LineRenderer line;
    private CRGBombs bomb;
    private bool holdsBoard;

    public void InitLine(Vector3 targetPos, GameObject light, CRGBombs bomb)
    {
        Vector3 from = bomb.transform.position;
        line = GetComponent<LineRenderer>();
        if (line == null)
        {
            line = GetComponentInChildren<LineRenderer>();
        }
        if (line != null)
        {
            line.positionCount = 2;
            line.SetPosition(0, from);
            line.SetPosition(1, targetPos);
        }
        transform.position = from;
        if (light != null)
        {
            light.transform.position = targetPos;
        }
        float dis = Vector3.Distance(from, targetPos);
        if (bomb.lineCtrl == null || dis > bomb.maxDis)
        {
            bomb.lineCtrl = this;
        }
        bomb.maxDis = Mathf.Max(bomb.maxDis, dis);
        this.bomb = bomb;
        holdsBoard = bomb.changeEle != null && bomb.changeEle.IsBomb();
        Invoke("Reach", dis / speed);
    }

    void Reach()
    {
        if (linkElement != null)
        {
            CRMgrGame.Instance.VanishWithDelay(0f, new List<GIElement> { linkElement });
        }
        if (bomb != null && bomb.lineCtrl == this)
        {
            bomb.lineCtrl = null;
            bomb.DeleteElement();
            bomb.animatorCtrl.PlayAnimation("vanish", "animation/candy");
            if (holdsBoard)
            {
                CRMgrGame.Instance.SubBreakTransNum();
            }
        }
        linkElement = null;
        bomb = null;
        CRMgrGame.Instance.bombEffectPools.PutObject(gameObject, 3);
    }
}
