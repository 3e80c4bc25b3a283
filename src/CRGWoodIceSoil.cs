/*
 * Obstacle element with several kinds, whose behaviour branches on type, with cases for 0, 1, 3,
 * 5, 6 and 7. Awake sets per-type flags, priority and sorting order. Start subscribes to
 * CRMgrGame.eventTransfer, shows the starting sprite or skin and, for type 6, hides the other
 * non-wall elements in its cell. Hits arrive through BrokeEffectProcess, which may delay or filter
 * them before WISLifeUpdate lowers life and then either plays the per-type hit visuals or deletes
 * the element. canChangeLife allows one hit until the next transfer event, with exceptions for
 * whole-element clears, plane bombs and type 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRGWoodIceSoil : GIElement {

    /// <summary>
    /// Remaining hits; also selects the sprite and several of the animation names.
    /// </summary>
    public int life;
    public Sprite[] eleSprite;

    public int type;
    /// <summary>
    /// -1 means no colour yet; the six-entry colour arrays below make 0 to 5 the usable values.
    /// </summary>
    public int colorIndex;
    public bool isWhite;

    public bool isQuestion;
    public bool isDouble;
    public bool isColor;
    public BombType qBombType;

    private SpriteRenderer sr;
    private Renderer render;
    private Component spineComp;

    /// <summary>
    /// One-hit guard, cleared by WISLifeUpdate and reset by OnListenTransfer.
    /// </summary>
    private bool canChangeLife = true;
    /// <summary>
    /// Colour last passed to SetColorIndex, compared with colorIndex for near hits on type 7.
    /// </summary>
    private int nearIndex = -1;

    private void Awake() {
        base.Awake();

        vanished = true;
        // Only types 1, 2 and 3 count as transed.
        transed = type == 1 || type == 2 || type == 3;
        exchanged = false;
        singleScore = 100;

        sr = gameObject.GetComponent<SpriteRenderer>();
        render = gameObject.GetComponent<Renderer>();
        spineComp = gameObject.GetComponent("SkeletonAnimation");

        // Types 0, 5, 6 and 7 ignore line, area and rainbow clears; a white type 0 also ignores
        // basic clears.
        if (type == 0 || type == 5 || type == 6 || type == 7) {
            byHorVer = false;
            byArea = false;
            byRainbow = false;
            if (type == 0 && isWhite == true) {
                byBasic = false;
            }
            // Types 6 and 7 sit at priority 107 and the others in this group at 25; the renderer's
            // sorting order follows the priority.
            priority = (type == 6 || type == 7) ? 95 + 12 : 25;
            if (render != null) {
                render.sortingOrder = priority;
            }
            if (type == 6 && isColor == true) {
                // A coloured type 6 starts looping the idle for its life, e.g. life 3 plays
                // zhixiangzi3_daiji.
                BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, "zhixiangzi" + life + "_daiji", true);
            }
        }
        else if (type == 1) {
            if (render != null) {
                render.sortingOrder = 55;
            }
            priority = 55;
        }
    }

    private void Start() {
        base.Start();

        AddTransferEvent();
        setElePic();
        ShowUnderElements(false);
    }

#region 切换动画
    private void AddTransferEvent() {
        CRMgrGame.Instance.eventTransfer += OnListenTransfer;
    }

    private void DelTransferEvent() {
        CRMgrGame.Instance.eventTransfer -= OnListenTransfer;
    }

    public void OnListenTransfer() {
        canChangeLife = true;
        addedByBomb = false;
    }
#endregion

    private void ShowUnderElements(bool show) {
        // Only type 6 covers its cell: every other element there except walls is scaled to zero,
        // or back to one when show is true.
        if (type == 6) {
            List<GIElement> surfaces = CRMgrGame.Instance.elements[row][column];
            for (int i = 0; i < surfaces.Count; i++) {
                if (surfaces[i] != this) {
                    CRGWall wall = surfaces[i].GetComponent<CRGWall>();
                    if (wall == null) {
                        surfaces[i].transform.localScale = show == true ? Vector3.one : Vector3.zero;
                    }
                }
            }
        }
    }

    private void setElePic() {
        if (eleSprite.Length > 0 && sr != null) {
            // Sprite for the current life, clamped to the array: life 3 with two sprites picks
            // index 1, and life 0 picks index 0.
            int i = life - 1;
            sr.sprite = eleSprite[Mathf.Clamp(i, 0, eleSprite.Length - 1)];
        }
        else if (type == 7) {
            // The type 7 skin list is offset by one, so colorIndex -1 maps to its first entry and
            // colorIndex 2 gives p, the same letter the six-entry arrays below give for 2.
            string[] colors = { "1", "y", "g", "p", "r", "b", "o" };
            BridgeMgr.Instance.SpineBridgeImp.SA_SetSkin(spineComp, colors[colorIndex + 1]);
        }
    }

    private void PlaySoundProcess() {
        // Types 0, 5 and 6 share one sound, type 1 uses another, and any other type plays none.
        if (type == 0) {
            BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[10], 1.0f);
        }
        else if (type == 1) {
            BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[8], 1.0f);
        }
        else if (type == 5) {
            BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[10], 1.0f);
        }
        else if (type == 6) {
            BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[10], 1.0f);
        }
    }

    private void WISLifeUpdate(GIElement element, bool isEntire) {
        // Acts only when the hit element is this one.
        if (element == this) {
            // A whole-element clear or a plane bomb bypasses the one-hit guard.
            if (canChangeLife == true || isEntire == true || vanishByType == BombVanishType.Plane) {
                canChangeLife = false;
                life--;
                // An uncoloured element gets a random colour on its first hit; SetColorIndex
                // stores it only for type 7.
                if (colorIndex == -1) {
                    int index = GUtils.GetTargetRandomIndex();
                    SetColorIndex(index);
                }

                // isEntire destroys the element at once, whatever life remains.
                if (life <= 0 || isEntire == true) {
                    life = 0;
                    ShowUnderElements(true);
                    // Unsubscribe before deletion so eventTransfer stops reaching this element.
                    DelTransferEvent();

                    DeleteElement();
                    if (type == 0) {
                        if (isQuestion) {
                            // A question block plays baozha1, or baozha1_2 when isDouble, then
                            // hands qBombType and isDouble to GUtils.AddQuestionBomb.
                            string anim = isDouble ? "baozha1_2" : "baozha1";
                            BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, anim, false);
                            GUtils.ElementDestoryByVanish(this);
                            GUtils.AddQuestionBomb(this, qBombType, isDouble);
                            AddLifeChangeAnimation("ActionPrefab/E_lihe", this, new Vector3());
                        }
                        else {
                            GUtils.ElementDestoryByVanish(this);
                            AddLifeChangeAnimation(isWhite == true ? "ActionPrefab/E_binggan1" : "ActionPrefab/E_binggan", this, new Vector3());
                        }
                    }
                    else if (type == 1) {
                        if (render != null) {
                            render.enabled = false;
                        }
                        // Counted toward its goal; the hidden ice is left in place.
                        GUtils.ElementDestoryByVanish(this, false);
                        AddLifeChangeAnimation("ActionPrefab/E_bingkuai3", this, new Vector3());
                        // 一个冰块被炸掉后，如果该冰块上层有火箭，要清除火箭发光图片
                        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
                        for (int i = 0; i < list.Count; i++) {
                            if (list[i].IsPassiveBomb() && list[i].gElement.bombType == BombType.Plane) {
                                list[i].gElement.SetTypeIndex(list[i].gElement.typeIndex);
                            }
                        }
                    }
                    else if (type == 3) {
                        // Type 3 only hides its renderer and makes no vanish or effect call.
                        if (render != null) {
                            render.enabled = false;
                        }
                    }
                    else if (type == 5) {
                        GUtils.ElementDestoryByVanish(this);
                        AddLifeChangeAnimation("ActionPrefab/E_nailao", this, new Vector3());
                    }
                    else if (type == 6) {
                        BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, "zhixiangzi1_baozha", false);
                        GUtils.ElementDestoryByVanish(this, true, true, 0.2f);
                        string[] colors = { "y", "g", "p", "r", "b", "o" };
                        // A coloured box picks its effect by colour, e.g. colorIndex 2 gives
                        // E_zhihezi1_p.
                        string action = isColor ? "ActionPrefab/E_zhihezi1_" + colors[colorIndex] : "ActionPrefab/E_zhihezi1";
                        AddLifeChangeAnimation(action, this, new Vector3());
                    }
                    else if (type == 7) {
                        BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, "zhixiangzi1_baozha", false);
                        GUtils.ElementDestoryByVanish(this, true, true, 0.2f);
                        string[] colors = { "y", "g", "p", "r", "b", "o" };
                        string action = "ActionPrefab/E_caisexiangzi_s" + colors[colorIndex];
                        AddLifeChangeAnimation(action, this, new Vector3());
                    }
                    else {
                        // Types with no case here, such as 2, are handled only by
                        // GUtils.AddClearSpine.
                        GUtils.AddClearSpine(element);
                    }
                }
                else {
                    // The element survived, so show the sprite for its new life.
                    setElePic();
                    if (type == 0) {

                        if (isQuestion) {
                            // life + 1 is the life before this hit: going from 3 to 2 plays
                            // baozha3 and then loops daiji2, with _2 appended to both when
                            // isDouble.
                            string anim = "baozha" + (life + 1) + (isDouble ? "_2" : string.Empty);
                            string anim2 = "daiji" + life + (isDouble ? "_2" : string.Empty);
                            BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, anim, false);
                            BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation(spineComp, 0, anim2, true);
                            if (life == 1) {
                                AddLifeChangeAnimation("ActionPrefab/E_lihe2", this, new Vector3());
                            }
                        }
                        else {
                            // A plain type 0 picks its effect by remaining life; any other value
                            // adds none.
                            if (life == 3) {
                                AddLifeChangeAnimation("ActionPrefab/E_binggan4", this, new Vector3());
                            }
                            else if (life == 2) {
                                AddLifeChangeAnimation(isWhite == true ? "ActionPrefab/E_binggan1" : "ActionPrefab/E_binggan", this, new Vector3());
                            }
                            else if (life == 1) {
                                AddLifeChangeAnimation(isWhite == true ? "ActionPrefab/E_binggan2" : "ActionPrefab/E_binggan3", this, new Vector3());
                            }
                        }
                    }
                    else if (type == 1) {
                        AddLifeChangeAnimation("ActionPrefab/E_bingkuai3", this, new Vector3());
                        // Type 1 re-arms after 0.3 s, so it can take more than one hit before the
                        // next transfer event.
                        StartCoroutine(_ResetCanChangeLife(0.3f));
                    }
                    else if (type == 5) {
                        // Type 5 makes the same non-removing vanish call as type 1 on every hit,
                        // not only on the last one.
                        GUtils.ElementDestoryByVanish(this, false);
                        AddLifeChangeAnimation("ActionPrefab/E_nailao", this, new Vector3());
                    }
                    else if (type == 6) {
                        // E.g. going from 2 to 1 plays zhixiangzi2_baozha, loops zhixiangzi1_daiji
                        // and adds E_zhihezi2.
                        string anim = "zhixiangzi" + (life + 1) + "_baozha";
                        string anim2 = "zhixiangzi" + life + "_daiji";
                        BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, anim, false);
                        BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation(spineComp, 0, anim2, true);
                        AddLifeChangeAnimation("ActionPrefab/E_zhihezi" + (life + 1), this, new Vector3());
                    }
                    else if (type == 7) {
                        // Type 7 uses the same shake and idle at every life; its effect varies
                        // only by colour.
                        string anim = "zhixiangzi1_doudong";
                        string anim2 = "zhixiangzi1_daiji";
                        BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, anim, false);
                        BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation(spineComp, 0, anim2, true);
                        string[] colors = { "y", "g", "p", "r", "b", "o" };
                        AddLifeChangeAnimation("ActionPrefab/E_caisexiangzi_" + colors[colorIndex], this, new Vector3());
                    }
                }

                // The sound plays for every hit that passed the guard, final or not.
                PlaySoundProcess();
            }
        }
    }

    private IEnumerator _ResetCanChangeLife(float delay) {
        yield return new WaitForSeconds(delay);
        canChangeLife = true;
    }

    private IEnumerator _WISLifeUpdate(GIElement element, bool isEntire) {
        // Delays the hit by 0.05 s; the guard is checked only when it finally runs.
        yield return new WaitForSeconds(0.05f);
        WISLifeUpdate(element, isEntire);
    }

    public override void BrokeEffectProcess(GIElement element, bool isEntire = false, bool isNear = false) {
        // A white type 0 takes hits 0.05 s late; type 7 counts a near hit only if colorIndex
        // equals the latest nearIndex, e.g. colorIndex 3 counts after SetColorIndex(3) but not
        // after SetColorIndex(1).
        if (type == 0 && isWhite) {
            StartCoroutine(_WISLifeUpdate(element, isEntire));
        }
        else if (type == 7) {
            if (isNear) {
                if (colorIndex == nearIndex) {
                    WISLifeUpdate(element, isEntire);
                }
            }
            else {
                WISLifeUpdate(element, isEntire);
            }
        }
        else {
            WISLifeUpdate(element, isEntire);
        }
    }

    public override void SetColorIndex(int index) {
        // Only type 7 keeps colours: the first call fixes colorIndex if it is unset, and every
        // call updates nearIndex.
        if (type == 7) {
            if (colorIndex == -1) {
                colorIndex = index;
            }
            nearIndex = index;
        }
    }

    public override GIElement GetMoveElement() {
        // Types 0, 5, 6 and 7 return GetVanishElement; type 1 returns the first element in its
        // cell that is vanished and has a gElement, or null.
        if (type == 0 || type == 5 || type == 6 || type == 7) {
            return GetVanishElement();
        }
        else if (type == 1) {
            List<GIElement> list = CRMgrGame.Instance.elements[row][column];
            for (int i = 0; i < list.Count; i++) {
                if (list[i].vanished == true && list[i].gElement != null) {
                    return list[i];
                }
            }
            return null;
        }
        return base.GetMoveElement();
    }

    public override void AddEnterSpine(GIElement elem, float time, List<Vector2> posInfo, bool isDoorTrans) {
        // Types 1 to 3 follow posInfo through CRElementMoveCtrl; all other types skip the entry
        // move.
        if (type > 0 && type < 4) {
            CRElementMoveCtrl move = gameObject.GetComponent<CRElementMoveCtrl>();
            move.InitMove(posInfo, isDoorTrans);
        }
    }

    public override int GetTaskId() {
        // isQuestion is checked before isWhite, so a white question block reports 0; type 6 and
        // unlisted types also report 0.
        if (type == 0) {
            if (isQuestion) {
                return 0;
            }
            if (isWhite) {
                return 34;
            }
            return 16;
        }
        else if (type == 1) {
            return 23;
        }
        else if (type == 5) {
            return 9;
        }
        else if (type == 7) {
            return 51;
        }
        return 0;
    }

    public override int GetTaskUiIconId() {
        return GetTaskId();
    }
}
