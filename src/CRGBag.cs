using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gift bag on the board. Matches next to it or bombs take its lives; once empty it opens at the
/// end of a settle step (CheckCollect) and turns nearby plain pieces into its reward bombs.
/// </summary>
public class CRGBag : GIElement
{
    public int life = 1;
    public int taskId = 0;
    public BombType[] rewards = { BombType.Hor };

    private bool canChangeLife = true;
    private bool isOpen = false;

    void Awake()
    {
        base.Awake();
        vanished = true;
        transed = true;
        exchanged = false;
        singleScore = 100;
    }

    void Start()
    {
        base.Start();
        CRMgrGame.Instance.eventTransfer += OnListenTransfer;
    }

    public void OnListenTransfer()
    {
        canChangeLife = true;
        addedByBomb = false;
    }

    public override void BrokeEffectProcess(GIElement element, bool isEntire = false, bool isNear = false)
    {
        if (element != this || life <= 0)
        {
            return;
        }
        if (canChangeLife || isEntire)
        {
            canChangeLife = false;
            life--;
            GUtils.CreateLifeChangeScoreEffect(this);
            if (isEntire)
            {
                life = 0;
            }
        }
    }

    /// <summary>
    /// Opens an emptied bag: its rewards replace the nearest plain pieces, the bag is collected,
    /// and the board settles again. True while that happens.
    /// </summary>
    public bool CheckCollect()
    {
        if (life > 0 || isOpen)
        {
            return false;
        }
        isOpen = true;
        CRMgrGame.Instance.eventTransfer -= OnListenTransfer;
        CRMgrGame.Instance.bagList.Remove(this);

        List<GIElement> basics = GUtils.GetBasicElementList(true);
        basics.Sort((a, b) => (Mathf.Abs(a.row - row) + Mathf.Abs(a.column - column)).CompareTo(Mathf.Abs(b.row - row) + Mathf.Abs(b.column - column)));
        for (int i = 0; i < rewards.Length && i < basics.Count; i++)
        {
            GIElement elem = basics[i];
            elem.DeleteElement();
            elem.animatorCtrl.PlayAnimation("vanish", "animation/candy");
            GIElement bomb = GUtils.AddBombAnimation(elem, rewards[i]);
            bomb.GetComponent<CRGBombs>().isNewBomb = false;
        }
        DeleteElement();
        GUtils.ElementDestoryByVanish(this, true, true, 0f);
        CRMgrGame.Instance.isElementVanished = true;
        CRMgrGame.Instance.SetCheckVanishTimes(0);
        CRMgrGame.Instance.BeginVanish();
        return true;
    }

    public override int GetTaskId()
    {
        return taskId;
    }
}
