/*
 * Runs the bombs on a board of 10 rows by 9 columns, which CRMgrGame stores as cell stacks in
 * elements[row][col] beside a seats grid. BombProcess is the entry point and runs once per reset:
 * it picks a branch by bombType and then by vanishType, and that branch fills vanishList through
 * AddToVanishList from one collector (NormalBombProcess, VariousBombProcess, FlaskBombProcess or
 * PlaneBombProcess). It then spawns pooled effects and hands off to VanishProcess, which vanishes
 * each listed element after a delay set by its distance and shakes the ring just outside the
 * blast. When the shakes end, VanishSelf removes the bomb and returns it to the bomb pool. Each
 * claimed element is marked with addedByBomb so overlapping bombs skip it, and
 * CRMgrGame.breakTransNum is raised while planes fly or shakes play and lowered afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

//膨胀炸弹类
public class CRGBombs : CRGElement
{
    /// <summary>
    /// Element whose gElement.typeIndex picks the colour a Rainbow1 bomb clears or converts;
    /// FlaskBombProcess, ChangeToBombs and AddDoublicAidKitBombEffect read changeEle.gElement, so
    /// it must be set before they run.
    /// </summary>
    [HideInInspector]
    public GIElement changeEle;
    /// <summary>
    /// Set true by DoublicClickBombProcess and EndSetToPosByProp and cleared by ReSetVarible.
    /// </summary>
    [HideInInspector]
    public bool isbombing;
    /// <summary>
    /// ChangeToBombs clears this on every bomb it spawns.
    /// </summary>
    [HideInInspector]
    public bool isNewBomb;
    /// <summary>
    /// True on bombs that ChangeToBombs spawned from a non-passive element; VariousBombProcess
    /// defuses such bombs to BombType.Not before clearing them, so they do not go off again.
    /// </summary>
    [HideInInspector]
    public bool isFromCommon;
    /// <summary>
    /// ReSetVarible only sets Row1, Col1, Area, Plane or Rainbow1 here; the other shapes
    /// BombProcess handles (Cross, Row3, Col3, BigArea, Rainbow2) have to be assigned by a caller
    /// before BombProcess runs.
    /// </summary>
    [HideInInspector]
    public BombVanishType vanishType;

    /// <summary>
    /// Once-only guard for BombProcess; only ReSetVarible clears it, so a pooled bomb can explode
    /// again after a reset.
    /// </summary>
    private bool isAddEffect;
    /// <summary>
    /// AddFlaskBombEffect sets this to 0 before it creates the link lines, each of which gets a
    /// reference to this bomb.
    /// </summary>
    [HideInInspector]
    public float maxDis;
    [HideInInspector]
    public CRLineControl lineCtrl;
    /// <summary>
    /// When true, NormalBombProcess turns off the clear particle on every element it hits.
    /// </summary>
    [HideInInspector]
    public bool isChangedBomb;
    [HideInInspector]
    public bool lastResultBomb;
    /// <summary>
    /// Elements claimed by the current explosion; each collector clears it first, and
    /// VanishProcess, AddFlaskBombEffect and CreateBombScoreEffect then read it in that order.
    /// </summary>
    [HideInInspector]
    public List<GIElement> vanishList = new List<GIElement>();
    [HideInInspector]
    public bool isStartVanish;
    /// <summary>
    /// Flask effects that are kept alive instead of being timed out; ReSetVarible empties the list.
    /// </summary>
    [HideInInspector]
    public List<GameObject> ObjList = new List<GameObject>();
    /// <summary>
    /// Board element that EndScaleThenMove vanishes so this bomb can take its cell.
    /// </summary>
    [HideInInspector]
    public GIElement replaceElement;
    /// <summary>
    /// Trail object created as a child of the bomb for the plane flight, so it follows the bomb;
    /// AddPlaneBombEffect destroys it on arrival.
    /// </summary>
    GameObject trailGO;
    /// <summary>
    /// Set when the bomb is placed by a prop; a Rainbow1 bomb with no changeEle and this flag skips
    /// the random pick and only clears magicBreakTrans.
    /// </summary>
    bool isLollypop;
    /// <summary>
    /// World-space offset a shaken neighbour is pushed by, and the length in seconds of one shake;
    /// SHAKE_TIME also pads the wait before the bomb removes itself.
    /// </summary>
    const float SHAKE_DIS = 0.08f;
    const float SHAKE_TIME = 0.2f;

    /// <summary>
    /// base.Awake runs first. ReSetVarible runs before animatorCtrl is cached, which works because
    /// the reset never touches the animator.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        this.gElement = base.gameObject.GetComponent<CRGElement>();
        this.ReSetVarible();
        this.animatorCtrl = base.gameObject.GetComponent<CRElementAniCtrl>();
    }

    /// <summary>
    /// Restores per-use state so a pooled bomb comes back clean, and derives vanishType and
    /// singleScore from bombType. For example, Hor or ActHor gives Row1 and 200, Area or ActArea
    /// gives Area and 250, and any type not listed (such as Squib) keeps 100 and its previous
    /// vanishType.
    /// </summary>
    public void ReSetVarible()
    {
        if (IsActiveBomb())
        {
            priority = 50;
        }
        // A leftover iTween, for example from DoScaleAfterPotionAndUseCoin, would keep driving the
        // scale and undo the reset below, so it is destroyed first.
        iTween iT = this.gameObject.GetComponent<iTween>();
        if (iT != null)
        {
            Destroy(iT);
        }
        base.transform.localScale = Vector3.one;
        base.transform.localEulerAngles = Vector3.zero;
        this.changeEle = null;
        this.isbombing = false;
        this.isFromCommon = false;
        this.addedByBomb = false;
        this.exchanged = true;
        this.isAddEffect = false;
        this.lineCtrl = null;
        this.isChangedBomb = false;
        this.lastResultBomb = false;
        isLollypop = false;
        // Clearing collectTypes makes GetTaskIdByIndex and GetTaskIconByIndex fall back to this
        // bomb's own type.
        collectTypes = null;
        if (spr != null)
        {
            // The sprite is shown only for bombs that are not active bombs.
            spr.enabled = !IsActiveBomb();
        }
        this.ObjList.Clear();
        this.vanishList.Clear();
        singleScore = 100;
        if (bombType == BombType.Hor || bombType == BombType.ActHor)
        {
            vanishType = BombVanishType.Row1;
            singleScore = 200;
        }
        else if (bombType == BombType.Ver || bombType == BombType.ActVer)
        {
            vanishType = BombVanishType.Col1;
            singleScore = 200;
        }
        else if (bombType == BombType.Area || bombType == BombType.ActArea)
        {
            vanishType = BombVanishType.Area;
            singleScore = 250;
        }
        else if (bombType == BombType.Plane)
        {
            vanishType = BombVanishType.Plane;
            singleScore = 200;
        }
        else if (bombType == BombType.Rainbow)
        {
            vanishType = BombVanishType.Rainbow1;
            singleScore = 300;
            // ReSetVarible turns this child back on after ChangeToBombs has hidden it.
            transform.Find("spine").gameObject.SetActive(true);
        }
    }

    //双击激活
    public void DoublicClickBombProcess()
    {
        // Only Squib and the three active bomb types respond to a double tap. The call order here
        // updates the level counter, restarts the time-mode counter, requests exactly one vanish
        // check, starts the vanish pass and flags the board for re-analysis.
        if (bombType == BombType.Squib || bombType == BombType.ActArea
                 || bombType == BombType.ActHor || bombType == BombType.ActVer)
        {
            this.isbombing = true;
            GUtils.LevelCountUpdate();
            CRMgrGame.Instance.TimeModeBeginCounterAgain();
            GUtils.MoveBreakOffRemindAnimate();
            CRMgrGame.Instance.SetCheckVanishTimes(1);
            CRMgrGame.Instance.BeginVanish();
            CRMgrGame.Instance.needToAnalysis = true;
            // During the tutorial on levels 2 and 3, the tutorial is torn down once the bomb is
            // used, and any pending Invoke calls on the game manager are cancelled first.
            if (CRMgrGame.Instance.tutorialStatus == 1)
            {
                if (BridgeMgr.Instance.UIBridgeImp.GetCurrentLevelId() == 2 || BridgeMgr.Instance.UIBridgeImp.GetCurrentLevelId() == 3)
                {
                    CRMgrGame.Instance.CancelInvoke();
                    CRMgrGame.Instance.gTutorial.DestoryTutorial();
                }
            }

            //处理按钮罐子上升动画
            CRMgrGame.Instance.ResetButtlyRise();
        }
    }

    #region 炸弹结果处理逻辑
    /// <summary>
    /// 从炸弹结果列表删除炸弹
    /// </summary>
    private void RemoveBombInResultBombList()
    {
        // Only acts during the level-result phase. The loop removes only the first matching entry
        // and breaks at once, because RemoveAt shifts the indices that follow.
        if (CRMgrGame.Instance.isLevelResult)
        {
            for (int i = 0; i < CRMgrGame.Instance.bombList.Count; i++)
            {
                if (CRMgrGame.Instance.bombList[i] == this)
                {
                    CRMgrGame.Instance.bombList.RemoveAt(i);
                    break;
                }
            }
        }
    }
    #endregion

    #region 炸弹效果逻辑
    /// <summary>
    /// Claims an element for this blast. It records the blast shape and this bomb as the source,
    /// and appends the element to vanishList; every caller in this class uses the default force of
    /// false.
    /// </summary>
    private void AddToVanishList(GIElement elem, bool force = false)
    {
        // An element already claimed by any bomb is skipped, so overlapping blasts never list it
        // twice. This includes the bomb itself, because BombProcess sets its addedByBomb
        // beforehand.
        if (!elem.addedByBomb || force)
        {
            elem.addedByBomb = true;
            elem.vanishByType = vanishType;
            elem.vanishByWho = this;
            vanishList.Add(elem);

            // A Cross hit is narrowed to the arm it lies on, Row1 when it shares the bomb's row
            // and Col1 when it shares the column, so later handling can tell the two arms apart.
            if (elem.vanishByType == BombVanishType.Cross)
            {
                if (elem.row == row)
                {
                    elem.vanishByType = BombVanishType.Row1;
                }
                else if (elem.column == column)
                {
                    elem.vanishByType = BombVanishType.Col1;
                }
            }

            // Passive bombs recolour the hit element to their own typeIndex; the other bombs give
            // it a random target index from GUtils.
            if (IsPassiveBomb())
            {
                elem.SetColorIndex(typeIndex);
            }
            else
            {
                int randIdx = GUtils.GetTargetRandomIndex();
                elem.SetColorIndex(randIdx);
            }
        }
    }
    /// <summary>
    /// Collects every cell whose top element lies within 1.01 element sizes of the bomb's world
    /// position. Orthogonal neighbours sit at 1.0 and are caught, while diagonals sit at about
    /// 1.414 and are not; the extra 0.01 absorbs float rounding.
    /// </summary>
    public void NormalBombProcess()
    {
        vanishList.Clear();
        float dis = GData.scaledElemSize * 1.01f;
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                if (listgs != null && listgs.Count > 0)
                {
                    // Only the top of each cell stack is considered at first; the own cell falls
                    // inside the radius but is dropped by AddToVanishList.
                    GIElement elem = listgs[0];
                    if (elem != null)
                    {
                        float deltaX = elem.transform.position.x - transform.position.x;
                        float deltaY = elem.transform.position.y - transform.position.y;
                        float realdist = Mathf.Sqrt(deltaX * deltaX + deltaY * deltaY);
                        bool isin = realdist <= dis;
                        if (isin)
                        {
                            // A wall on top redirects the hit. A chain, or a WoodIceSoil of type
                            // 1, in the second layer takes the hit; otherwise the wall's move
                            // element does. A wall with nothing under it is hit itself.
                            if (listgs[0].GetComponent<CRGWall>() != null)
                            {
                                if (listgs.Count > 1 && listgs[1])
                                {
                                    if (listgs[1].GetComponent<CRGChain>() != null
                                          || (listgs[1].GetComponent<CRGWoodIceSoil>() != null && listgs[1].GetComponent<CRGWoodIceSoil>().type == 1))
                                    {
                                        elem = listgs[1];
                                    }
                                    else
                                    {
                                        elem = listgs[0].GetMoveElement();
                                    }
                                }
                            }
                            if (elem != null)
                            {
                                if (isChangedBomb && elem.gElement != null)
                                {
                                    elem.gElement.isShowClearParticle = false;
                                }
                                // A drink bottle is flagged as bomb-hit only once, on the first
                                // bomb that reaches it.
                                var db = elem.GetComponent<CRGDrinkBottle>();
                                if (db != null && !db.isHitByBomb)
                                {
                                    db.isHitByBomb = true;
                                }

                                AddToVanishList(elem);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tests every cell against the current vanishType. Row3 covers the bomb row plus or minus one,
    /// Col3 the same for columns, and Area or BigArea use GUtils.IsInBombArea with radius 2 or 3;
    /// any other vanishType matches nothing.
    /// </summary>
    void VariousBombProcess()
    {
        vanishList.Clear();
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                bool contain = false;
                if (vanishType == BombVanishType.Cross)
                {
                    contain = i == row || j == column;
                }
                else if (vanishType == BombVanishType.Row1)
                {
                    contain = i == row;
                }
                else if (vanishType == BombVanishType.Col1)
                {
                    contain = j == column;
                }
                else if (vanishType == BombVanishType.Row3)
                {
                    contain = Mathf.Abs(i - row) <= 1;
                }
                else if (vanishType == BombVanishType.Col3)
                {
                    contain = Mathf.Abs(j - column) <= 1;
                }
                else if (vanishType == BombVanishType.Area)
                {
                    contain = GUtils.IsInBombArea(row, column, i, j, 2f);
                }
                else if (vanishType == BombVanishType.BigArea)
                {
                    contain = GUtils.IsInBombArea(row, column, i, j, 3f);
                }

                if (contain)
                {
                    List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                    if (listgs != null && listgs.Count > 0)
                    {
                        GIElement elem = listgs[0];
                        if (elem != null)
                        {
                            // The bomb's own cell is skipped here, before any blocking test.
                            if (elem.row != row || elem.column != column)
                            {
                                bool contains = false;
                                // BigArea ignores blockers. For the other shapes, a target in the
                                // bomb's row is checked along that row, and a target in the bomb's
                                // column along that column; a target off both lines in an Area
                                // blast is not checked.
                                if (vanishType == BombVanishType.BigArea)
                                {
                                    contains = false;
                                }
                                else if (elem.row == row || vanishType == BombVanishType.Row3)
                                {
                                    // Walks the target's row from the bomb's column toward the
                                    // target, leaving out the target column. With the bomb at
                                    // column 2 and the target at column 5, columns 2, 3 and 4 are
                                    // tested, and one BaiDou blocker among them shields the
                                    // target.
                                    bool forward = elem.column > column;
                                    int fwd = forward ? 1 : -1;
                                    for (int k = column; forward ? (k < elem.column) : (k > elem.column); k += fwd)
                                    {
                                        if (IsPosHaveBlock(elem.row, k))
                                        {
                                            contains = true;
                                            break;
                                        }
                                    }
                                }
                                else if (elem.column == column || vanishType == BombVanishType.Col3)
                                {
                                    bool forward = elem.row > row;
                                    int fwd = forward ? 1 : -1;
                                    for (int k = row; forward ? (k < elem.row) : (k > elem.row); k += fwd)
                                    {
                                        if (IsPosHaveBlock(k, elem.column))
                                        {
                                            contains = true;
                                            break;
                                        }
                                    }
                                }

                                if (contains)
                                {
                                    continue;
                                }

                                var db = elem.GetComponent<CRGDrinkBottle>();
                                if (db != null && !db.isHitByBomb)
                                {
                                    db.isHitByBomb = true;
                                }

                                // Bombs spawned from ordinary elements are stripped to
                                // BombType.Not with a Null vanishType and lose their effects
                                // before being claimed, so they are cleared like plain elements;
                                // other bombs are claimed unchanged.
                                var b = elem.GetComponent<CRGBombs>();
                                if (b != null)
                                {
                                    if (b.isFromCommon)
                                    {
                                        elem.gElement.bombType = BombType.Not;
                                        b.vanishType = BombVanishType.Null;
                                        b.DestroyBombEffect();
                                        AddToVanishList(elem);
                                    }
                                    else
                                    {
                                        AddToVanishList(elem);
                                    }
                                }
                                else
                                {
                                    AddToVanishList(elem);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    //行或列是否有elem.row的位置是否有白肉
    bool IsPosHaveBlock(int row, int col)
    {
        // Cells off the 10 by 9 grid, or without a seat, never block. Only the top element of the
        // stack is checked for a BaiDou-type CRGZhenzi.
        if (row >= 0 && row < 10 && col >= 0 && col < 9)
        {
            Transform seat = CRMgrGame.Instance.seats[row][col];
            if (seat != null)
            {
                List<GIElement> listgs = CRMgrGame.Instance.elements[row][col];
                if (listgs != null && listgs.Count > 0)
                {
                    CRGZhenzi zz = listgs[0].GetComponent<CRGZhenzi>();
                    if (zz != null)
                    {
                        if (zz.zType == ZhenziType.BaiDou)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Claims every cell whose top move element has changeEle's colour and is not an active bomb. A
    /// chain, or a WoodIceSoil of type 1, covering the cell (directly or under a wall) is claimed
    /// in place of the element.
    /// </summary>
    public void FlaskBombProcess()
    {
        vanishList.Clear();
        int targetIndex = changeEle.gElement.typeIndex;
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                Transform seat = CRMgrGame.Instance.seats[i][j];
                if (seat != null)
                {
                    List<GIElement> elems = CRMgrGame.Instance.elements[i][j];
                    if (elems != null && elems.Count > 0)
                    {
                        GIElement moveElem = elems[0].GetMoveElement();

                        if (moveElem != null && !moveElem.IsActiveBomb() && moveElem.gElement != null
                            && moveElem.gElement.typeIndex == targetIndex)
                        {
                            if (elems[0].GetComponent<CRGChain>() != null
                                || (elems[0].GetComponent<CRGWoodIceSoil>() != null && elems[0].GetComponent<CRGWoodIceSoil>().type == 1))
                            {
                                AddToVanishList(elems[0]);
                            }
                            else if (elems[0].GetComponent<CRGWall>() != null)
                            {
                                bool hasBlockInside = ((elems.Count > 1) && elems[1]);
                                if (hasBlockInside && (elems[1].GetComponent<CRGChain>() != null
                                                       || (elems[1].GetComponent<CRGWoodIceSoil>() != null && elems[1].GetComponent<CRGWoodIceSoil>().type == 1)))
                                {
                                    AddToVanishList(elems[1]);
                                }
                                else
                                {
                                    AddToVanishList(moveElem);
                                }
                            }
                            else
                            {
                                AddToVanishList(moveElem);
                                // Only the uncovered match gets the bonus, normalScore =
                                // singleScore times 2.5, truncated; a singleScore of 100 gives
                                // 250.
                                moveElem.gElement.normalScore = (int)(moveElem.singleScore * 2.5f);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes effect pIndex from the pool, places it at the bomb plus offset and parents it to the
    /// bomb's parent, so it stays on the board after the bomb is pooled. On low-end devices,
    /// indexes 8 to 19 (the range the row and column effect ids fall in) lose two child particles.
    /// </summary>
    GameObject CreatEffectBasePerfabIndex(int pIndex, Vector3 offset = default(Vector3))
    {
        GameObject effect = CRMgrGame.Instance.bombEffectPools.GetObject(pIndex);
        effect.transform.position = transform.position + offset;
        effect.transform.parent = base.transform.parent.transform;
        CRParticleLifeControl pControl = effect.GetComponent<CRParticleLifeControl>();
        if (pControl != null)
        {
            pControl.InitParticle();
        }
        if (BridgeMgr.IsLowEndDevice() && pIndex>=8 && pIndex<=19)
        {
            for (int i = 1; i <= 2; i++)
            {
                Transform particle = effect.transform.Find("bomb_HV_UD" + i + "/bomb_candy/p2");
                if (particle!=null)
                {
                    Destroy(particle.gameObject);
                }
            }
        }
        return effect;
    }

    void AddNormalBombEffect()
    {
        // Plays the one-shot bomb sound and spawns pooled effect 0 at the bomb's position.
        CRMgrBombOneAudio.Instance.PlayBombOneAudio();
        CreatEffectBasePerfabIndex(0);
    }

    //小的三消区域爆炸特效
    void AddSmallAreaBombEffect()
    {
        // Reached through Invoke by name with a 0.1 s delay from BombProcess, so renaming the
        // method breaks that call. On low-end devices one child of the effect is removed.
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[3], 1f);
        GameObject effect = CreatEffectBasePerfabIndex(5);
        if (BridgeMgr.IsLowEndDevice())
        {
            Transform particle = effect.transform.Find("E_niuqu");
            if (particle!=null)
            {
                Destroy(particle.gameObject);
            }
        }
    }
    //大的三消区域炸弹特效
    void AddBigAreaBombEffect()
    {
        // Same as the small-area effect, but uses pooled effect 6; it too is invoked by name.
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[3], 1f);
        GameObject effect = CreatEffectBasePerfabIndex(6);
        if (BridgeMgr.IsLowEndDevice())
        {
            Transform particle = effect.transform.Find("E_niuqu2");
            if (particle != null)
            {
                Destroy(particle.gameObject);
            }
        }
    }

    //指定长度的行炸弹特效
    void AddRowBombEffect(int num)
    {
        // Places num row effects centred on the bomb. Row minus 1 goes to the positive y offset
        // and row plus 1 to the negative, and a side row gets an effect only if it is inside the
        // grid and has at least one seat.
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[5], 1f);
        int upIndex = row - 1;
        int downIndex = row + 1;
        bool flag1 = false;
        bool flag2 = false;
        if (upIndex >= 0)
        {
            for (int i = 0; i < 9; i++)
            {
                Transform seat = CRMgrGame.Instance.seats[upIndex][i];
                if (seat != null)
                {
                    flag1 = true;
                    break;
                }
            }
        }
        if (downIndex < 10)
        {
            for (int i = 0; i < 9; i++)
            {
                Transform seat = CRMgrGame.Instance.seats[downIndex][i];
                if (seat != null)
                {
                    flag2 = true;
                    break;
                }
            }
        }
        for (int i = 0; i < num; i++)
        {
            //正负交替
            int flag = ((i % 2 == 0) ? 1 : -1) * (i + 1) / 2;
            if (flag == 0 || (flag > 0 && flag1) || (flag < 0 && flag2))
            {
                Vector3 offset = new Vector3(0, flag, 0) * GData.scaledElemSize;
                CreatEffectBasePerfabIndex(GetHorEffectID(), offset);
            }
        }
    }
    //指定长度的列炸弹特效
    void AddColBombEffect(int num)
    {
        // Column version of AddRowBombEffect. Column minus 1 goes to the negative x offset and
        // column plus 1 to the positive, each drawn only if that column exists and has a seat.
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[5], 1f);
        int leftIndex = column - 1;
        int rightIndex = column + 1;
        bool flag1 = false;
        bool flag2 = false;
        if (leftIndex >= 0)
        {
            for (int i = 0; i < 10; i++)
            {
                Transform seat = CRMgrGame.Instance.seats[i][leftIndex];
                if (seat != null)
                {
                    flag1 = true;
                    break;
                }
            }
        }
        if (rightIndex < 9)
        {
            for (int i = 0; i < 10; i++)
            {
                Transform seat = CRMgrGame.Instance.seats[i][rightIndex];
                if (seat != null)
                {
                    flag2 = true;
                    break;
                }
            }
        }
        for (int i = 0; i < num; i++)
        {
            //正负交替
            int flag = ((i % 2 == 0) ? 1 : -1) * (i + 1) / 2;
            if (flag == 0 || (flag < 0 && flag1) || (flag > 0 && flag2))
            {
                Vector3 offset = new Vector3(flag, 0, 0) * GData.scaledElemSize;
                CreatEffectBasePerfabIndex(GetVerEffectID(), offset);
            }
        }
    }

    /// <summary>
    /// ActHor always uses effect 12. Other row bombs use typeIndex plus 8 clamped to 8 to 13:
    /// typeIndex 2 gives 10, and typeIndex 7 gives 13.
    /// </summary>
    int GetHorEffectID()
    {
        if (bombType == BombType.ActHor)
        {
            return 12;
        }
        else
        {
            return Mathf.Clamp(typeIndex + 8, 8, 13);
        }
    }

    /// <summary>
    /// ActVer always uses effect 18. Other column bombs use typeIndex plus 14 clamped to 14 to 19.
    /// </summary>
    int GetVerEffectID()
    {
        if (bombType == BombType.ActVer)
        {
            return 18;
        }
        else
        {
            return Mathf.Clamp(typeIndex + 14, 14, 19);
        }
    }

    /// <summary>
    /// A cross shows one row effect and one column effect, both centred on the bomb, with no extra
    /// lanes.
    /// </summary>
    void AddCrossBombEffect()
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[5], 1f);
        //行炸弹特效
        CreatEffectBasePerfabIndex(GetHorEffectID());
        //列炸弹特效
        CreatEffectBasePerfabIndex(GetVerEffectID());
    }
    #endregion

    #region 夹子炸弹特效
    /// <summary>
    /// Takes pool slot 7 directly instead of going through CreatEffectBasePerfabIndex, so it skips
    /// particle init and low-end stripping. It stores and starts the controller on the game
    /// manager, then deletes both changeEle and this bomb from the board with clear animations.
    /// </summary>
    void AddDoublicAidKitBombEffect()
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[7], 1f);
        //夹子炸弹特效
        GameObject effect = CRMgrGame.Instance.bombEffectPools.GetObject(7);

        effect.transform.position = this.gameObject.transform.position;
        effect.transform.parent = base.transform.parent.transform;
        CRMgrGame.Instance.DFAKCtrl = effect.GetComponent<CRDoubleFAKBombCtrl>();
        CRMgrGame.Instance.DFAKCtrl.InitCtrl();
        changeEle.DeleteElement();
        GUtils.AddClearSpine(changeEle);
        DeleteElement();
        GUtils.AddClearSpine(GetComponent<GIElement>());
    }
    #endregion

    #region 瓶子炸弹特效
    /// <summary>
    /// With isBomb true, the centre effect is destroyed after 1 s; otherwise it is kept in ObjList.
    /// Either way, each claimed element gets a line effect and a light effect, and the line runs
    /// from the element to the light and is tied to the element's move element.
    /// </summary>
    void AddFlaskBombEffect(bool isBomb)
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[5], 1f);
        GameObject effect = CreatEffectBasePerfabIndex(2);

        if (isBomb)
        {
            Destroy(effect, 1f);
        }
        else
        {
            ObjList.Add(effect);
        }
        //添加需要移除的元素
        maxDis = 0f;
        for (int i = 0; i < vanishList.Count; i++)
        {
            GameObject line = CreatEffectBasePerfabIndex(3);

            ObjList.Add(line);
            //瓶子爆炸特效
            GameObject bottleLight = CreatEffectBasePerfabIndex(4);

            ObjList.Add(bottleLight);

            CRLineControl lControl = line.GetComponent<CRLineControl>();
            lControl.linkElement = vanishList[i].GetMoveElement();
            lControl.InitLine(vanishList[i].transform.position, bottleLight, this);
        }
    }
    #endregion

    //获取优先间接
    GIElement GetPriorityTarget(List<GIElement> targetList)
    {
        // Returns the first bomb in the list, else the first block, else a random entry;
        // Random.Range with int bounds excludes the upper bound, so any index can come up. An
        // empty list gives null.
        if (targetList.Count > 0)
        {
            for (int i = 0; i < targetList.Count; i++)
            {
                if (targetList[i].IsBomb())
                {
                    return targetList[i];
                }
            }
            for (int i = 0; i < targetList.Count; i++)
            {
                if (targetList[i].IsBlock())
                {
                    return targetList[i];
                }
            }
            return targetList[UnityEngine.Random.Range(0, targetList.Count)];
        }
        return null;
    }

    /// <summary>
    /// In DropElem levels, task ids of 6 or below mark drop elements, which GetCollectTarget never
    /// picks.
    /// </summary>
    bool IsDropElem(GIElement elem)
    {
        if (CRMgrGame.Instance.lData.levelType == LevelType.DropElem && elem.GetTaskId() <= 6)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Scans rows 9 down to 0 and columns left to right, and returns the first top element that is
    /// in the task, unclaimed, not fruit and not a drop element. The second pass accepts a cell if
    /// any layer's task id is in the task, but its other checks and its result use the top layer.
    /// Returns null when both passes find nothing.
    /// </summary>
    GIElement GetCollectTarget()
    {
        for (int i = 9; i >= 0; i--)
        {
            for (int j = 0; j < 9; j++)
            {
                Transform seat = CRMgrGame.Instance.seats[i][j];
                if (seat != null)
                {
                    List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                    if (listgs != null && listgs.Count > 0 && GUtils.IsInTask(listgs[0].GetTaskId())
                        && !listgs[0].addedByBomb && !listgs[0].isFruit && !IsDropElem(listgs[0]))
                    {
                        return listgs[0];
                    }
                }
            }
        }
        for (int i = 9; i >= 0; i--)
        {
            for (int j = 0; j < 9; j++)
            {
                Transform seat = CRMgrGame.Instance.seats[i][j];
                if (seat != null)
                {
                    List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                    if (listgs != null && listgs.Count > 0)
                    {
                        for (int k = 0; k < listgs.Count; k++)
                        {
                            if (GUtils.IsInTask(listgs[k].GetTaskId())
                                && !listgs[0].addedByBomb && !listgs[0].isFruit && !IsDropElem(listgs[0]))
                            {
                                return listgs[0];
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Orders by GetCountSec ascending, so after Sort the lowest count comes first. List.Sort is
    /// not stable, so the order of equal counts is not fixed.
    /// </summary>
    int SortCountBombs(GIElement elem1, GIElement elem2)
    {
        int count1 = elem1.gElement.GetCountSec();
        int count2 = elem2.gElement.GetCountSec();
        if (count1 < count2)
        {
            return -1;
        }
        if (count1 > count2)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Picks the plane's target. Unclaimed count bombs win first, lowest count first; after that
    /// the rule depends on the level type, and every unmatched path falls back to GetCollectTarget.
    /// </summary>
    GIElement GetPlaneTarget()
    {
        List<GIElement> countBombList = new List<GIElement>();

        for (int i = 9; i >= 0; i--)
        {
            for (int j = 0; j < 9; j++)
            {
                Transform seat = CRMgrGame.Instance.seats[i][j];
                if (seat != null)
                {
                    List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                    if (listgs != null && listgs.Count > 0 && listgs[0].IsCountBomb() && !listgs[0].addedByBomb)
                    {
                        countBombList.Add(listgs[0]);
                    }
                }
            }
        }

        if(countBombList.Count > 0)
        {
            countBombList.Sort(SortCountBombs);
            return countBombList[0];
        }

        // For each drink bottle in the task, every exit is mapped to a grid cell with
        // GUtils.CalcIndex. If the exit is in the bottle's column, the unclaimed top elements
        // strictly between the bottle and the exit are candidates: a bottle at row 3 and an exit
        // at row 7 give rows 4 to 6.
        if (CRMgrGame.Instance.lData.levelType == LevelType.DropFruit)
        {
            for (int i = 9; i >= 0; i--)
            {
                for (int j = 0; j < 9; j++)
                {
                    Transform seat = CRMgrGame.Instance.seats[i][j];
                    if (seat != null)
                    {
                        List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                        if (listgs != null && listgs.Count > 0
                            && listgs[0].GetComponent<CRGDrinkBottle>() != null
                            && GUtils.IsInTask(listgs[0].GetTaskId()))
                        {
                            if (CRMgrGame.Instance.drinkOutLayer != null)
                            {
                                for (int outIdx = 0; outIdx < CRMgrGame.Instance.drinkOutLayer.childCount; outIdx++)
                                {
                                    Transform trans = CRMgrGame.Instance.drinkOutLayer.GetChild(outIdx);
                                    Vector3 outpos = trans.position;
                                    int row, col;
                                    GUtils.CalcIndex(ref outpos, out row, out col);

                                    if (listgs[0].column == col)
                                    {
                                        List<GIElement> targetList = new List<GIElement>();
                                        for (int k = listgs[0].row + 1; k < row; k++)
                                        {
                                            List<GIElement> elems = CRMgrGame.Instance.elements[k][j];
                                            if (elems != null && elems.Count > 0 && !elems[0].addedByBomb)
                                            {
                                                targetList.Add(elems[0]);
                                            }
                                        }

                                        if (targetList.Count > 0)
                                        {
                                            return GetPriorityTarget(targetList);
                                        }
                                    }
                                }
                            }
                            // Doors are handled the same way as exits, using the door's fRow and
                            // fColumn; a bottle whose path is empty lets the scan go on to the
                            // next cell.
                            if (CRMgrGame.Instance.doorLayer != null)
                            {
                                for (int outIdx = 0; outIdx < CRMgrGame.Instance.doorLayer.childCount; outIdx++)
                                {
                                    Transform trans = CRMgrGame.Instance.doorLayer.GetChild(outIdx);
                                    CRGTrDoor door = trans.GetComponent<CRGTrDoor>();
                                    if (listgs[0].column == door.fColumn)
                                    {
                                        List<GIElement> targetList = new List<GIElement>();
                                        for (int k = listgs[0].row + 1; k < door.fRow; k++)
                                        {
                                            List<GIElement> elems = CRMgrGame.Instance.elements[k][j];
                                            if (elems != null && elems.Count > 0 && !elems[0].addedByBomb)
                                            {
                                                targetList.Add(elems[0]);
                                            }
                                        }

                                        if (targetList.Count > 0)
                                        {
                                            return GetPriorityTarget(targetList);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (CRMgrGame.Instance.lData.levelType == LevelType.DropElem)
        {
            // Any layer of any cell can qualify if it is in the task and not an active bomb. It
            // needs an exit in its column whose exitIndex equals its typeIndex, and the candidate
            // rows run from the element's own row up to the exit row. Elements sharing its task
            // id, itself included, are left out.
            for (int i = 9; i >= 0; i--)
            {
                for (int j = 0; j < 9; j++)
                {
                    Transform seat = CRMgrGame.Instance.seats[i][j];
                    if (seat != null)
                    {
                        List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                        if (listgs != null)
                        {
                            for (int k = 0; k < listgs.Count; k++)
                            {
                                CRGElement gEle = listgs[k].gElement;
                                if (gEle != null && !gEle.IsActiveBomb() && GUtils.IsInTask(gEle.GetTaskId()))
                                {
                                    for (int outIdx = 0; outIdx < CRMgrGame.Instance.drinkOutLayer.childCount; outIdx++)
                                    {
                                        Transform trans = CRMgrGame.Instance.drinkOutLayer.GetChild(outIdx);
                                        Vector3 outpos = trans.position;
                                        int row, col;
                                        GUtils.CalcIndex(ref outpos, out row, out col);
                                        CRGTrDrinkBottle trDrinkBottle = trans.GetComponent<CRGTrDrinkBottle>();
                                        if (gEle.column == col && gEle.typeIndex == trDrinkBottle.exitIndex)
                                        {
                                            List<GIElement> targetList = new List<GIElement>();
                                            for (int start = gEle.row; start < row; start++)
                                            {
                                                List<GIElement> elems = CRMgrGame.Instance.elements[start][j];
                                                if (elems != null && elems.Count > 0)
                                                {
                                                    GIElement elemTmp = elems[0];
                                                    if (!elemTmp.addedByBomb && elemTmp.GetTaskId() != gEle.GetTaskId())
                                                    {
                                                        targetList.Add(elemTmp);
                                                    }
                                                }
                                            }

                                            if (targetList.Count > 0)
                                            {
                                                return GetPriorityTarget(targetList);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else if (CRMgrGame.Instance.lData.levelType == LevelType.Spawn)
        {
            // Spawn levels try collect targets first, then the lowest unclaimed flower, scanning
            // rows from 9 down.
            GIElement elem = GetCollectTarget();
            if (elem != null)
            {
                return elem;
            }

            for (int i = 9; i >= 0; i--)
            {
                for (int j = 0; j < 9; j++)
                {
                    Transform seat = CRMgrGame.Instance.seats[i][j];
                    if (seat != null)
                    {
                        List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                        if (listgs != null && listgs.Count > 0 && listgs[0].GetComponent<CRGFlower>() != null && !listgs[0].addedByBomb)
                        {
                            return listgs[0];
                        }
                    }
                }
            }
        }
        else if (CRMgrGame.Instance.lData.levelType == LevelType.Collect)
        {
            return GetCollectTarget();
        }

        return GetCollectTarget();
    }

    /// <summary>
    /// Takes the first target found from GetPlaneTarget, a random bomb, a random block and then any
    /// random element. With no target at all, the bomb removes itself at once with the deep check.
    /// </summary>
    void PlaneBombProcess()
    {
        GIElement target = GetPlaneTarget();
        if (target == null)
        {
            target = GUtils.GetRandomBomb(this);
        }
        if (target == null)
        {
            target = GUtils.GetRandomBlock();
        }
        if (target == null)
        {
            target = GUtils.GetRandomElement();
        }

        #region 飞机飞行轨迹
        if (target != null)
        {
            // Counts the flight as a running board animation; AddPlaneBombEffect lowers the count
            // when the plane lands.
            CRMgrGame.Instance.breakTransNum++;
            StartCoroutine(_ChangePlaneSpine());
            BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[51], 1f);
            // Raised sorting draws the plane above the board during flight; AddPlaneBombEffect
            // restores 50.
            SetSortingOrder(149);
            float moveTime = 0.8f;

            Vector3 startPos = transform.position;
            Vector3 endPos = target.transform.position;
            float elemSize = GData.scaledElemSize;
            float centerX = 0f;
            // The Bezier passes 2 element sizes further from the centre line vertically, then 3.15
            // element sizes on the opposite x side, then the origin, before the target. With a
            // size of 1 and a start at (2, 3), the points are (0, 5), (-3.15, 1) and (0, 0).
            float centerY = startPos.y > 0 ? startPos.y + elemSize * 2 : startPos.y - elemSize * 2;
            float otherX = startPos.x > 0 ? -elemSize * 9 * 0.35f : elemSize * 9 * 0.35f;
            float otherY = startPos.y > 0 ? startPos.y - elemSize * 2 : startPos.y + elemSize * 2;
            float firstX = 0f;
            float firstY = 0f;

            Vector3 centerPos = new Vector3(centerX, centerY);
            Vector3 otherPos = new Vector3(otherX, otherY);
            Vector3 firstPos = new Vector3(firstX, firstY);

            List<Vector3> allPos = new List<Vector3>() { startPos, centerPos, otherPos, firstPos, endPos };

            GUtils.RunBezier(gameObject, allPos, moveTime);
            // Called by name after the same 0.8 s as the Bezier, so the explosion happens where
            // the plane lands.
            Invoke("AddPlaneBombEffect", moveTime);

            // The target is claimed only when changeEle is null; this list is not cleared before
            // the add.
            if (changeEle == null)
            {
                AddToVanishList(target);
            }

            Object go = DG.ABMgr.Load("ActionPrefab/E_feidan", typeof(GameObject));
            // The trail is parented to the bomb so it follows the Bezier.
            trailGO = (GameObject)(Instantiate(go, transform.transform));
        }
        else
        {
            VanishSelf(true);
        }
        #endregion
    }

    IEnumerator _ChangePlaneSpine()
    {
        // Yields once before switching the spine child to a looping animation on track 0 through
        // the spine bridge.
        yield return new WaitForSeconds(0f);
        Component planeComp = this.transform.Find("spine").GetComponent("SkeletonAnimation");
        BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(planeComp, 0, "xiaofeidan", true);
    }

    /// <summary>
    /// Runs when the plane lands. It restores sorting, explodes at the landing spot, removes the
    /// trail and closes the flight count, then defers VanishProcess through Invoke with zero delay
    /// instead of calling it inline.
    /// </summary>
    void AddPlaneBombEffect()
    {
        SetSortingOrder(50);

        AddNormalBombEffect();
        if (trailGO != null)
        {
            Destroy(trailGO);
            trailGO = null;
        }
        CRMgrGame.Instance.breakTransNum--;

        Invoke("VanishProcess", 0);
    }

    public void BombProcess()
    {
        // A second call after the first explosion does nothing until ReSetVarible clears the flag.
        if (isAddEffect)
        {
            return;
        }
        isAddEffect = true;
        // Marking itself claimed first keeps the collectors and AddToVanishList from listing the
        // bomb's own cell.
        addedByBomb = true;

        if (bombType == BombType.Squib)
        {
            //由三消爆炸生成的普通炸弹，立刻将邻近的元素消除并爆炸
            NormalBombProcess();
            // The order matters: the collector fills vanishList, VanishProcess schedules it, and
            // CreateBombScoreEffect reads the same list afterwards, since VanishProcess does not
            // clear it.
            AddNormalBombEffect();
            //将自身从绘图导向的元素表删除
            VanishProcess();
            //生成分数动画表现
            CreateBombScoreEffect();
        }
        else if (bombType == BombType.Plane)
        {
            PlaneBombProcess();
            CreateBombScoreEffect();
            // A double plane spends its second charge by spawning another plane bomb of the same
            // colour here and exploding it at once. This bomb's planeNum drops to 1 first, and
            // VanishSelf also resets planeNum to 1 before pooling a plane.
            if(planeNum == 2)
            {
                planeNum = 1;
                GIElement newElem = GUtils.AddBombAnimation(this, BombType.Plane, typeIndex);
                newElem.GetComponent<CRGBombs>().BombProcess();
            }
        }
        else if (vanishType == BombVanishType.Rainbow2)
        {
            //双夹子炸弹爆炸逻辑
            singleScore = 1000;
            CRMgrGame.Instance.magicBreakTrans = true;
            AddDoublicAidKitBombEffect();
            CreateBombScoreEffect(5);
        }
        else if (vanishType == BombVanishType.Rainbow1)
        {
            // With no colour chosen, a prop-placed bomb only clears magicBreakTrans, and any other
            // bomb picks a random element; if that still leaves null, the bomb simply removes
            // itself.
            if (changeEle == null)
            {
                if (isLollypop)
                {
                    CRMgrGame.Instance.magicBreakTrans = false;
                }
                else
                {
                    changeEle = GUtils.GetRandomElement();
                }
            }
            if (changeEle != null)
            {
                // A plain colour is cleared directly with its link lines kept. A bomb colour first
                // turns every same-coloured element into that bomb type through ChangeToBombs,
                // then clears the colour with a centre effect that times out after 1 s.
                if (changeEle.gElement.bombType == BombType.Not)
                {
                    //炸弹爆炸消除同类
                    FlaskBombProcess();
                    AddFlaskBombEffect(false);
                    CreateBombScoreEffect();
                    CRMgrGame.Instance.magicBreakTrans = true;
                }
                else
                {
                    ChangeToBombs();
                    FlaskBombProcess();
                    AddFlaskBombEffect(true);
                    CreateBombScoreEffect();
                    CRMgrGame.Instance.magicBreakTrans = true;
                    CRMgrGame.Instance.breakTransNum++;
                }
            }
            else
            {
                VanishSelf(true);
            }
        }
        else if (vanishType == BombVanishType.Cross)
        {
            // Cross scores 400 plus 2.5 times each claimed element's singleScore.
            singleScore = 400;
            VariousBombProcess();
            AddCrossBombEffect();
            VanishProcess();
            CreateBombScoreEffect(2.5f);
        }
        else if (vanishType == BombVanishType.Row1)
        {
            // Row1 and Col1 keep the 200 set by ReSetVarible and add 1.5 times each element's
            // score; an element worth 100 adds 150.
            VariousBombProcess();
            AddRowBombEffect(1);
            VanishProcess();
            CreateBombScoreEffect(1.5f);
        }
        else if (vanishType == BombVanishType.Col1)
        {
            VariousBombProcess();
            AddColBombEffect(1);
            VanishProcess();
            CreateBombScoreEffect(1.5f);
        }
        else if (vanishType == BombVanishType.Row3)
        {
            // Row3 and Col3 score 600 with a triple bonus and draw three effect lanes.
            singleScore = 600;
            VariousBombProcess();
            AddRowBombEffect(3);
            VanishProcess();
            CreateBombScoreEffect(3f);
        }
        else if (vanishType == BombVanishType.Col3)
        {
            singleScore = 600;
            VariousBombProcess();
            AddColBombEffect(3);
            VanishProcess();
            CreateBombScoreEffect(3f);
        }
        else if (vanishType == BombVanishType.Area)
        {
            // Area keeps the 250 from ReSetVarible and adds a double bonus. Its effect starts 0.1
            // s after the vanish pass is scheduled.
            VariousBombProcess();
            Invoke("AddSmallAreaBombEffect", 0.1f);
            VanishProcess();
            CreateBombScoreEffect(2f);
        }
        else if (vanishType == BombVanishType.BigArea)
        {
            singleScore = 600;
            VariousBombProcess();
            Invoke("AddBigAreaBombEffect", 0.1f);
            VanishProcess();
            CreateBombScoreEffect(3f);
        }
    }

    /// <summary>
    /// Delay in seconds is 0.1 + (d - 1) / 12, with d the distance in element sizes. An adjacent
    /// element (d 1) waits 0.1 s, one at d 4 waits 0.35 s, and the bomb's own cell (d 0) waits
    /// about 0.017 s.
    /// </summary>
    float GetVanishDelay(GIElement elem)
    {
        float dist = Vector2.Distance(elem.transform.position, transform.position) / GData.scaledElemSize;
        float delay = 0.1f + (dist - 1f) / 12f;
        return delay;
    }

    /// <summary>
    /// Vanishes each claimed element on its own delay, so the blast spreads outward instead of
    /// clearing everything in one frame. It then shakes the surrounding ring and runs the deep
    /// break check on the bomb's cell.
    /// </summary>
    void VanishProcess()
    {
        float delayTime = 0f;
        // GUtils.SortCollectElement orders the list before the per-element delays are scheduled.
        GUtils.SortCollectElement(vanishList);
        for (int i = 0; i < vanishList.Count; i++)
        {
            var elem = vanishList[i];
            if (elem != null && elem.gameObject != null)
            {
                float delay = GetVanishDelay(elem);
                delayTime = Mathf.Max(delayTime, delay);
                List<GIElement> tmpList = new List<GIElement>();
                tmpList.Add(elem);
                CRMgrGame.Instance.VanishWithDelay(delay, tmpList);
            }
        }

        AdjacentShake();

        vanishByType = vanishType;
        this.BrokeCheckProcessDeep();

        // Passive planes hide their frame at once. Other passive bombs play the enlarge animation
        // and hide it after one shake time, and active bombs stop any tween and shrink through a
        // ScaleAction added if missing.
        if (IsPassiveBomb())
        {
            if (bombType == BombType.Plane)
            {
                HideFrameArrow();
            }
            else
            {
                animatorCtrl.PlayAnimation("candy_fangda", "animation/candy");
                Invoke("HideFrameArrow", SHAKE_TIME);
            }
        }
        else
        {
            iTween.Stop(gameObject);
            animatorCtrl.PlayAnimation("Idle", "animation/Idle");
            ScaleAction scale = gameObject.GetComponent<ScaleAction>();
            if (scale == null)
            {
                scale = gameObject.AddComponent<ScaleAction>();
            }
            scale.SetScaleInfo(0.5f, 0f, 1);
        }
    }

    //由炸弹带动时指定元素晃动
    void AdjacentShake()
    {
        // Shakes the band just outside what the blast cleared. Row1 shakes rows plus or minus 1,
        // and Row3 rows plus or minus 2. Cross shakes cells next to either arm but not on them,
        // Squib the radius-2 zone minus radius 1, Area radius 3 minus 2, and BigArea radius 4
        // minus 3.
        float delayTime = 0f;
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                bool contain = false;
                if (vanishType == BombVanishType.Row1)
                {
                    contain = Mathf.Abs(i - row) == 1;
                }
                else if (vanishType == BombVanishType.Row3)
                {
                    contain = Mathf.Abs(i - row) == 2;
                }
                else if (vanishType == BombVanishType.Col1)
                {
                    contain = Mathf.Abs(j - column) == 1;
                }
                else if (vanishType == BombVanishType.Col3)
                {
                    contain = Mathf.Abs(j - column) == 2;
                }
                else if (vanishType == BombVanishType.Cross)
                {
                    if (Mathf.Abs(i - row) == 1 && j != column)
                    {
                        contain = true;
                    }
                    if (Mathf.Abs(j - column) == 1 && i != row)
                    {
                        contain = true;
                    }
                }
                else if (bombType == BombType.Squib)
                {
                    if (GUtils.IsInBombArea(row, column, i, j, 2f) && !GUtils.IsInBombArea(row, column, i, j, 1f))
                    {
                        contain = true;
                    }
                }
                else if (vanishType == BombVanishType.Area)
                {
                    if (GUtils.IsInBombArea(row, column, i, j, 3f) && !GUtils.IsInBombArea(row, column, i, j, 2f))
                    {
                        contain = true;
                    }
                }
                else if (vanishType == BombVanishType.BigArea && GUtils.IsInBombArea(row, column, i, j, 4f) && !GUtils.IsInBombArea(row, column, i, j, 3f))
                {
                    contain = true;
                }

                if (contain)
                {
                    List<GIElement> listgs = CRMgrGame.Instance.elements[i][j];
                    if (listgs != null && listgs.Count > 0)
                    {
                        GIElement elem = listgs[0];
                        // Only common elements shake; blockers and special pieces stay still.
                        if (elem != null && elem.IsCommon())
                        {
                            float delay = GetVanishDelay(elem);
                            delayTime = Mathf.Max(delayTime, delay);
                            Vector3 shakeOffsetPos = Vector3.zero;
                            if (vanishType == BombVanishType.Row1 || vanishType == BombVanishType.Row3)
                            {
                                // Row shapes push neighbours vertically away from the bomb row,
                                // with the row below (i greater than row) moving to negative y;
                                // column shapes push horizontally. Squib and Area shapes push
                                // outward along the line from the bomb.
                                shakeOffsetPos = new Vector3(0, i > row ? -SHAKE_DIS : SHAKE_DIS, 0);
                            }
                            else if (vanishType == BombVanishType.Col1 || vanishType == BombVanishType.Col3)
                            {
                                shakeOffsetPos = new Vector3(j > column ? SHAKE_DIS : -SHAKE_DIS, 0, 0);
                            }
                            else if (bombType == BombType.Squib)
                            {
                                shakeOffsetPos = (elem.transform.position - transform.position).normalized * SHAKE_DIS;
                            }
                            else if (vanishType == BombVanishType.Area || vanishType == BombVanishType.BigArea)
                            {
                                shakeOffsetPos = (elem.transform.position - transform.position).normalized * SHAKE_DIS;
                            }
                            else if (vanishType == BombVanishType.Cross)
                            {
                                // A Cross neighbour one step off an arm and two or more along it
                                // moves straight away from that arm. The four diagonal corners
                                // next to the centre move outward along the line from the bomb.
                                if (Mathf.Abs(i - row) == 1 && Mathf.Abs(j - column) >= 2)
                                {
                                    shakeOffsetPos = new Vector3(0, i > row ? -SHAKE_DIS : SHAKE_DIS, 0);
                                }
                                else if (Mathf.Abs(j - column) == 1 && Mathf.Abs(i - row) >= 2)
                                {
                                    shakeOffsetPos = new Vector3(j > column ? SHAKE_DIS : -SHAKE_DIS, 0, 0);
                                }
                                else
                                {
                                    shakeOffsetPos = (elem.transform.position - transform.position).normalized * SHAKE_DIS;
                                }
                            }
                            ElemShake(elem, delay, shakeOffsetPos);
                        }
                    }
                }
            }
        }
        // Holds the board as busy until the shakes finish. subTime is the longest shake delay plus
        // SHAKE_TIME plus 0.1, or just 0.1 when nothing shook. A farthest delay of 0.183 gives a
        // release at 0.483 s and self-removal at 0.683 s.
        CRMgrGame.Instance.breakTransNum++;
        float subTime = 0.1f;
        if (delayTime > 0f)
        {
            subTime = delayTime + SHAKE_TIME + 0.1f;
        }
        CRMgrGame.Instance.DelayExecute(subTime, CRMgrGame.Instance.SubBreakTransNum);
        StartCoroutine(_VanishSelf(subTime + SHAKE_TIME));
    }
    //单个元素抖动
    void ElemShake(GIElement elem, float delay, Vector3 offsetPos = default(Vector3))
    {
        // A moving element is not shaken: its patrol is pinned to the current position and removed
        // so it does not fight the move. An element already mid-patrol (roundCount above 0) is
        // also left alone.
        GameObject go = elem.gameObject;
        Patrol patrol = go.GetComponent<Patrol>();
        if (patrol == null)
        {
            patrol = go.AddComponent<Patrol>();
        }

        CRElementMoveCtrl ctrl = go.GetComponent<CRElementMoveCtrl>();
        if (ctrl != null && ctrl.isMove)
        {
            patrol.SetPatrolInfo(go.transform.position, 0, 0, 0);
            Destroy(patrol);
        }
        else if (patrol.roundCount <= 0)
        {
            // One patrol round moves toward the offset after the delay, and the ShakeElem runs for
            // SHAKE_TIME plus the delay; rotation is zeroed first so the shake starts level.
            Vector3 pos = go.transform.position + offsetPos;
            patrol.SetPatrolInfo(pos, 1, SHAKE_TIME, delay);
            ShakeElem shake = go.GetComponent<ShakeElem>();
            if (shake == null)
            {
                shake = go.AddComponent<ShakeElem>();
            }
            go.transform.localEulerAngles = Vector3.zero;
            shake.SetShakeInfo(1, SHAKE_TIME + delay);
        }
    }

    /// <summary>
    /// Hides every sibling named bombParticle under candy's parent and all of candy's children.
    /// VanishSelf turns candy's children back on for passive bombs, but not the siblings.
    /// </summary>
    void HideFrameArrow()
    {
        if (candy != null)
        {
            for (int i = 0; i < candy.transform.parent.childCount; i++)
            {
                Transform child = candy.transform.parent.GetChild(i);
                if (child.name == "bombParticle")
                {
                    child.gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < candy.transform.childCount; i++)
            {
                Transform child = candy.transform.GetChild(i);
                child.gameObject.SetActive(false);
            }
        }
    }

    IEnumerator _VanishSelf(float delay, bool checkDeep = false)
    {
        yield return new WaitForSeconds(delay);
        // Waits, then removes the bomb; the default checkDeep is false because VanishProcess has
        // already run the deep check.
        VanishSelf(checkDeep);
    }

    //炸弹自身从地图上移除
    void VanishSelf(bool checkDeep)
    {
        // Removes the bomb from the board and recycles it. The source is recorded before the wall
        // check and the optional deep check, so neighbours see this bomb as the cause; the scale
        // is reset and any ScaleAction removed so the pooled bomb returns at full size.
        animatorCtrl.PlayAnimation("Idle", "animation/Idle");
        //炸弹被消除之后从炸弹结果列表中清除
        RemoveBombInResultBombList();

        vanishByType = vanishType;
        vanishByWho = this;
        GUtils.CheckBreakWall(selfList);
        if (checkDeep)
        {
            this.BrokeCheckProcessDeep();
        }

        DeleteElement();
        transform.localScale = Vector3.one;
        ScaleAction scale = gameObject.GetComponent<ScaleAction>();
        if (scale != null)
        {
            Destroy(scale);
        }
        //炸弹自身被消除之就将被动炸弹动画效果修改为主动炸弹的效果
        if (IsPassiveBomb() && candy != null)
        {
            for (int i = 0; i < candy.transform.childCount; i++)
            {
                Transform child = candy.transform.GetChild(i);
                child.gameObject.SetActive(true);
            }
        }

        #region 更换原有方块，生成一个目标炸弹
        // When this bomb is its own gElement's bombElem, a new bomb of cBombType is spawned in its
        // place. The local bombType below hides the field only inside this block, and the pooling
        // test afterwards reads the field.
        if (this.gElement.bombElem == this)
        {
            BombType bombType = this.gElement.cBombType;

            GUtils.AddBombAnimation(this, bombType);
        }
        #endregion
        // Collect-task bombs are destroyed through the vanish path. All others go back to the bomb
        // pool at slot (int)bombType minus 1, so the pool slots follow BombType's numeric order
        // shifted down by one.
        if (GUtils.IsCommonCollectBombSelf(this))
        {
            GUtils.ElementDestoryByVanish(this, true, true);
        }
        else if (GUtils.IsActivityCollectBombSelf(this))
        {
            GUtils.ElementDestoryByVanish(this, true, false);
        }
        else
        {
            if (bombType == BombType.Plane)
            {
                planeNum = 1;
            }
            CRMgrGame.Instance.bombPools.PutObject(this.gameObject, (int)bombType - 1);
        }
    }

    /// <summary>
    /// Replaces every top element that has changeEle's colour, is not an active bomb and is not a
    /// plane with a bomb of changeEle's type; Hor and Ver are rerolled 50/50 for each element.
    /// addedByBomb is cleared first so the spawned bomb can be claimed later.
    /// </summary>
    void ChangeToBombs()
    {
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                var seat = CRMgrGame.Instance.seats[i][j];
                if (seat != null)
                {
                    var listgs = CRMgrGame.Instance.elements[i][j];
                    if (listgs != null && listgs.Count > 0)
                    {
                        var elem = listgs[0];
                        if (elem.gElement != null && changeEle.gElement.typeIndex == elem.gElement.typeIndex
                            && !elem.IsActiveBomb() && elem.gElement.bombType != BombType.Plane)
                        {
                            elem.addedByBomb = false;
                            bool passiveBomb = elem.IsPassiveBomb();
                            elem.DeleteElement();
                            elem.animatorCtrl.PlayAnimation("vanish", "animation/candy");
                            BombType type = changeEle.gElement.bombType;
                            BombType _type = type;
                            if (type == BombType.Hor || type == BombType.Ver)
                            {
                                _type = Random.value < 0.5f ? BombType.Hor : BombType.Ver;
                            }
                            GIElement effectEle = GUtils.AddBombAnimation(elem, _type);
                            CRGBombs bomb = effectEle.GetComponent<CRGBombs>();
                            // The new bomb is marked as spawned from an ordinary element only when
                            // the element it replaced was not a passive bomb, which later decides
                            // whether VariousBombProcess defuses it.
                            bomb.isFromCommon = !passiveBomb;
                            bomb.isNewBomb = false;
                        }
                    }
                }
            }
        }

        // ReSetVarible turns this spine child back on.
        transform.Find("spine").gameObject.SetActive(false);
    }

    #region 外部调用接口
    public override GIElement GetMoveElement()
    {
        return this;
    }

    /// <summary>
    /// Plays a sound and moves the bomb to pos over 0.3 s with easeInCubic; oncomplete names the
    /// method the move calls on arrival.
    /// </summary>
    public void DoMoveAfterResultCreateBomb(Vector3 pos,string oncomplete)
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[23], 1f);
        float timeCoff = 0.3f;

        GAniMoveToPos moveTo = new GAniMoveToPos(pos, this.gameObject, timeCoff, "easeInCubic");
        moveTo.execute(this.gameObject, oncomplete);
    }

    /// <summary>
    /// Pops the bomb from zero to full scale over 0.75 s with an elastic ease. ReSetVarible
    /// destroys the iTween this leaves behind.
    /// </summary>
    public void DoScaleAfterPotionAndUseCoin()
    {
        float aniDuration = 0.75f;
        base.transform.localScale = Vector3.zero;
        Vector3 endScale = Vector3.one;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", endScale, "time", aniDuration, "easeType", "easeOutElastic", "loopType", "none"));
    }

    /// <summary>
    /// Without replaceElement, it only restores sorting. Otherwise it records the target cell
    /// before the replaced element is vanished, then registers this bomb in that cell and starts a
    /// vanish pass. A rainbow bomb first takes a random element of the replaced colour as
    /// changeEle. The local vanishList here hides the field, which is left untouched.
    /// </summary>
    public void EndScaleThenMove()
    {
        if (replaceElement != null)
        {
            CRMgrGame.Instance.newBombList.Add(this);
            var row = replaceElement.row;
            var col = replaceElement.column;
            if (bombType == BombType.Rainbow)
            {
                changeEle = GUtils.GetRandomElementByID(replaceElement.gElement.typeIndex, replaceElement);
                CRMgrGame.Instance.magicBreakTrans = true;
                CRMgrGame.Instance.needToAnalysis = true;
            }
            List<GIElement> vanishList = new List<GIElement>();
            vanishList.Add(replaceElement);
            GUtils.VanishChainProcess(vanishList);

            CRMgrGame.Instance.AddGElement(row, col, this.gameObject.GetComponent<GIElement>());
            EndSetToPosByProp();

        }
        else
        {
            SetSortingOrder(50);
        }
    }

    /// <summary>
    /// Marks the bomb as prop-placed and as bombing, resets the prop bomb type, requests one vanish
    /// check and starts the vanish pass.
    /// </summary>
    void EndSetToPosByProp()
    {
        SetSortingOrder(50);
        animatorCtrl.PlayAnimation("Idle", "animation/Idle");
        this.isbombing = true;
        isLollypop = true;
        CRMgrGame.Instance.ResetPropBombType();
        CRMgrGame.Instance.SetCheckVanishTimes(1);
        CRMgrGame.Instance.BeginVanish();
    }

    void EndMoveToPos()
    {
        SetSortingOrder(50);
        animatorCtrl.PlayAnimation("Idle", "animation/Idle");
        CRMgrGame.Instance.GiftStatus = 4;
    }

    public void SetIdle(bool isIdle)
    {
    }

    void SetBombAfterResult()
    {
        SetSortingOrder(50);
    }
    #endregion
    /// <summary>
    /// Does nothing when the game can skip. Per-element bonuses are added only when addition is
    /// positive and the list is not empty: in TimeScore mode they are summed into the bomb's popup
    /// and the elements' own scores are zeroed so they are not counted again; otherwise each
    /// element shows its own bonus.
    /// </summary>
    private void CreateBombScoreEffect(float addition = 0f)
    {
        if (CRMgrGame.Instance.canSkip)
        {
            return;
        }
        var model = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
        GIElement bomb = this.gameObject.GetComponent<GIElement>();
        int timeScore = 0;
        if (vanishList.Count > 0 && addition > 0f)
        {
            for (int i = 0; i < vanishList.Count; i++)
            {
                GIElement elem = vanishList[i];

                if (elem && elem.gElement && elem != bomb)
                {
                    int tmp = (int)(elem.gElement.singleScore * addition);
                    if (model == BrPlayModel.TimeScore)
                    {
                        timeScore += tmp;
                        elem.gElement.singleScore = 0;
                        elem.gElement.normalScore = 0;
                    }
                    else
                    {
                        GUtils.CreateNormalScoreEffect(elem, tmp, vanishList.Count);
                    }
                }
            }
        }

        // The bomb popup and particle show singleScore plus the summed time bonus: 200 plus
        // bonuses of 150 and 150 shows 500.
        GameObject effect = GUtils.CreateSocreOrComboEffect(7, bomb);
        effect.GetComponentInChildren<CRScoreEffectCtrl>().InitEffect(ScoreEffectType.bomb, this.singleScore, timeScore);
        GUtils.CreateScoreParticle(bomb, 6, singleScore + timeScore);
    }

    /// <summary>
    /// In common collect-bomb mode the task id comes from the bomb type. Otherwise a passive bomb
    /// with typeIndex below 6 maps to typeIndex plus 1 (0 to 5 become 1 to 6), and everything else
    /// gives 0.
    /// </summary>
    public override int GetTaskId()
    {
        if (GUtils.IsCommonCollectBomb())
        {
            return GetTaskIdByBT(bombType);
        }
        else if (IsPassiveBomb() && typeIndex < 6)
        {
            return typeIndex + 1;
        }
        return 0;
    }

    /// <summary>
    /// When collectTypes has an entry at index, its bomb type gives the id; otherwise the bomb's
    /// own id is used.
    /// </summary>
    public override int GetTaskIdByIndex(int index)
    {
        if (collectTypes != null && index < collectTypes.Count)
        {
            return GetTaskIdByBT(collectTypes[index]);
        }

        return GetTaskId();
    }

    /// <summary>
    /// Hor and Ver share one task id, Area has its own, and every other type gives 0.
    /// </summary>
    private int GetTaskIdByBT(BombType bt)
    {
        if (bt == BombType.Hor || bt == BombType.Ver)
        {
            return 39;
        }
        else if (bt == BombType.Area)
        {
            return 37;
        }
        return 0;
    }

    /// <summary>
    /// Follows the same index rule as GetTaskIdByIndex, but returns icon ids.
    /// </summary>
    public override int GetTaskIconByIndex(int index)
    {
        if (collectTypes != null && index < collectTypes.Count)
        {
            return GetIconIDByBT(collectTypes[index]);
        }

        return GetIconIDByBT(bombType);
    }

    /// <summary>
    /// Unlike task ids, Hor and Ver get different icons and Rainbow has one; any other type falls
    /// back to this bomb's own GetTaskId, not one derived from bt.
    /// </summary>
    private int GetIconIDByBT(BombType bt)
    {
        if (bt == BombType.Hor)
        {
            return 35;
        }
        else if (bt == BombType.Ver)
        {
            return 36;
        }
        else if (bt == BombType.Area)
        {
            return 37;
        }
        else if (bt == BombType.Rainbow)
        {
            return 38;
        }

        return GetTaskId();
    }

}
