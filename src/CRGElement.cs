/*
 * Drives one colored element in a grid match game, including its bomb, plane and countdown
 * variants, and manages the sprites, spine skins, particles and number badges that show its state.
 * Awake, Start and InitElement set the visuals through SetTypeIndex, SetElemNum and
 * RefreshParticle, and they read the shared grid in CRMgrGame by this element's row and column.
 * Touch and swipe input goes to the manager's swap and vanish flow. Breaking goes through
 * BrokeProcess, which either sends the element to a grass cutter or destroys it with the vanish
 * effect. A countdown bomb ticks through CountProcess, and when it reaches zero it turns its whole
 * row or column into chocolate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CRGElement : GIElement
{
    /// <summary>
    /// Color index. Fonts, particles and plane skins clamp it to 0..5, and 6 is mapped to its own
    /// icon and task id.
    /// </summary>
    public int typeIndex = 0;
    public BombType bombType = BombType.Not;

    /// <summary>
    /// Used as the prefix of the plane's idle animation name, e.g. 2 gives "2_daiji".
    /// </summary>
    public int planeNum;
    public GameObject candy;
    
    /// <summary>
    /// Countdown value for count bombs. It is decremented once per CountProcess call and shown as
    /// one or two digit sprites.
    /// </summary>
    public int countSec = 10;
    public CountType countType = CountType.Not;

    /// <summary>
    /// These three are looked up in Start only when countType is set, so RefreshCount depends on
    /// that setup.
    /// </summary>
    private Component countComp = null;
    private SpriteRenderer countDecadeSR = null;
    private SpriteRenderer countUnitSR = null;

    [HideInInspector]
    public int elemNum = 0;
    [HideInInspector]
    public bool canSubElemNum = false;
    [HideInInspector]
    public GIElement bombElem = null;
    [HideInInspector]
    public BombType cBombType = BombType.Not;

    [HideInInspector]
    public int normalScore;
    [HideInInspector]
    public SpriteRenderer spr = null;

    [HideInInspector]
    public bool isShowClearParticle = true;
    [HideInInspector]
    public List<GIElement> selfList = null;

    /// <summary>
    /// Maps a color index to a collect icon id: 0..5 become 1..6, 6 becomes 24, and anything else
    /// becomes typeIndex+1 (7 gives 8).
    /// </summary>
    public static Sprite GetElementSprite(int typeIndex)
    {
        int uiIconId;
        if (typeIndex < 6) {
            uiIconId = typeIndex + 1;
        }else if (typeIndex == 6) {
            uiIconId = 24;
        }else {
            uiIconId = typeIndex + 1;
        }
        return BridgeMgr.Instance.UIBridgeImp.GetCollectSpr(uiIconId);
    }

    protected void Awake()
    {
        base.Awake();
        exchanged = true;
        // The renderer is looked for on this object first and then on its children.
        spr = gameObject.GetComponent<SpriteRenderer>();
        if (spr == null) {
            spr = gameObject.GetComponentInChildren<SpriteRenderer>();
        }

        // Active bombs and planes lose their sprite renderer. For planes, SetSortingOrder then
        // works on the "spine" child instead.
        if (IsActiveBomb() || bombType == BombType.Plane) {
            if (spr != null) {
                Destroy(spr); 
            }
        }
        
        ResetSortingOrder();

        // selfList is rebuilt here, so it holds exactly this element from Awake onward.
        selfList = new List<GIElement>();
        selfList.Add(this);
    }

    protected new void Start()
    {
        base.Start();
        RefreshParticle();
        SetTypeIndex(typeIndex);
        // A count bomb needs children named "spine", "decade" and "unit". Their renderers are
        // cached before the first RefreshCount.
        if (this.countType != CountType.Not) {
            countComp = transform.Find("spine").GetComponent("SkeletonAnimation");
            countDecadeSR = transform.Find("decade").GetComponent<SpriteRenderer>();
            countUnitSR = transform.Find("unit").GetComponent<SpriteRenderer>();
            RefreshCount();
        }
    }

    /// <summary>
    /// Resets every per-use field so an instance can be reused for a new color. It clears the
    /// number badge, bomb links and vanish info, and sets both scores back to 30.
    /// </summary>
    public void InitElement(int index)
    {
        transform.localScale = Vector3.one;
        transform.localEulerAngles = Vector3.zero;

        SetTypeIndex(index);
        SetElemNum(0);

        canSubElemNum = false;
        addedByBomb = false;
        vanishByType = BombVanishType.Null;
        vanishByWho = null;
        
        isShowClearParticle = true;

        ResetObjPos();

        cBombType = BombType.Not;
        bombElem = null;
        
        isSelected = false;
        if (spr != null) {
            // The base sprite is hidden while the element acts as an active bomb.
            spr.enabled = !IsActiveBomb();
        }

        singleScore = 30;
        normalScore = 30;
        ageTimer = 0f;
        collectTypes = null;

        RefreshParticle();
    }

    public void SetTypeIndex(int index)
    {
        typeIndex = index;

        // Planes are skinned through the spine bridge instead of the sprite. An out-of-range index
        // is clamped, so typeIndex 8 uses the last skin, "O".
        if (bombType == BombType.Plane) {
            Component spineComp = transform.Find("spine").GetComponent("SkeletonAnimation");
            string[] planes = new string[]{
                "Y", 
                "G", 
                "P", 
                "R", 
                "B", 
                "O", 
            };
            BridgeMgr.Instance.SpineBridgeImp.SA_SetSkin(spineComp, planes[Mathf.Clamp(typeIndex, 0, planes.Length - 1)]);
            BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, ""+planeNum+"_daiji", true);

            // If the cell also holds a CRGWoodIceSoil of type 1, the idle animation is cleared and
            // the plane is held in its setup pose.
            List<GIElement> list = CRMgrGame.Instance.elements[row][column];
            if (list != null) {
                for (int i = 0; i < list.Count; i++) {
                    GIElement element = list[i];
                    CRGWoodIceSoil wi = element.GetComponent<CRGWoodIceSoil>();
                    if (wi != null && wi.type == 1) {
                        BridgeMgr.Instance.SpineBridgeImp.SA_ClearTracks(spineComp);
                        BridgeMgr.Instance.SpineBridgeImp.SA_SetToSetupPose(spineComp);
                        break;
                    }
                }
            }
            
        } else {
            if (spr != null) {
                spr.sprite = GetElementSprite(typeIndex);
            }
        }
    }

    /// <summary>
    /// Rebuilds the "+N" badge above the candy. The old digit children are destroyed first, then
    /// new ones are made from the elemNum prefab.
    /// </summary>
    public void SetElemNum(int num)
    {
        elemNum = Mathf.Max(num, 0);

        Transform child_0 = candy.transform.Find("addGO");
        Transform child_1 = candy.transform.Find("decadeGO");
        Transform child_2 = candy.transform.Find("unitGO");

        Transform glow_child = this.transform.Find("E_glow");

        if (child_0 != null) {
            Destroy(child_0.gameObject);
        }
        if (child_1 != null) {
            Destroy(child_1.gameObject);
        }
        if (child_2 != null) {
            Destroy(child_2.gameObject);
        }

        // Layout example: 12 puts "+" at x -0.2, "1" at 0 and "2" at 0.2, while 7 puts "+" at -0.1
        // and "7" at 0.1. Above 99 the tens sprite is clamped to 9.
        if (num > 0) {
            UnityEngine.Object reLoadPrefab = DG.ABMgr.Load("Prefabs/gui/elemNum", typeof(GameObject));
            GameObject childGO_0 = (GameObject)Instantiate(reLoadPrefab, candy.transform);
            childGO_0.name = "addGO";
            childGO_0.GetComponent<SpriteRenderer>().sprite = GetClassicFontSprite(-1);
            childGO_0.transform.localPosition = new Vector3(num >= 10 ? -0.2f : -0.1f, 0.1f, 0f);

            if (num >= 10) {
                GameObject childGO_1 = (GameObject)Instantiate(reLoadPrefab, candy.transform);
                childGO_1.name = "decadeGO";
                childGO_1.GetComponent<SpriteRenderer>().sprite = GetClassicFontSprite(num / 10);
                childGO_1.transform.localPosition = new Vector3(0f, 0.1f, 0f);
            }
            GameObject childGO_2 = (GameObject)Instantiate(reLoadPrefab, candy.transform);
            childGO_2.name = "unitGO";
            childGO_2.GetComponent<SpriteRenderer>().sprite = GetClassicFontSprite(num % 10);
            childGO_2.transform.localPosition = new Vector3(num >= 10 ? 0.2f : 0.1f, 0.1f, 0f);
            
            // The glow child is created only once while the number is positive, and it is removed
            // when the number drops to zero or below.
            if (glow_child == null) {
                UnityEngine.Object obj = DG.ABMgr.Load("ActionPrefab/E_glow", typeof(GameObject));
                GameObject E_glow = (GameObject)Instantiate(obj, this.transform);
                E_glow.name = "E_glow";
            }
        }else {
            if (glow_child != null) {
                Destroy(glow_child.gameObject);
            }
        }
    }
    
    /// <summary>
    /// An id of -1 selects the plus sign. Any other id is clamped to a digit 0..9, and the color in
    /// the font path is clamped to 0..5.
    /// </summary>
    private Sprite GetClassicFontSprite(int id)
    {
        if (id == -1) {
            return DG.ABMgr.Load("Fonts/elemNum/elemNum"+Mathf.Clamp(typeIndex, 0, 5)+"_+", typeof(Sprite)) as Sprite;
        }
        return DG.ABMgr.Load("Fonts/elemNum/elemNum"+Mathf.Clamp(typeIndex, 0, 5)+"_"+Mathf.Clamp(id, 0, 9), typeof(Sprite)) as Sprite;
    }

    private Sprite GetCountFontSprite(int id)
    {
        return DG.ABMgr.Load("Fonts/countBomb/count"+Mathf.Clamp(id, 0, 9), typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// Count bombs draw their digits two layers above the spine body. Planes only sort the spine,
    /// and other elements sort their sprite.
    /// </summary>
    public void SetSortingOrder(int order)
    {
        if (IsCountBomb()) {
            transform.Find("spine").GetComponent<Renderer>().sortingOrder = order;
            transform.Find("decade").GetComponent<Renderer>().sortingOrder = order+2;
            transform.Find("unit").GetComponent<Renderer>().sortingOrder = order+2;
        }else if (bombType == BombType.Plane) {
            transform.Find("spine").GetComponent<Renderer>().sortingOrder = order;
        }else if (spr != null) {
            spr.sortingOrder = order;
        }
    }

    /// <summary>
    /// Bombs sort at 50 and count bombs at 51. Plain elements use row+5, so an element in row 3
    /// sorts at 8.
    /// </summary>
    public void ResetSortingOrder()
    {
        if (IsBomb()) {
            SetSortingOrder(50);
        }else if (IsCountBomb()) {
            SetSortingOrder(51);
        }else {
            SetSortingOrder(row+5);
        }
    }

    /// <summary>
    /// Only line and area bombs get a particle. Any old "bombParticle" or "Particle System" sibling
    /// under the candy's parent is removed first so effects do not stack.
    /// </summary>
    private void RefreshParticle()
    {
        if (bombType == BombType.Hor || bombType == BombType.Ver || bombType == BombType.Area) {
            if (candy != null) {
                for (int i = 0; i < candy.transform.parent.childCount; i++) {
                    Transform child = candy.transform.parent.GetChild(i);
                    if (child.name == "bombParticle" || child.name == "Particle System") {
                        Destroy(child.gameObject);
                    }
                }

                int clampTypeIndex = Mathf.Clamp(typeIndex, 0, 5);
                UnityEngine.Object reArp = null;
                if (bombType == BombType.Area) {
                    // Area bombs load "a_p" plus the clamped color, and line bombs load "hv_p"
                    // plus the clamped color. The effect is placed 0.22 above the parent's origin.
                    reArp = DG.ABMgr.Load("Prefabs/particle/a_p"+clampTypeIndex, typeof(GameObject));
                }else {
                    reArp = DG.ABMgr.Load("Prefabs/particle/hv_p"+clampTypeIndex, typeof(GameObject));
                }
                    
                GameObject bombParticle = (GameObject)Instantiate(reArp, candy.transform.parent);
                bombParticle.transform.localPosition = new Vector3(0f, 0.22f, 0f);
                bombParticle.name = "bombParticle";
            }
        }
    }

    /// <summary>
    /// Removes the bomb particles next to the candy and every child of the candy, which includes
    /// the digit sprites made by SetElemNum.
    /// </summary>
    public void DestroyBombEffect()
    {
        if (candy != null) {
            for (int i = 0; i < candy.transform.parent.childCount; i++) {
                Transform child = candy.transform.parent.GetChild(i);
                if (child.name == "bombParticle" || child.name == "Particle System") {
                    Destroy(child.gameObject);
                }
            }

            for (int i = 0; i < candy.transform.childCount; i++) {
                Transform child = candy.transform.GetChild(i);
                Destroy(child.gameObject);
            }
        }
    }

    public int GetCountSec()
    {
        return countSec;
    }

    /// <summary>
    /// Ticks the countdown once, but only for count bombs with time left while the task is
    /// unfinished. It returns true only on the tick that reaches zero. For example, countSec 1
    /// becomes 0 and triggers the explosion.
    /// </summary>
    public bool CountProcess()
    {
        bool end = CRMrgGameTask.Instance.IsTaskComplete();
        if (countType != CountType.Not && countSec > 0
            && !end) {
            countSec--;

            RefreshCount();

            if (countSec <= 0) {
                if (countType == CountType.Hor) {
                    BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(
                        countComp, 0, "baozha_H", false);

                        AddLifeChangeAnimation("ActionPrefab/Daojishi_H"+typeIndex, this, Vector3.zero);
                }else if (countType == CountType.Ver) {
                    BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(
                        countComp, 0, "baozha_V", false);

                        AddLifeChangeAnimation("ActionPrefab/Daojishi_V"+typeIndex, this, Vector3.zero);
                }

                BridgeMgr.Instance.UIBridgeImp.PlaySound(CRMgrGame.Instance.gameSound[3], 1f);

                // The board change runs in a coroutine so the explosion animation and sound start
                // before the chocolate spreads.
                StartCoroutine(_CountProcess());
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Waiting zero seconds pushes the work to a later frame. Horizontal bombs convert columns 0..8
    /// of their row and vertical bombs convert rows 0..9 of their column. The bomb's own cell is
    /// done last with isCount set.
    /// </summary>
    private System.Collections.IEnumerator _CountProcess()
    {
        yield return new WaitForSeconds(0f);
        if (countType == CountType.Hor) {
            for (int i = 0; i < 9; i++) {
                if (i != column) {
                    ChangeToChocolate(row, i);
                }
            }
            ChangeToChocolate(row, column, true);
            
        }else if (countType == CountType.Ver) {
            for (int i = 0; i < 10; i++) {
                if (i != row) {
                    ChangeToChocolate(i, column);
                }
            }
            ChangeToChocolate(row, column, true);
        }
        
        // Once the row or column has been converted, the manager is called with
        // CheckFrozen(false).
        CRMgrGame.Instance.CheckFrozen(false);
    }

    private void RefreshCount()
    {
        // Two digits are shown from 10 up. Below 10 the tens sprite is hidden and the units sprite
        // is moved to x 0, keeping its y.
        if (countSec >= 10) {
            countDecadeSR.sprite = GetCountFontSprite(countSec/10);
            countUnitSR.sprite = GetCountFontSprite(countSec%10);
        }else {
            countDecadeSR.gameObject.SetActive(false);
            countUnitSR.sprite = GetCountFontSprite(countSec);
            countUnitSR.transform.localPosition = new Vector3(0f, countUnitSR.transform.localPosition.y, 0f);
        }

        // From 5 down to 1 the spine loops the "daiji2" animation for its direction.
        if (countSec > 0 && countSec <= 5) {
            if (countType == CountType.Hor) {
                BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(
                        countComp, 0, "daiji2_H", true);
            }else if (countType == CountType.Ver) {
                BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(
                        countComp, 0, "daiji2_V", true);
            }
        }
    }

    /// <summary>
    /// Nudges the element 0.1 units toward dir and back twice. The four 0.15-second tweens start at
    /// 0, 0.15, 0.3 and 0.45, so the hint lasts 0.6 seconds and ends at the starting position.
    /// </summary>
    public void DoRemindAnim(GSeatPass dir)
    {
        Vector3 originPos = transform.position;
        string toDir = string.Empty;
        float dis = 0f;
        
        if (dir == GSeatPass.Up) {
            toDir = "y";
            dis = 0.1f;
        }else if (dir == GSeatPass.Down) {
            toDir = "y";
            dis = -0.1f;
        }else if (dir == GSeatPass.Left) {
            toDir = "x";
            dis = -0.1f;
        }else if (dir == GSeatPass.Right) {
            toDir = "x";
            dis = 0.1f;
        }

        iTween.MoveBy(gameObject, iTween.Hash("" + toDir, dis, 
            "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", 0f));
        iTween.MoveTo(gameObject, iTween.Hash("position", originPos, 
            "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", 0.15f));
        
        iTween.MoveBy(gameObject, iTween.Hash("" + toDir, dis, 
            "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", 0.3f));
        iTween.MoveTo(gameObject, iTween.Hash("position", originPos, 
            "time", 0.15f, "easeType", "linear", "loopType", "none", "delay", 0.45f));
    }

    /// <summary>
    /// A cell blocks conversion if any of its elements is water, leaf, drink bottle, bubble box or
    /// flower, or is a task target that is not meadow. A null list does not block.
    /// </summary>
    private bool CanChangeToChocolate(List<GIElement> gList)
    {
        bool canChange = true;

        if (gList != null) {
            for (int i = 0; i < gList.Count; i++) {
                if (gList[i].GetComponent<CRGWater>() != null) {
                    canChange = false;
                    break;
                }
                if (gList[i].GetComponent<CRGLeaf>() != null) {
                    canChange = false;
                    break;
                }
                if (gList[i].GetComponent<CRGDrinkBottle>() != null) {
                    canChange = false;
                    break;
                }
                if (gList[i].GetComponent<CRGBubbleBox>() != null) {
                    canChange = false;
                    break;
                }
                if (gList[i].GetComponent<CRGFlower>() != null) {
                    canChange = false;
                    break;
                }
                if (GUtils.IsInTask(gList[i].GetTaskId()) 
                    && gList[i].GetComponent<CRGMeadow>() == null) {
                    canChange = false;
                    break;
                }
            }
        }
        
        return canChange;
    }

    /// <summary>
    /// Clears the cell's vanished, non-meadow elements, then places a chocolate3 element there that
    /// flies in from this bomb's position.
    /// </summary>
    private void ChangeToChocolate(int row, int col, bool isCount = false)
    {
        Transform targetTrans = CRMgrGame.Instance.seats[row][col];
        if (targetTrans != null) {
            List<GIElement> gList = CRMgrGame.Instance.elements[row][col];
            if (gList != null) {
                // With isCount set, the bomb's own cell is cleared even when it holds blockers.
                if (isCount || CanChangeToChocolate(gList)) {
                    // The list is walked from the end so that removals during the walk do not
                    // shift entries still to be visited.
                    for (int i = gList.Count - 1; i >= 0; i--) {
                        GIElement element = gList[i];
                        if (element.vanished && element.GetComponent<CRGMeadow>() == null) {
                            element.DeleteElement();
                            Destroy(element.gameObject);
                        }
                    }
                }
            }

            // Blockers are checked again after clearing, so a cell that still holds one gets no
            // chocolate.
            if (CanChangeToChocolate(gList)) {
                Transform targetParent = CRMgrGame.Instance.elementLayer.transform;
                UnityEngine.Object reLoadPrefab = DG.ABMgr.Load("Prefabs/chocolate/chocolate3", typeof(GameObject));
                GameObject childGO = (GameObject)Instantiate(reLoadPrefab, targetParent);
                GIElement element = childGO.GetComponent<GIElement>();
                CRMgrGame.Instance.AddGElement(row, col, element);

                Vector3 originPos = transform.position;
                Vector3 targetPos = CRMgrGame.Instance.seats[row][col].position;
                childGO.transform.position = originPos;
                
                float dis = Vector2.Distance(
                    new Vector2(originPos.x, originPos.y),
                    new Vector2(targetPos.x, targetPos.y));
                // The flight moves at 10 units per second, so a target 2.5 units away takes 0.25
                // seconds. For the bomb's own cell the distance is 0.
                float time = dis/10f;
                iTween.MoveTo(childGO, iTween.Hash(
                    "position", targetPos, 
                    "time", time, 
                    "easeType", "linear", 
                    "loopType", "none"));

                // After arriving, the chocolate overshoots 0.07 along the bomb's axis in its
                // travel direction, swings back 0.14, and is then snapped to the seat at time+0.3.
                bool xDirRight = targetPos.x - originPos.x > 0;
                bool yDirUp = targetPos.y - originPos.y > 0;
                if (countType == CountType.Hor) {
                    iTween.MoveBy(childGO, iTween.Hash(
                        "x", xDirRight ? 0.07f : -0.07f, 
                        "time", 0.1f, 
                        "easeType", "linear", 
                        "loopType", "none", 
                        "delay", time));
                    iTween.MoveBy(childGO, iTween.Hash(
                        "x", xDirRight ? -0.14f : 0.14f, 
                        "time", 0.2f, 
                        "easeType", "linear", 
                        "loopType", "none", 
                        "delay", time+0.1f));
                }else if (countType == CountType.Ver) {
                    iTween.MoveBy(childGO, iTween.Hash(
                        "y", yDirUp ? 0.07f : -0.07f, 
                        "time", 0.1f, 
                        "easeType", "linear", 
                        "loopType", "none", 
                        "delay", time));
                    iTween.MoveBy(childGO, iTween.Hash(
                        "y", yDirUp ? -0.14f : 0.14f, 
                        "time", 0.2f, 
                        "easeType", "linear", 
                        "loopType", "none", 
                        "delay", time+0.1f));
                }
                iTween.MoveTo(childGO, iTween.Hash(
                    "position", targetPos, 
                    "time", 0.1f, 
                    "easeType", "linear", 
                    "loopType", "none", 
                    "delay", time+0.1f+0.2f));
            }
        }
    }
    
    /// <summary>
    /// Raises the element above the board, moves it to the cutter over 0.3 seconds, updates the
    /// cutter's progress, and removes the element after 0.36 seconds (1.2 times the move time).
    /// </summary>
    public void GrassBrokeProcess(CRGTrGrassCutter gCElem, int type)
    {
        SetSortingOrder(100);

        float time = 0.3f;
        Vector3 cPos = gCElem.transform.position;
        GAniMoveToPos act = new GAniMoveToPos(cPos, gameObject, time, "easeInCubic");
        CRMgrGame.Instance.AddAnimate(act);

        gCElem.SetProgress(time);

        RemoveEleDelayTime(time*1.2f);
    }

    private void BrokeProcess(GIElement element)
    {
        // Only reacts when this element itself is the one being broken.
        if (element != this) return;

        List<GIElement> gList = CRMgrGame.Instance.elements[row][column]; 
        int index = gList.IndexOf(this);
        // An index of 0 (the top of the stack) or -1 (not in the list) first asks the manager for
        // a grass cutter. If one is returned the element flies to it, otherwise it is destroyed
        // with the vanish effect and sound.
        if (index <= 0) {
            CRGTrGrassCutter gCElem = CRMgrGame.Instance.GrassCutterProcess(this);
            //this is the top element in the grid, can be destory directly.
            DeleteElement();
            if (gCElem != null) {
                GrassBrokeProcess(gCElem, 0);
            }else {
                GUtils.ElementDestoryByVanish(this);
                CRMgrVanishAudio.Instance.PlayVanishAudio();
            }
            return;
        }

        bool hasWall = false;
        bool hasWCorn = false;
        // Looks for a wall among the elements stacked above this one, that is, at lower indices.
        for (int i = 0; i < index; i++) {
            if (gList[i].transform.GetComponent<CRGWall>() != null) {
                hasWall = true;
                break;
            }
        }
        if (hasWall) {
            CRGTrGrassCutter gCElem = null;
            DeleteElement();
            if (gCElem != null) {
                GrassBrokeProcess(gCElem, 1);
            }else {
                GUtils.ElementDestoryByVanish(this);
                CRMgrVanishAudio.Instance.PlayVanishAudio();
            }
            return;
        }

        if (!hasWCorn) {
            CRGTrGrassCutter gCElem = null;
            DeleteElement();
            if (gCElem != null) {
                GrassBrokeProcess(gCElem, 2);
            }else {
                GUtils.ElementDestoryByVanish(this);
                CRMgrVanishAudio.Instance.PlayVanishAudio();
            }
            return;
        }
        
    }

    /// <summary>
    /// Touches are ignored while tutorialStatus is 1. The touch effect is marked as the trigger
    /// only for the element that was actually touched.
    /// </summary>
    public override void TouchProcess(GIElement element)
    {
        if (CRMgrGame.Instance.tutorialStatus == 1) {
            return;
        }

        bool isTrigger = false;
        if (element == this) {
            isTrigger = true;
        }

        TouchEffect(isTrigger);
    }

    public override void TouchMoveProcess(
        GIElement element, GSeatPass dir, int cRow, int cColumn)
    {
        // The swap target is the movable element of the top of the destination cell's stack, or
        // null if that cell is empty. Both ends are stored on the manager before the bomb and swap
        // handlers run, and then the vanish pass starts.
        if (element == this) {
            GIElement cElement = null;
            List<GIElement> list = CRMgrGame.Instance.elements[cRow][cColumn];
            if (list != null && list.Count > 0) {
                cElement = list[0].GetMoveElement();
            }

            CRMgrGame.Instance.exchangeTouch = element;
            CRMgrGame.Instance.exchangeTo = cElement;

            GIElement etouch = element;
            moveBombProcess(cElement, etouch);
            ChangeElemProcess(cElement, etouch, true, dir, false);

            CRMgrGame.Instance.BeginVanish();
        }
    }

    public override void BrokeEffectProcess(
        GIElement element, bool isEntire = false, bool isNear = false)
    {
        BrokeProcess(element);
    }

    /// <summary>
    /// Same mapping as GetElementSprite for 0..6: colors 0..5 give task ids 1..6, color 6 gives 24,
    /// and any other color gives 0.
    /// </summary>
    public override int GetTaskId()
    {
        if (typeIndex < 6) {
            return typeIndex + 1;
        }else if (typeIndex == 6)
        {
            return 24;
        }
        return 0;
    }

    public override int GetTaskUiIconId()
    {
        return GetTaskId();
    }
}
