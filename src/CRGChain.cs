using UnityEngine;

/// <summary>
/// Chain over the piece of its cell: the piece can neither be swapped nor fall. A match next to it
/// or over it, or a bomb, takes one life; at 0 the chain breaks and frees the piece.
/// </summary>
public class CRGChain : GIElement
{
    public int life = 1;
    public int taskId = 0;
    public GameObject spine;

    private bool canChangeLife = true;
    private Component spineComp;

    void Awake()
    {
        base.Awake();
        vanished = true;
        transed = false;
        exchanged = false;
        singleScore = 100;
        if (spine != null)
        {
            spineComp = spine.GetComponent("SkeletonAnimation");
        }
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

    /// <summary>
    /// Shakes the chain when the player tries to move its piece.
    /// </summary>
    public void AddIdleSpine()
    {
        if (spineComp != null)
        {
            BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, "doudong", false);
            BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation(spineComp, 0, "daiji", true, 0f);
        }
    }

    public override void BrokeEffectProcess(GIElement element, bool isEntire = false, bool isNear = false)
    {
        if (element != this)
        {
            return;
        }
        if (canChangeLife || isEntire)
        {
            canChangeLife = false;
            life--;
            GUtils.CreateLifeChangeScoreEffect(this);
            if (life <= 0 || isEntire)
            {
                life = 0;
                CRMgrGame.Instance.eventTransfer -= OnListenTransfer;
                DeleteElement();
                AddLifeChangeAnimation("ActionPrefab/E_tielian", this);
                GUtils.ElementDestoryByVanish(this, true, true, 0f);
            }
        }
    }

    public override int GetTaskId()
    {
        return taskId;
    }
}
