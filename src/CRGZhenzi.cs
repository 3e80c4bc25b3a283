using UnityEngine;

/// <summary>
/// Falling obstacle that takes hits: beans (Tangdou, BaiDou), eggs (Jidan), wood boxes, nuts and
/// colour candies (zType). It cannot be swapped; a match next to it or a bomb takes one life per
/// settle step, and at 0 it is collected. A wood box then leaves the bomb of its wbType. A white
/// bean (BaiDou) also shields what lies behind it from line bombs.
/// </summary>
public class CRGZhenzi : GIElement
{
    public ZhenziType zType = ZhenziType.Tangdou;
    public WoodBoxType wbType = WoodBoxType.Common;
    public int life = 1;
    public int taskId = 0;
    /// <summary>
    /// Sprite per life left (index life - 1), empty to keep the prefab sprite.
    /// </summary>
    public Sprite[] lifeSprites = new Sprite[0];
    [HideInInspector]
    public SpriteRenderer spr;

    private bool canChangeLife = true;

    void Awake()
    {
        base.Awake();
        vanished = true;
        transed = true;
        exchanged = false;
        singleScore = 100;
        spr = GetComponent<SpriteRenderer>();
        if (spr == null)
        {
            spr = GetComponentInChildren<SpriteRenderer>();
        }
    }

    void Start()
    {
        base.Start();
        CRMgrGame.Instance.eventTransfer += OnListenTransfer;
        SetLifePic();
    }

    public void OnListenTransfer()
    {
        canChangeLife = true;
        addedByBomb = false;
    }

    private void SetLifePic()
    {
        if (spr != null && lifeSprites.Length > 0)
        {
            spr.sprite = lifeSprites[Mathf.Clamp(life - 1, 0, lifeSprites.Length - 1)];
        }
    }

    public override void BrokeEffectProcess(GIElement element, bool isEntire = false, bool isNear = false)
    {
        if (element != this)
        {
            return;
        }
        if (!(canChangeLife || isEntire || vanishByType == BombVanishType.Plane))
        {
            return;
        }
        canChangeLife = false;
        life--;
        GUtils.CreateLifeChangeScoreEffect(this);
        if (life > 0 && !isEntire)
        {
            SetLifePic();
            return;
        }
        life = 0;
        CRMgrGame.Instance.eventTransfer -= OnListenTransfer;
        DeleteElement();
        GUtils.ElementDestoryByVanish(this, true, true, 0f);
        if (zType == ZhenziType.WoodBox && wbType != WoodBoxType.Common)
        {
            GUtils.AddQuestionBomb(this, GetBoxBombType(), wbType == WoodBoxType.BombPlane2);
        }
    }

    private BombType GetBoxBombType()
    {
        if (wbType == WoodBoxType.BombH)
        {
            return BombType.Hor;
        }
        if (wbType == WoodBoxType.BombV)
        {
            return BombType.Ver;
        }
        if (wbType == WoodBoxType.BombArea)
        {
            return BombType.Area;
        }
        if (wbType == WoodBoxType.BombPlane || wbType == WoodBoxType.BombPlane2)
        {
            return BombType.Plane;
        }
        BombType[] types = { BombType.Hor, BombType.Ver, BombType.Area };
        return types[Random.Range(0, types.Length)];
    }

    public override int GetTaskId()
    {
        return taskId;
    }
}
