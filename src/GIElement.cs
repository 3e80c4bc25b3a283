/*
 * Holds the shared behaviour of every board piece in a swap-and-clear grid and a small base for
 * pieces that the game manager polls to transfer. Pieces sit in per-cell lists at
 * CRMgrGame.Instance.elements[row][column], and each GIElement keeps its own row and column in
 * step with the cell it occupies. GIElement handles several jobs: type queries, touch selection
 * and swapping, passing a vanish on to neighbours and to the next entry in the same cell, timed
 * Invoke and iTween sequences, and the rules that merge two swapped bombs into one blast. Most
 * coordination goes through the CRMgrGame singleton, which holds selectElem, needToAnalysis,
 * exchange fields and the animation queue. GITransfer adds itself to the manager while enabled, so
 * the manager can call its Transfer override.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 地图元素的基类
/// </summary>
public class GIElement : GIPriority
{
    /// <summary>
    ///  位置信息
    /// </summary>
    [HideInInspector]
    public GISeat seat;
    /// <summary>
    /// 是否已经交换
    /// </summary>
    [HideInInspector]
    public bool exchanged;
    /// <summary>
    /// 行
    /// </summary>
    [HideInInspector]
    public int row;
    /// <summary>
    /// 列
    /// </summary>
    [HideInInspector]
    public int column;
    /// <summary>
    /// 是否被锁定
    /// </summary>
    [HideInInspector]
    public bool isLock;
    /// <summary>
    /// 是否正在破冻移动
    /// </summary>
    [HideInInspector]
    public bool isBrokenFrozen;
    /// <summary>
    /// 逻辑是否被锁定
    /// </summary>
    [HideInInspector]
    public bool isLogicLock;
    /// <summary>
    /// 是否消除
    /// </summary>
    [HideInInspector]
    public bool vanished = true;
    /// <summary>
    /// 是否金蚕移动
    /// </summary>
    [HideInInspector]
    public bool transed = true;
    /// <summary>
    /// 对象池位置
    /// </summary>
    [HideInInspector]
    public int poolIndex = -1;
    /// <summary>
    /// 是否可用铲子消除
    /// </summary>
    [HideInInspector]
    public bool canDisBySpade = true;
    /// <summary>
    /// 是否由炸弹产生
    /// </summary>
    [HideInInspector]
    public bool addedByBomb;
    /// <summary>
    /// 被什么消除类型
    /// </summary>
    [HideInInspector]
    public BombVanishType vanishByType;
    /// <summary>
    /// 被谁消除
    /// </summary>
    [HideInInspector]
    public CRGBombs vanishByWho;

    /// <summary>
    /// 元素是否来自果篮
    /// </summary>
    [HideInInspector]
    public bool isFruit;
    /// <summary>
    /// 消除的序列号 主要用于计分
    /// </summary>
    [HideInInspector]
    public int collectIndex;

    /// <summary>
    /// 被谁消除
    /// </summary>
    protected List<BombType> collectTypes;

    /// <summary>
    /// 普通元素组件
    /// </summary>
    [HideInInspector]
    public CRGElement gElement;
    /// <summary>
    /// 障碍元素
    /// </summary>
    [HideInInspector]
    public CRGDrinkBottle milk;

    /// <summary>
    /// Filled in by Awake. Update, TouchEffect and the shake sequence call it without checking for
    /// null, so any piece that can be selected or shaken needs a CRElementAniCtrl on the same
    /// object.
    /// </summary>
    [HideInInspector]
    public CRElementAniCtrl animatorCtrl;
    /// <summary>
    /// 消除单个元素得分
    /// </summary>
    [HideInInspector]
    public int singleScore;
    /// <summary>
    /// 自身被消除可触发联动
    /// </summary>
    [HideInInspector]
    public bool byBasic = true;
    /// <summary>
    /// 消除横纵炸弹直线上的元素
    /// 包含轮胎鱿鱼箱子气球这些
    /// </summary>
    [HideInInspector]
    public bool byHorVer = true;

    /// <summary>
    /// 消除方形炸弹附加区域元素
    /// </summary>
    [HideInInspector]
    public bool byArea = true;
    /// <summary>
    /// 消除光炸弹附加元素
    /// </summary>
    [HideInInspector]
    public bool byRainbow = true;
    /// <summary>
    /// 箱子气球炸弹消除
    /// </summary>
    [HideInInspector]
    public bool byBombSelf = true;

    /// <summary>
    /// 选中
    /// </summary>
    [HideInInspector]
    public bool isSelected;
    /// <summary>
    /// TouchEffect sets this to 1 second when this piece becomes selected. Update counts it down
    /// and clears the selection once it runs out.
    /// </summary>
    private float selectTimer;
    /// <summary>
    /// 生命时间计时器
    /// </summary>
    [HideInInspector]
    public float ageTimer;

    /// <summary>
    /// Caches sibling components once. The fields set here are read without lookups by the query
    /// and chain methods below.
    /// </summary>
    protected void Awake()
    {
        seat = GetComponent<GISeat>();

        // GetComponentInChildren also searches this object. If no SpriteRenderer is found,
        // priority keeps whatever value GIPriority gave it.
        SpriteRenderer sp = gameObject.GetComponentInChildren<SpriteRenderer>();
        if (sp != null)
        {
            priority = sp.sortingOrder;
        }

        // gElement is null for pieces that are not normal or bomb pieces. Every IsCommon/IsBomb
        // style query treats a null gElement as false.
        gElement = gameObject.GetComponent<CRGElement>();
        milk = gameObject.GetComponent<CRGDrinkBottle>();
        animatorCtrl = gameObject.GetComponent<CRElementAniCtrl>();
    }

    // Use this for initialization
    protected void Start()
    {

    }

    // Update is called once per frame
    protected void Update()
    {
        // Grows every frame from the moment the component starts updating. Nothing in this class
        // resets it.
        this.ageTimer += Time.deltaTime;

        // Once the timer has run out, each frame checks whether this is still the manager's
        // selected piece. A selection therefore lapses about one second after TouchEffect made it,
        // unless a swap or second tap cleared it first.
        if (selectTimer > 0)
        {
            selectTimer -= Time.deltaTime;
        }
        else
        {
            if (this == CRMgrGame.Instance.selectElem)
            {
                animatorCtrl.PlayAnimation("select2", "animation/CandySelect2");
                isSelected = false;
                CRMgrGame.Instance.selectElem = null;
            }
        }
    }

    /// <summary>
    /// 检查方格位置
    /// </summary>
    public void ResetObjPos()
    {
        // Works out the grid cell from the current world position instead of trusting the stored
        // row and column, because this runs after move animations finish. It also clears the lock
        // and the scoring sequence number.
        Vector3 vec = this.transform.position;
        int indexRow, indexColumn;
        GUtils.CalcIndex(ref vec, out indexRow, out indexColumn);

        setPoInfo(indexRow, indexColumn);
        isLock = false;
        collectIndex = 0;
    }

    /// <summary>
    /// 设置位置信息
    /// </summary>
    /// <param name="row"></param>
    /// <param name="column"></param>
    public void setPoInfo(int row, int column)
    {
        this.row = row;
        this.column = column;
    }

    /// <summary>
    /// Returns the stored list itself, not a copy. The field has no initializer, so the result can
    /// be null.
    /// </summary>
    public List<BombType> GetCollectTypes()
    {
        return collectTypes;
    }

    /// <summary>
    /// 是否为普通类型
    /// </summary>
    /// <returns></returns>
    public bool IsCommon()
    {
        // All three conditions must hold. For example, typeIndex 6 with no bomb and no count type
        // passes IsCommonOrFlower but fails IsCommon.
        return !(gElement == null) && ((gElement.typeIndex < 6) && (gElement.bombType == BombType.Not) && (gElement.countType == CountType.Not));
    }

    /// <summary>
    /// 是否为普通类型或者花朵类型
    /// </summary>
    public bool IsCommonOrFlower()
    {
        return !(gElement == null) && ((gElement.typeIndex < 7) && (gElement.bombType == BombType.Not) && (gElement.countType == CountType.Not));
    }
    /// <summary>
    /// 是否为炸弹类型
    /// </summary>
    /// <returns></returns>
    public bool IsBomb()
    {
        // True for any bombType other than Not. IsActiveBomb and IsPassiveBomb test fixed subsets
        // of that.
        return !((gElement == null) || (gElement.bombType == BombType.Not));
    }

    /// <summary>
    /// 是否为主动型炸弹
    /// </summary>
    /// <returns></returns>
    public bool IsActiveBomb()
    {
        if (gElement != null)
        {
            BombType bt = gElement.bombType;
            // The active set is Squib, ActArea, ActHor, ActVer and Rainbow. TouchEffect and
            // moveBombProcess branch on this set.
            return (bt == BombType.Squib || bt == BombType.ActArea || bt == BombType.ActHor || bt == BombType.ActVer || bt == BombType.Rainbow);
        }
        return false;
    }

    /// <summary>
    /// 是否为被动型炸弹
    /// </summary>
    /// <returns></returns>
    public bool IsPassiveBomb()
    {
        if (gElement != null)
        {
            BombType bt = gElement.bombType;
            // The passive set is Hor, Ver, Area and Plane. SetSortingOrder gives these the higher
            // row + 100 order.
            return (bt == BombType.Hor || bt == BombType.Ver || bt == BombType.Area || bt == BombType.Plane);
        }
        return false;
    }

    /// <summary>
    /// 是否为计数型炸弹
    /// </summary>
    /// <returns></returns>
    public bool IsCountBomb()
    {
        // A piece can be both a count bomb and a bomb. SetSortingOrder checks passive first, then
        // count.
        return (gElement != null && gElement.countType != CountType.Not);
    }

    /// <summary>
    /// Decides by which components are attached, not by gElement. The four types tested are
    /// CRGBubble, CRGChain, CRGWoodIceSoil and CRGZhenzi.
    /// </summary>
    public bool IsBlock()
    {
        if (gameObject.GetComponent<CRGBubble>() != null)
            return true;
        if (gameObject.GetComponent<CRGChain>() != null)
            return true;
        if (gameObject.GetComponent<CRGWoodIceSoil>() != null)
            return true;
        if (gameObject.GetComponent<CRGZhenzi>() != null)
            return true;
        return false;
    }

    /// <summary>
    /// 元素点击事件
    /// </summary>
    /// <param name="element"> 元素</param>
    public virtual void TouchProcess(GIElement element)
    {
    }

    /// <summary>
    /// 交换
    /// </summary>
    /// <param name="element1"></param>
    /// <param name="dir"></param>
    /// <param name="cRow"></param>
    /// <param name="cColumn"></param>
    public virtual void TouchMoveProcess(GIElement element1, GSeatPass dir, int cRow, int cColumn)
    {
    }

    /// <summary>
    /// 破坏元素处理
    /// </summary>
    /// <param name="element"></param>
    /// <param name="isEntire">是否元素破碎</param>
    /// <param name="isNear">是否近邻破碎</param>
    public virtual void BrokeEffectProcess(GIElement element, bool isEntire = false, bool isNear = false)
    {
    }

    /// <summary>
    /// 获取所有目标集合关联任务id
    /// </summary>
    /// <returns></returns>
    public virtual int GetTaskId()
    {
        // Default task id. GetTaskIdByIndex, GetTaskUiIconId and GetTaskIconByIndex all fall back
        // to this, so a subclass that overrides only GetTaskId changes all four.
        return 0;
    }
    /// <summary>
    /// 获取对应下表目标集合关联任务id
    /// </summary>
    /// <returns></returns>
    public virtual int GetTaskIdByIndex(int index)
    {
        // The index is ignored by default.
        return GetTaskId();
    }

    public virtual int GetTaskUiIconId()
    {
        return GetTaskId();
    }

    public virtual int GetTaskIconByIndex(int index)
    {
        // Resolves through GetTaskUiIconId and then GetTaskId, so by default every index gives the
        // same id.
        return GetTaskUiIconId();
    }

    /// <summary>
    /// 获取spine里面对应元素的name 默认carrot
    /// </summary>
    /// <param name="isTop"></param>
    /// <returns></returns>
    public virtual string GetSpineName(bool isTop)
    {
        // Returns the same path whether isTop is true or false.
        return "BaseElementSpine/carrot";
    }

    /// <summary>
    /// 获取spine消除的name
    /// </summary>
    /// <param name="isTop"></param>
    /// <returns></returns>
    public virtual string GetClearAnimateName(bool isTop)
    {
        return "clear";
    }

    /// <summary>
    /// Empty by default. EnterSpineAddToScene is the non-virtual path that actually starts a move.
    /// </summary>
    public virtual void AddEnterSpine(GIElement elem, float time, List<Vector2> posInfo, bool isDoorTrans)
    {

    }


    //直接加到场景里面初始化
    public void EnterSpineAddToScene(GIElement elem, float time, List<Vector2> posInfo, bool isDoorTrans)
    {
        // Needs a CRElementMoveCtrl on the same object and hands it the path points and door flag.
        CRElementMoveCtrl move = gameObject.GetComponent<CRElementMoveCtrl>();
        move.InitMove(posInfo, isDoorTrans);
    }

    public void AddLifeChangeAnimation(string aniName, GIElement element, Vector3 offset = new Vector3())
    {
        //加载特效需要的参数
        UnityEngine.Object lcprefab = (UnityEngine.Object)DG.ABMgr.Load(aniName, typeof(GameObject));
        // The effect is parented to the element's parent transform, so it shares the board's space
        // and is not destroyed with the element.
        GameObject lcgameObject = Instantiate(lcprefab, element.transform.parent.transform) as GameObject;

        // offset defaults to the zero vector, which places the effect exactly on the element.
        lcgameObject.transform.position = element.transform.position + offset;

        //更新分数
        GUtils.CreateLifeChangeScoreEffect(this);
    }

    /// <summary>
    /// 获取移动的元素(如果位置和交换属性都为true)
    /// </summary>
    /// <returns></returns>
    public virtual GIElement GetMoveElement()
    {
        // The board is 10 rows by 9 columns (rows 0–9, columns 0–8). The this == null test uses
        // Unity's overloaded equality, so it is true for a destroyed component.
        if (this == null || row < 0 || row >= 10 || column < 0 ||
            column >= 9)
            return null;
        // Looks at the whole list for this piece's cell, so the result can be another piece in the
        // same cell rather than this one.
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list != null && list.Count > 0)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                // Returns the first entry in list order that is both vanishable and swappable.
                // vanished starts as true, but exchanged starts as false.
                if (list[i].vanished && list[i].exchanged)
                {
                    return list[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 获取能消除的元素(只看位置属性)
    /// </summary>
    /// <returns></returns>
    public GIElement GetVanishElement()
    {
        if (this == null || row < 0 || row >= 10 || column < 0 ||
            column >= 9)
            return null;
        List<GIElement> list = CRMgrGame.Instance.elements[row][column];
        if (list != null && list.Count > 0)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                // Same scan as GetMoveElement, but only vanished is required. This is the first
                // entry in list order that can be cleared.
                if (list[i].vanished)
                {
                    return list[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 延时抖动后飞向收集点
    /// </summary>
    /// <param name="dTime"></param>
    public void ShakeProcessIndDoubbleFAKBomb(float dTime)
    {
        // Starts a timed chain in which each step schedules the next by method name. The order is:
        // wait dTime, shake, wait 0.5 s, fly for 0.2 s, then disappear. The total is dTime + 0.7
        // s.
        Invoke("DoShakeByFAKBomb", dTime);
    }

    void DoShakeByFAKBomb()
    {
        // Unity's bool conversion of gElement is false when it is null or destroyed. Bombs skip
        // the shake animation but still fly.
        if (gElement && !IsBomb())
        {
            animatorCtrl.PlayAnimation("lineShake", "animation/Shake");
        }
        Invoke("DoMoveToFAKDEffect", 0.5f);
    }

    void DoMoveToFAKDEffect()
    {
        float moveTime = 0.2f;
        if (gElement)
        {
            if (!IsBomb())
            {
                // Disabled only for normal pieces during the flight. DoDisappearOne turns it back
                // on under the same condition.
                animatorCtrl.animator.enabled = false;
            }
            // For example, singleScore 20 gives a 100-point effect.
            int score = gElement.singleScore * 5;
            GUtils.CreateNormalScoreEffect(this, score, 10);
        }
        // The target position is read once here. If DFAKCtrl moves during the 0.2 s linear tween,
        // the piece still goes to the old spot.
        Vector3 targetPos = CRMgrGame.Instance.DFAKCtrl.gameObject.transform.position;
        // iTween calls DoDisappearOne on this gameObject when the move completes.
        iTween.MoveTo(gameObject, iTween.Hash("position", targetPos, "time", moveTime, "easeType", "linear",
            "loopType", "none", "oncomplete", "DoDisappearOne", "oncompletetarget", gameObject));
    }

    void DoDisappearOne()
    {
        // The piece recorded as DFAKCtrl.lastElement triggers DFKDestory before its own removal
        // below.
        if (CRMgrGame.Instance.DFAKCtrl.lastElement == this)
        {
            CRMgrGame.Instance.DFKDestory();
        }
        // Normal pieces are removed through GUtils.VanishChainProcess with their own selfList.
        // Bombs and pieces without gElement go through the BrokeEffectProcess override instead.
        if (gElement && !IsBomb())
        {
            animatorCtrl.animator.enabled = true;
            GUtils.VanishChainProcess(gElement.selfList, true, false);
        }
        else
        {
            BrokeEffectProcess(this, false, false);
        }
    }


    /// <summary>
    /// Empty hook. DoChainProcessByVanish passes in the typeIndex of the neighbour that caused a
    /// near-break.
    /// </summary>
    public virtual void SetColorIndex(int index)
    {
    }


    /// <summary>
    /// 连消处理发
    /// </summary>
    /// <param name="eList"></param>
    public virtual void DoChainProcessByVanish(List<GIElement> eList, bool isEntire = false)
    {
        // First phase: if this piece is in the vanish list, it handles itself and returns. A bomb
        // only gets isbombing set, while other pieces check the entry after them in the cell and
        // then break.
        for (int i = 0; i < eList.Count; ++i)
        {
            GIElement e1 = eList[i];
            if (e1 && e1 == this)
            {
                if (e1.gElement != null)
                {
                    BombType bt = e1.gElement.bombType;
                    // All three bomb branches do the same thing. Each needs a CRGBombs component
                    // whenever gElement has one of these bomb types.
                    if ((bt == BombType.Hor) || (bt == BombType.Ver) || (bt == BombType.Area) ||
                        (bt == BombType.Plane))
                    {
                        CRGBombs bombs0 = GetComponent<CRGBombs>();
                        bombs0.isbombing = true;
                        return;
                    }

                    if ((bt == BombType.Squib) || (bt == BombType.Rainbow))
                    {
                        CRGBombs bombs = GetComponent<CRGBombs>();
                        bombs.isbombing = true;
                        return;
                    }

                    if ((bt == BombType.ActArea) || (bt == BombType.ActHor) || (bt == BombType.ActVer))
                    {
                        CRGBombs bombs = GetComponent<CRGBombs>();
                        bombs.isbombing = true;
                        return;
                    }
                }

                // 奶箱 如果被炸弹消除会不播放消除画面
                if (e1.gElement != null && !e1.IsBomb() || (milk != null && milk.isHitByBomb))
                {
                    BrokeCheckProcessDeep();
                    if (milk != null && milk.isHitByBomb)
                    {
                        milk.isHitByBomb = false;
                    }
                }

                // Runs for every non-bomb member of the list, including pieces without gElement
                // that matched neither condition above.
                BrokeEffectProcess(this, isEntire);
                return;
            }
        }

        // An entire break never spreads to neighbours, whether or not this piece was in the list.
        if (isEntire)
        {
            return;
        }

        for (int i = 0; i < eList.Count; ++i)
        {
            GIElement e1 = eList[i];

            // Second phase: look for a neighbour that is vanishing and can spread a break to this
            // piece. Neighbours without gElement and active bombs never spread.
            if (e1 && e1.gElement != null && !e1.IsActiveBomb())
            {
                bool isExe = false;
                BombVanishType bv = e1.vanishByType;
                // The neighbour's vanish cause selects which by* flag on this piece allows the
                // break. For example, a neighbour cleared by Row3 is governed by byHorVer. Causes
                // not listed here, such as Rainbow2, leave isExe false.
                if (bv == BombVanishType.Basic)
                {
                    isExe = byBasic;
                }
                else if (bv == BombVanishType.Row1 || bv == BombVanishType.Row3)
                {
                    isExe = byHorVer;
                }
                else if (bv == BombVanishType.Col1 || bv == BombVanishType.Col3)
                {
                    isExe = byHorVer;
                }
                else if (bv == BombVanishType.Cross)
                {
                    isExe = byHorVer;
                }
                else if (bv == BombVanishType.Area || bv == BombVanishType.BigArea)
                {
                    isExe = byArea;
                }
                else if (bv == BombVanishType.Rainbow1)
                {
                    isExe = byRainbow;
                }
                else if (bv == BombVanishType.Plane)
                {
                    isExe = byBombSelf;
                }

                if (isExe)
                {
                    // A big-area flower hands each qualifying neighbour to EggAreaNearBroken and
                    // keeps scanning, skipping the adjacency test and the early return.
                    if (GetComponent<CRGFlower>() != null && GetComponent<CRGFlower>().IsBigArea())
                    {
                        GetComponent<CRGFlower>().EggAreaNearBroken(e1);
                        continue;
                    }

                    // Orthogonal adjacency only, because && binds tighter than ||. With this at
                    // (3,4), neighbours (2,4) and (3,5) match, but (2,5) does not.
                    if (Mathf.Abs(row - e1.row) == 1 && column == e1.column ||
                        Mathf.Abs(column - e1.column) == 1 && row == e1.row)
                    {
                        // Only pieces without gElement break from a neighbour. The first
                        // qualifying neighbour ends the method, so each call gives at most one
                        // near-break.
                        if (this != null && gElement == null)
                        {
                            // Takes the neighbour's sequence number so the score for this break
                            // follows that neighbour's place in the collection order.
                            collectIndex = e1.collectIndex;
                            bool b = CanNearBroken();
                            if (b)
                            {
                                GSeatPass collectWallDir;
                                // A wall on the path between the two cells blocks the near-break.
                                CRGWall collectWall = GUtils.GetWallInPath(e1.row, e1.column, row, column, out collectWallDir);
                                if (collectWall == null)
                                {
                                    // The colour is passed on before the wood check below, so it
                                    // is set even when the colour comparison later fails.
                                    SetColorIndex(e1.gElement.typeIndex);
                                    bool b1 = true;
                                    CRGWoodIceSoil wood = GetComponent<CRGWoodIceSoil>();
                                    // Coloured wood of type 6 breaks only for a neighbour of its
                                    // own colour. For example, colorIndex 2 ignores a neighbour
                                    // with typeIndex 3.
                                    if (wood != null && wood.type == 6 && wood.isColor)
                                    {
                                        b1 = wood.colorIndex == e1.gElement.typeIndex;
                                    }

                                    if (b1)
                                    {
                                        BrokeEffectProcess(this, false, true);
                                    }
                                }
                            }
                            // Checks the next entry in this cell even when the break was refused
                            // or blocked, then stops scanning.
                            BrokeCheckProcessDeep();
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads the manager grid without a bounds check, so row and column must already be valid. An
    /// empty cell list skips the top-of-cell test.
    /// </summary>
    public bool CanNearBroken()
    {
        List<GIElement> mas = CRMgrGame.Instance.elements[row][column];
        if (mas.Count > 0)
        {
            // If the first entry is a wall, this piece must be the cell's movable element.
            // Otherwise this piece must be the first entry itself.
            if (mas[0].transform.GetComponent<CRGWall>())
            {
                GIElement moveele = mas[0].GetMoveElement();
                if (moveele != this)
                {
                    return false;
                }
            }
            else
            {
                if (mas[0] != this)
                {
                    return false;
                }
            }
        }

        // Chained pieces, meadow pieces and type-1 wood never break from a neighbour, even when
        // they are on top.
        if (GetComponent<CRGChain>() != null || GetComponent<CRGMeadow>() != null)
        {
            return false;
        }

        if (GetComponent<CRGWoodIceSoil>() != null && GetComponent<CRGWoodIceSoil>().type == 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 判断下的元素是否也该消除
    /// </summary>
    public void BrokeCheckProcessDeep()
    {
        // Works on the entry right after this one in the same cell list. If this piece is not in
        // the list, IndexOf gives -1, so the first entry is checked instead.
        List<GIElement> eList = CRMgrGame.Instance.elements[row][column];
        int index = eList.IndexOf(this);
        // Needs this to be a vanishing normal piece, and the next entry to be vanishable and not a
        // bomb.
        if (vanished && gElement != null && eList.Count > 0 && index + 1 < eList.Count &&
            eList[index + 1].vanished && !eList[index + 1].IsBomb())
        {
            CRGMeadow meadow = eList[index + 1].GetComponent<CRGMeadow>();
            // A colour meadow underneath always breaks for row, column, area, cross and Rainbow2
            // vanishes. Otherwise it breaks only when colours match: a basic vanish of typeIndex 2
            // breaks meadowIndex 2 but not 3. The method returns either way.
            if (meadow != null && meadow.meadowType == MeadowType.Color)
            {
                BombVanishType bvt = vanishByType;

                if ((bvt == BombVanishType.Row1) || (bvt == BombVanishType.Row3))
                {
                    eList[index + 1].collectIndex = collectIndex;
                    eList[index + 1].BrokeEffectProcess(eList[index + 1]);
                }
                else if ((bvt == BombVanishType.Col1) || (bvt == BombVanishType.Col3))
                {
                    eList[index + 1].collectIndex = collectIndex;
                    eList[index + 1].BrokeEffectProcess(eList[index + 1]);
                }
                else if (bvt == BombVanishType.Area || bvt == BombVanishType.BigArea)
                {
                    eList[index + 1].collectIndex = collectIndex;
                    eList[index + 1].BrokeEffectProcess(eList[index + 1]);
                }
                else if (bvt == BombVanishType.Cross || bvt == BombVanishType.Rainbow2)
                {
                    eList[index + 1].collectIndex = collectIndex;
                    eList[index + 1].BrokeEffectProcess(eList[index + 1]);
                }
                else if (gElement != null && gElement.typeIndex == meadow.meadowIndex)
                {
                    eList[index + 1].collectIndex = collectIndex;
                    eList[index + 1].BrokeEffectProcess(eList[index + 1]);
                }
                return;
            }

            // Any other vanishable, non-bomb next entry breaks unconditionally and takes this
            // piece's sequence number.
            eList[index + 1].collectIndex = collectIndex;
            eList[index + 1].BrokeEffectProcess(eList[index + 1]);
            return;
        }

        // Reached by milk pieces, which have no gElement and so fail the first test. After a bomb
        // hit, a meadow of any type in the next entry breaks.
        if (milk != null && milk.isHitByBomb && eList.Count > 0 && index + 1 < eList.Count &&
            eList[index + 1].vanished && (eList[index + 1].GetComponent<CRGMeadow>() != null))
        {
            eList[index + 1].collectIndex = collectIndex;
            eList[index + 1].BrokeEffectProcess(eList[index + 1]);
            return;
        }
    }

    public void RemoveEleDelayTime(float delayTime)
    {
        // Destroys the object after the delay but does not remove it from the manager grid.
        // DeleteElement does that.
        Destroy(gameObject, delayTime);
    }

    public void SetActiveElementFalseDelay()
    {
        // Calls SetActiveElementFalse through Invoke with zero delay, so it runs from Unity's
        // scheduler instead of inside this call.
        Invoke("SetActiveElementFalse", 0);
    }

    public void AnimateDone()
    {
        // The move-animation callback. The cell is taken from where the piece actually landed,
        // then the lock set in MoveToProcess or ScaleToProcess is released.
        ResetObjPos();
        isLogicLock = false;
    }

    public void ChangeToBombAtEnd(float time)
    {
        // Runs ChangeToBombProcessAtEnd by name after the given number of seconds.
        Invoke("ChangeToBombProcessAtEnd", time);
    }

    /// <summary>
    /// 元素转换成炸弹
    /// </summary>
    public void ChangeToBombProcessAtEnd()
    {
        GUtils.ElementDestoryByVanish(this, true, true, 0f);
    }

    /// <summary>
    /// 销毁自己
    /// </summary>
    public void DeleteElement()
    {
        // Only removes this piece from its cell list; the GameObject is kept. Out-of-range
        // coordinates are ignored.
        if (this != null && row >= 0 && row < 10 && column >= 0 && column < 9)
        {
            List<GIElement> eleList = CRMgrGame.Instance.elements[row][column];
            if (eleList != null && eleList.Count > 0)
            {
                eleList.Remove(this);
            }
        }
    }

    public void BrokenFrozenMove(int row, int column, float time, bool isAdd)
    {
        // Starts the move straight away with BrokenFrozenAnimateDone as the callback. The flag and
        // the sorting order 149 last until that callback runs.
        GAniMoveTo gAniMove = new GAniMoveTo(row, column, gameObject, time);
        gAniMove.execute(gameObject, "BrokenFrozenAnimateDone");
        isBrokenFrozen = true;
        if (null != gElement)
        {
            gElement.SetSortingOrder(149);
        }
    }

    public void BrokenFrozenAnimateDone()
    {
        // Updates the stored cell from the landing position and restores the normal draw order.
        ResetObjPos();
        isBrokenFrozen = false;
        if (null != gElement)
        {
            gElement.ResetSortingOrder();
        }
    }

    public void MoveToProcess(int row, int column, float time, bool isAdd)
    {
        GAniMoveTo gAniMove = new GAniMoveTo(row, column, gameObject, time);
        // When queued through AddAnimate, no locks are set here. When run at once, both locks stay
        // on until AnimateDone.
        if (isAdd)
        {
            CRMgrGame.Instance.AddAnimate(gAniMove);
        }
        else
        {
            gAniMove.execute(gameObject, "AnimateDone");
            isLock = true;
            isLogicLock = true;
        }
    }

    //改变缩放值
    public void ScaleToProcess(Vector3 scale, GameObject gameObject, float time)
    {
        // The gameObject parameter hides this component's own gameObject, so the tween works on
        // the passed object while the locks are set on this component.
        GAniScaleFadeTo gAniMove = new GAniScaleFadeTo(scale, gameObject, time);
        gAniMove.execute(gameObject, "AnimateDone");

        isLock = true;
        isLogicLock = true;
    }

    //特效呼吸灯效果
    public void RemindBreathProcess(GameObject gameObject)
    {
        GAniRemindBreath gAniMove = new GAniRemindBreath(gameObject);
        // RemindBreathDone later resets this component's own object to scale one, not necessarily
        // the passed object.
        gAniMove.execute(gameObject, "RemindBreathDone");

    }

    //呼吸了之后变回原样
    public void RemindBreathDone()
    {
        this.gameObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 单击点交换(true交换成功)
    /// </summary>
    public bool SingleClickGElementProcess()
    {
        int row = this.row;
        int column = this.column;
        // Needs a current selection; the direction runs from the selected piece toward this one.
        int selectRow = CRMgrGame.Instance.selectElem.row;
        int selectColumn = CRMgrGame.Instance.selectElem.column;

        bool isExchange = false;

        int xOff = row - selectRow;
        int yOff = column - selectColumn;

        GSeatPass dir = GSeatPass.None;
        // For example, selected (4,2) and this at (4,3) give yOff 1, so Right. Selected (4,2) and
        // this at (5,2) give xOff 1, so Down, which means row numbers grow downward. Diagonal or
        // distant taps leave isExchange false.
        if (row == selectRow && Mathf.Abs(yOff) == 1)
        {
            isExchange = true;
            if (yOff == 1)
            {
                dir = GSeatPass.Right;
            }
            else
            {
                dir = GSeatPass.Left;
            }
        }
        if (column == selectColumn && Mathf.Abs(xOff) == 1)
        {
            isExchange = true;
            if (xOff == 1)
            {
                dir = GSeatPass.Down;
            }
            else
            {
                dir = GSeatPass.Up;
            }
        }
        if (isExchange)
        {
            GSeatProperty p1 = GUtils.GetSeatProperty(selectRow, selectColumn);
            GSeatPass pass1 = p1.SeatPass;
            GSeatProperty p2 = GUtils.GetSeatProperty(row, column);
            GSeatPass pass2 = p2.SeatPass;
            // A piece next to the selection still cannot be swapped if the two cells' pass
            // settings block movement in that direction.
            isExchange = GUtils.canBlankThrough(pass1, pass2, dir);
        }

        if (isExchange)
        {
            CRMgrGame.Instance.selectElem.animatorCtrl.PlayAnimation("Idle", "animation/Idle");
            // The selected piece starts the swap toward this cell. The manager flags make the
            // board get analysed after the move.
            CRMgrGame.Instance.selectElem.TouchMoveProcess(CRMgrGame.Instance.selectElem, dir, row, column);
            //交换音效
            BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[0], 1.0f);
            CRMgrGame.Instance.needToAnalysis = true;
            CRMgrGame.Instance.isMoved = true;
        }

        return isExchange;
    }

    /// <summary>
    /// 元素点击效果
    /// </summary>
    /// <param name="isTouched"></param>
    public void TouchEffect(bool isTouched)
    {
        // Nothing happens when isTouched is false.
        if (isTouched)
        {
            if (isSelected)
            {
                // Tapping a selected active bomb other than Rainbow sets it off through
                // DoublicClickBombProcess and leaves the selection in place. Any other selected
                // piece is deselected.
                if (IsActiveBomb() && gElement.bombType != BombType.Rainbow)
                {
                    GetComponent<CRGBombs>().DoublicClickBombProcess();
                }
                else
                {
                    animatorCtrl.PlayAnimation("select2", "animation/CandySelect2");
                    isSelected = false;
                    CRMgrGame.Instance.selectElem = null;
                }
            }
            else
            {
                bool isEx = false;


                // If another piece is selected, try a swap, unless that piece is chained. The
                // previous selection is cleared either way.
                if ((CRMgrGame.Instance.selectElem != null) && (CRMgrGame.Instance.selectElem != this))
                {
                    if (CRMgrGame.Instance.selectElem.GetComponent<CRGChain>() == null)
                    {
                        isEx = SingleClickGElementProcess();
                        CRMgrGame.Instance.selectElem.animatorCtrl.PlayAnimation("select2", "animation/CandySelect2");
                    }
                    CRMgrGame.Instance.selectElem.isSelected = false;
                    CRMgrGame.Instance.selectElem = null;
                }

                // If no swap happened, this piece becomes the selection. The 1-second timer then
                // lets Update deselect it automatically.
                if (! isEx)
                {
                    animatorCtrl.PlayAnimation("select1", "animation/CandySelect1");
                    isSelected = true;
                    CRMgrGame.Instance.selectElem = this;
                    selectTimer = 1f;
                }
            }
        }

    }

    /// <summary>
    /// 交换处理
    /// </summary>
    /// <param name="flagElement1"></param>
    /// <param name="flagElement2"></param>
    /// <param name="isExchange"></param>
    /// <param name="dir"></param>
    /// <param name="isback"></param>
    public void ChangeElemProcess(GIElement flagElement1, GIElement flagElement2, bool isExchange,
        GSeatPass dir, bool isback)
    {
        // Uses this piece's own row and column as the origin. flagElement2 goes one cell in dir,
        // flagElement1 goes to the origin, and exchangeDir stores the opposite direction. For
        // example, origin (4,4) with Up sends flagElement2 to (3,4) and stores Down.
        if (!isExchange)
        {
            return;
        }
        SetSortingOrder(flagElement1);
        SetSortingOrder(flagElement2);

        int row2 = 0, column2 = 0;
        int selectRow = row;
        int selectColumn = column;
        GSeatPass selectDir = dir;
        GSeatPass selectRotateDir = GSeatPass.None;
        if (selectDir == GSeatPass.Left)
        {
            selectRotateDir = GSeatPass.Right;
            row2 = selectRow;
            column2 = selectColumn - 1;
        }
        else if (selectDir == GSeatPass.Right)
        {
            selectRotateDir = GSeatPass.Left;
            row2 = selectRow;
            column2 = selectColumn + 1;
        }
        else if (selectDir == GSeatPass.Up)
        {
            selectRotateDir = GSeatPass.Down;
            row2 = selectRow - 1;
            column2 = selectColumn;
        }
        else if (selectDir == GSeatPass.Down)
        {
            selectRotateDir = GSeatPass.Up;
            row2 = selectRow + 1;
            column2 = selectColumn;
        }
        CRMgrGame.Instance.exchangeDir = selectRotateDir;

        // This one duration is shared by both moves, the scale pulse and the ExchangeEndProcess
        // delay, so touch comes back when the animations end.
        float time = 0.25f;

        if ((flagElement1!= null))
        {
            // Removing before adding keeps each piece in exactly one cell list. flagElement1 may
            // be null, but flagElement2 must not be.
            flagElement1.DeleteElement();
            CRMgrGame.Instance.AddGElement(selectRow, selectColumn, flagElement1);
            flagElement1.MoveToProcess(selectRow, selectColumn, time, true);
            // Only one piece gets the scale pulse: flagElement1 when moving back, flagElement2
            // otherwise.
            if (isback)
            {
                flagElement1.MoveElementScale(time, isback);
            }
        }

        flagElement2.DeleteElement();
        CRMgrGame.Instance.AddGElement(row2, column2, flagElement2);
        flagElement2.MoveToProcess(row2, column2, time, true);
        if (!isback)
        {
            flagElement2.MoveElementScale(time, isback);
        }

        Invoke("ExchangeEndProcess", time);
    }


    /// <summary>
    /// 交换结束处理逻辑
    /// </summary>
    void ExchangeEndProcess()
    {

        // Re-enables input through the manager once the swap duration has passed.
        CRMgrGame.Instance.SetTouchRecover();
    }

    void MoveElementScale(float time, bool isBack)
    {
        if (gElement && !IsBomb())
        {
            // Draws a normal piece one order higher than before while it grows.
            int order = (gameObject.GetComponentInChildren<Renderer>()).sortingOrder;

            (gameObject.GetComponentInChildren<Renderer>()).sortingOrder = order + 1;

        }
        // The tween scales to 1.5 and is queued on the manager's animation list, not run here.
        // This method does not shrink it back.
        Vector3 scale = Vector3.one * 1.5f;
        GAniScaleTo gAniScale = new GAniScaleTo(scale, gameObject, time);

        CRMgrGame.Instance.AddAnimate(gAniScale);
    }

    /// <summary>
    /// Active bombs keep their order. Passive and count bombs get row + 100 and plain pieces get
    /// row + 5, using the row before the swap. For example, row 3 gives 103 or 8, so lower rows
    /// draw over higher ones.
    /// </summary>
    void SetSortingOrder(GIElement elem)
    {
        // 引导时不调整层级
        if (CRMgrGame.Instance.tutorialStatus == TutorialStatus.T100)
        {
            return;
        }
        if ((elem != null) && (elem.gElement != null))
        {
            if (elem.IsPassiveBomb())
            {
                elem.gameObject.GetComponent<CRGElement>().SetSortingOrder(elem.row + 100);
            }
            else if (elem.IsCountBomb())
            {
                elem.gameObject.GetComponent<CRGElement>().SetSortingOrder(elem.row + 100);
            }
            else if (!elem.IsBomb())
            {
                elem.gameObject.GetComponentInChildren<Renderer>().sortingOrder = elem.row + 5;
            }
        }
    }

    /// <summary>
    /// 移动炸弹合成处理
    /// </summary>
    /// <param name="elem1"></param>
    /// <param name="elem2"></param>
    public bool moveBombProcess(GIElement elem1, GIElement elem2)
    {
        // Returns true when the swapped pair is used up as a bomb action instead of an ordinary
        // swap.
        bool isconvenient = false;

        if (elem1 == null || elem2 == null)
        {
            return isconvenient;
        }

        CRGBombs bombs1 = elem1.GetComponent<CRGBombs>();
        CRGBombs bombs2 = elem2.GetComponent<CRGBombs>();
        BombType type1 = BombType.Not;
        BombType type2 = BombType.Not;

        if (elem1.gElement != null)
        {
            type1 = elem1.gElement.bombType;
        }

        if (elem2.gElement != null)
        {
            type2 = elem2.gElement.bombType;
        }

        // An active non-rainbow bomb paired with another one of these, or with a non-bomb, sets
        // off only elem1. A Squib paired with a Rainbow enters this branch, fails the inner test
        // and returns false.
        if ((type1 == BombType.Squib) || (type1 == BombType.ActArea) ||
            (type1 == BombType.ActHor) || (type1 == BombType.ActVer))
        {
            if (type2 == BombType.Squib || type2 == BombType.ActArea ||
                type2 == BombType.ActHor || type2 == BombType.ActVer ||
                type2 == BombType.Not)
            {
                bombs1.isbombing = true;
                CRMgrGame.Instance.needToAnalysis = true;
                isconvenient = true;
            }
        }
        else if ((type2 == BombType.Squib) || (type2 == BombType.ActArea) ||
                 (type2 == BombType.ActHor) || (type2 == BombType.ActVer))
        {
            if (type1 == BombType.Squib || type1 == BombType.ActArea ||
                type1 == BombType.ActHor || type1 == BombType.ActVer ||
                type1 == BombType.Not)
            {
                bombs2.isbombing = true;
                CRMgrGame.Instance.needToAnalysis = true;
                isconvenient = true;
            }
        }
        else if ((type1 == BombType.Rainbow) && (type2 == BombType.Rainbow))
        {
            bombs1.isbombing = true;
            bombs1.changeEle = elem2;
            bombs1.vanishType = BombVanishType.Rainbow2;
            CRMgrGame.Instance.needToAnalysis = true;
            isconvenient = true;
        }
        else if ((type1 == BombType.Rainbow) || (type2 == BombType.Rainbow))
        {
            // A rainbow paired with a type-Not piece fires Rainbow1 at the other piece, but only
            // if that piece has gElement. Pieces without gElement also read as Not.
            if (type1 == BombType.Not || type2 == BombType.Not)
            {
                GIElement changeElem = type1 == BombType.Rainbow ? elem2 : elem1;
                if (changeElem.gElement)
                {
                    CRGBombs bombs = type1 == BombType.Rainbow ? bombs1 : bombs2;
                    bombs.isbombing = true;
                    bombs.changeEle = changeElem;
                    bombs.vanishType = BombVanishType.Rainbow1;
                    CRMgrGame.Instance.needToAnalysis = true;
                    isconvenient = true;
                }
            }
            else if (type1 == BombType.Hor || type1 == BombType.Ver || type1 == BombType.Area ||
                     type2 == BombType.Hor || type2 == BombType.Ver || type2 == BombType.Area)
            {
                GIElement changeElem = type1 == BombType.Rainbow ? elem2 : elem1;
                if (changeElem.gElement)
                {
                    CRGBombs bombs = type1 == BombType.Rainbow ? bombs1 : bombs2;
                    bombs.isbombing = true;
                    bombs.changeEle = changeElem;
                    bombs.vanishType = BombVanishType.Rainbow1;
                    isconvenient = true;
                }
            }
        }
        else
        {
            // For passive pairs, elem1's bomb is stripped and elem2 fires a combined blast
            // recording both types. Hor/Ver with Hor/Ver gives Cross, Hor with Area gives Row3,
            // Ver with Area gives Col3, and Area with Area gives BigArea. Pairs involving Plane
            // match nothing.
            if ((type1 == BombType.Hor || type1 == BombType.Ver) && (type2 == BombType.Hor || type2 == BombType.Ver))
            {
                bombs1.bombType = BombType.Not;
                bombs1.gElement.bombElem = null;
                bombs1.isNewBomb = false;
                bombs2.isbombing = true;
                bombs2.vanishType = BombVanishType.Cross;
                bombs2.collectTypes = new List<BombType>();
                bombs2.collectTypes.Add(type1);
                bombs2.collectTypes.Add(type2);
                isconvenient = true;
            }
            else if ((type1 == BombType.Hor && type2 == BombType.Area) ||
                     (type1 == BombType.Area && type2 == BombType.Hor))
            {
                bombs1.bombType = BombType.Not;
                bombs1.gElement.bombElem = null;
                bombs1.isNewBomb = false;
                bombs2.isbombing = true;
                bombs2.vanishType = BombVanishType.Row3;
                bombs2.collectTypes = new List<BombType>();
                bombs2.collectTypes.Add(type1);
                bombs2.collectTypes.Add(type2);
                isconvenient = true;
            }
            else if ((type1 == BombType.Ver && type2 == BombType.Area) ||
                     (type1 == BombType.Area && type2 == BombType.Ver))
            {
                bombs1.bombType = BombType.Not;
                bombs1.gElement.bombElem = null;
                bombs1.isNewBomb = false;
                bombs2.isbombing = true;
                bombs2.vanishType = BombVanishType.Col3;
                bombs2.collectTypes = new List<BombType>();
                bombs2.collectTypes.Add(type1);
                bombs2.collectTypes.Add(type2);
                isconvenient = true;
            }
            else if ((type1 == BombType.Area) && (type2 == BombType.Area))
            {
                bombs1.bombType = BombType.Not;
                bombs1.gElement.bombElem = null;
                bombs1.isNewBomb = false;
                bombs2.isbombing = true;
                bombs2.vanishType = BombVanishType.BigArea;
                bombs2.collectTypes = new List<BombType>();
                bombs2.collectTypes.Add(type1);
                bombs2.collectTypes.Add(type2);
                isconvenient = true;
            }
        }

        if (isconvenient)
        {
            // On success the pending swap is cleared, one vanish check is scheduled and the level
            // count is updated.
            CRMgrGame.Instance.isElementVanished = true;
            CRMgrGame.Instance.exchangeTouch = null;
            CRMgrGame.Instance.exchangeTo = null;
            CRMgrGame.Instance.SetCheckVanishTimes(1);
            GUtils.LevelCountUpdate();
        }

        return isconvenient;
    }
}

/// <summary>
/// 需要动画的元素基类
/// </summary>
public class GITransfer : GIPriority
{
    /// <summary>
    /// 是否已经重力处理
    /// </summary>
    [HideInInspector]
    public bool isGravity;


    /// <summary>
    /// Registers only if the manager already exists. A piece enabled before it exists is never
    /// added, unless it is later disabled and enabled again.
    /// </summary>
    protected void OnEnable()
    {
        if (null != CRMgrGame.Instance)
        {
            CRMgrGame.Instance.AddTransfer(this);
        }
    }

    /// <summary>
    /// Unregistering on disable stops the manager from calling Transfer on inactive objects.
    /// </summary>
    protected void OnDisable()
    {
        if (null != CRMgrGame.Instance)
        {
            CRMgrGame.Instance.RemoveTransfer(this);
        }
    }

    /// <summary>
    /// 转换方法
    /// </summary>
    public virtual bool Transfer()
    {
        // The default does nothing and returns false. isGravity is not read or written in this
        // class.
        return false;
    }

    public virtual void ResetTransfer()
    {

    }
}
