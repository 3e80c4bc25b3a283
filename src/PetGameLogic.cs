/*
 * Runs a pet-care screen. On start it sizes the banner bar and content area for ads and the device
 * safe area, picks the pet for the player's highest stage, and builds a row of category buttons
 * and a panel of item buttons from that stage's level-tool list. Picking a category slides in a
 * second background by swapping curBg and nextBg, and gives the table a callback that rebuilds the
 * items. Using an item plays the pet's Spine animation while letterbox bars and side UI tween
 * away; timed coroutines then restore the UI and either award the tool or just rebuild.
 * DisabliedButton blocks input during these transitions and is cleared through DisButtonClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PetGameLogic : MonoBehaviour
{
    public GameObject curBg;
    public GameObject nextBg;
    public GameObject bgPanel;
    public GameObject gameCategoryPrefab;
    public Transform gameCategorycPanel;
    public Transform gameItemPanel;
    private PetModel pet;
    public GameObject table;
    /// <summary>
    /// Static, so it is shared by every instance and outlives this object; Awake fills it once and
    /// LoadSpriteResrouce reads from it.
    /// </summary>
    public static AssetBundle petCareAssetBundle = null;

    public Spine.Unity.SkeletonGraphic petSpine;
    public GameObject DisabliedButton;
    public GameObject maskPanel;
    public GameObject topBlack;
    public GameObject bottomBlack;
    public GameObject itemIconText;
    public GameObject itemIcon;
    public GameObject backObj;
    public Text petTimeText;
    public GameObject tipsText;
    /// <summary>
    /// Length in seconds of the current use animation; set to 0 on skip so the end coroutines fire
    /// at once.
    /// </summary>
    private float aniTime = 0f;
    private List<GameCategoryModel> gameCategories;

    private float screenWidth;
    private float screenHeight;
    public Transform topPanel;
    private int curGameCategoryId;
    /// <summary>
    /// Horizontal offset that puts a background just off screen, computed in InitBg and used as the
    /// slide distance in CellClickAtIndex.
    /// </summary>
    private float moveWeight;
    private float delayTime = 0;
    /// <summary>
    /// Set by CellClickAtIndex and consumed by DisButtonClose, which then waits 0.6 s before
    /// lifting the input blocker.
    /// </summary>
    private bool isMove = false;


    public GameObject topUiMove;
    public GameObject rightUiMove;
    private float rightMoveWidth = 200f;

    public Spine.Unity.SkeletonGraphic curtainAni;
    public GameObject eneryFly;
    public GameObject skipButton;
    public GameObject guidancePre;

    /// <summary>
    /// The item last used, kept so SkipCallBack can replay it in skip mode.
    /// </summary>
    private GameItemModel currGameItem;
    private bool isSkip;
    /// <summary>
    /// Button panel height plus 100, set in InitBg; UseItemAni slides the top UI up by this much.
    /// </summary>
    private float topMoveHeight;
    private List<BrLevelData> toolIdAry;//返回闯关式一整关中有道具的ID
    /// <summary>
    /// False on first entry, so InitScene waits and raises the table; ChoicePet sets it true so
    /// later rebuilds happen at once.
    /// </summary>
    private bool isResUi;

    private float topHeight;

    public GameObject bottomBar;
    public GameObject uiContent;
    public GameObject safeArea;

    
    /// <summary>
    /// Only name is used for the lookup in the petcare bundle; folder is not read.
    /// </summary>
    public static Sprite LoadSpriteResrouce(string folder,string name)
    {
        return petCareAssetBundle.LoadAsset<Sprite>(name);
    }

    /// <summary>
    /// Awake runs before Start, so the bundle is ready when InitScene loads the first background
    /// sprite.
    /// </summary>
    void Awake() {
        if (null == petCareAssetBundle) {
            petCareAssetBundle = SaResourcesLoader.GetInstance().GetAssetBundle("petcare");
        }
    }

    /// <summary>
    /// Uses the same low-end check as Start, so it unsubscribes only when Start subscribed.
    /// </summary>
    void OnDestroy()
    {
        if (!SaAppMgr.IsLowEndDevice())
        {
            UITaskPetPrizes.Current.eventRefreshCountDown -= RefreshPetPrizesInfo;
        }
    }

    void Start()
    {
        bool isShowAds = false;
        // Banner ads need max stage level 5 or more, no ad-removal purchase and a device not
        // flagged as no-ads.
        if (UIUserDatasMgr.getMaxStageLevel() >= 5 && !DDJni.IsIAPNoAD() && !BridgeMgr.IsNoAdsDevice())
        {
            isShowAds = true;
        }
            
        float bannerHeight = DDJni.GetAdHeight();

        RectTransform rect = bottomBar.GetComponent<RectTransform>();
            
        if (rect != null)
        {
            // The bar takes the banner height, and the content's bottom edge is raised by the same
            // amount so nothing sits under the ad.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, bannerHeight);
        }

        rect = uiContent.GetComponent<RectTransform>();
            
        if (rect != null)
        {
            rect.offsetMin = new Vector2(rect.offsetMin.x, bannerHeight);
        }

        // Read before the notch adjustment below, so the no-ads branch removes only the banner
        // part. For example, with banner 100 and notch gap 34 the content offset goes 100, then
        // 134, then back to 34.
        float bottomHeight = bottomBar.GetComponent<RectTransform>().sizeDelta.y;
            
        if (DDJni.IsIphoneX())
        {
            Rect bannerArea = DDJni.GetSafetyArea(true);
            // Gap between the top of the bottom safe area and the canvas height, added to both the
            // bar and the content offset.
            int viewPortHight = (int) (DG.Utils.GetCanvasSize().y - bannerArea.yMax);
            RectTransform rect1 = bottomBar.GetComponent<RectTransform>();
            
            if (rect1 != null)
            {
                rect1.sizeDelta = new Vector2(rect1.sizeDelta.x, rect1.sizeDelta.y + viewPortHight);
            }

            rect1 = uiContent.GetComponent<RectTransform>();
            
            if (rect1 != null)
            {
                rect1.offsetMin = new Vector2(rect1.offsetMin.x, rect1.offsetMin.y + viewPortHight);
            }
               
            rect1 = safeArea.GetComponent<RectTransform>();
            rect1.sizeDelta = new Vector2(rect1.offsetMin.x, viewPortHight);
        }

        if (isShowAds == false)
        {
            bottomBar.SetActive(false);
            RectTransform contentRect = uiContent.GetComponent<RectTransform>();
            
            if (contentRect != null)
            {
                contentRect.offsetMin = new Vector2(contentRect.offsetMin.x, contentRect.offsetMin.y - bottomHeight);
            }
        }
        else
        {
            var bannerName = DGSta.GetToken(66, UIUserDatasMgr.getMaxStageLevel());
            SaAdManagers.ShowBanner(true, false, bannerName);
        }
        
        // Dialogs opened from here are parented under the content area.
        DG.UIDialog.currentParent = uiContent.transform;

        // Always starts on the pet tied to the highest stage reached and overwrites the stored
        // choice with it.
        int petId = UIDatasMgr.GetInstance().GetPetIdByStage(UIUserDatasMgr.GetMaxStage());
        UIUserDatasMgr.SetCurrentChoicePetId(petId);

        if (gameCategories == null) {
            // Cached once; ReloadData reads it by categoryId-1.
            gameCategories = UIDatasMgr.GetInstance().GetAllGameCategory();
        }

        // Canvas width is later split evenly among the category buttons and halved for the table's
        // slide.
        screenWidth = CRScaleCanvas.Canvas.transform.GetComponent<RectTransform>().rect.width;
        screenHeight = CRScaleCanvas.Canvas.transform.GetComponent<RectTransform>().rect.height;

        InitScene();
        
        if (!SaAppMgr.IsLowEndDevice())
        {
            UITaskPetPrizes.Current.eventRefreshCountDown += RefreshPetPrizesInfo;
            RefreshPetPrizesInfo();
        }
    }
    /// <summary>
    /// The category of the first tool in toolIdAry becomes the starting category for the
    /// background, the pet's idle animation, the category row and the item panel.
    /// </summary>
    private void InitScene() {
        pet = UIDatasMgr.GetInstance().GetPetDataById(UIUserDatasMgr.GetCurrentChoicePetId());

        toolIdAry = UIDatasMgr.GetInstance().GetAllLevelWithToolByStage(UIUserDatasMgr.GetCurrentChoicePetId());

        int index = UIDatasMgr.GetInstance().GetGameItemById(toolIdAry[0].tool).categoryId;
       
        InitBg(index);
        
        InitPet(index);

        // After a pet change the screen rebuilds at once and the blocker is lifted. On first entry
        // Initialization waits 0.6 s and then raises the table.
        if (isResUi == true) {
            ReloadData(index);
            InitItem(index,true);
            DisabliedButton.SetActive(false);
        } else {
           StartCoroutine(Initialization(index));
        }
    }
    
    IEnumerator Initialization(int index) {
        yield return new WaitForSeconds(0.6f);
        ReloadData(index);
        InitItem(index,true);
        TableMove move = table.GetComponent<TableMove>();
        move.TableMoveUp("OpenButton");
    }

    private void ClosePanelCall() {
        DisButtonClose();
    }

    /// <summary>
    /// Both paths reset the skeleton first so leftover tracks from the last item do not carry over.
    /// </summary>
    private void PlayPetAni(GameItemModel gameItem) {
        petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().Skeleton.SetToSetupPose();
        petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.ClearTracks();
        if (isSkip == true) {
            isSkip = false;
            aniTime = 0;
            // Skip path: jumps straight to the looping end pose and stops this object's
            // coroutines, which cancels the pending AnimationEnd and AniWait timers before new
            // ones start with zero delay.
            petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, gameItem.endAniName, true);
            StopAllCoroutines();
            SaSFX.Current.StopSound();
        } else {
            for (int i = 0; i != gameItemPanel.childCount; i++)
            {
                gameItemPanel.GetChild(i).Find("Panel").GetComponent<GameItem>().ItemScaleDisappear();
            }
            // Normal path: the action plays once for its full duration, the end pose loops after
            // it, and UseItemAni hides the surrounding UI. With a 2.5 s action, UseItemEnd runs at
            // 2.5 s and AniWait at 3.3 s; after a skip these become 0 s and 0.8 s.
            aniTime = petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().Skeleton.data.FindAnimation(gameItem.aniName).duration;
            petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, gameItem.aniName, false);
            petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.AddAnimation(0, gameItem.endAniName, true, 0);
            UseItemAni();
        }
        StartCoroutine(AnimationEnd(aniTime));

        StartCoroutine(AniWait(aniTime + 0.8f,gameItem.categoryId,gameItem.id));//主动的调用
    }

    /// <summary>
    /// Needs currGameItem set by an earlier UseItem.
    /// </summary>
    public void SkipCallBack() {
        isSkip = true;
        PlayPetAni(currGameItem);
    }

    IEnumerator AnimationEnd(float time) {
        yield return new WaitForSeconds(time);
        UseItemEnd();
    }

    /// <summary>
    /// id is the category id and toolId the item id. A tool this pet has not used yet plays the
    /// energy fly; its completion callback records the use, adds 1 tool EXP, rebuilds and updates
    /// the remaining-tools badge. A tool already used just rebuilds.
    /// </summary>
    IEnumerator AniWait(float time ,int id,int toolId) {
        yield return new WaitForSeconds(time);
        if (UIUserDatasMgr.GetInstance().bIsUserPetTools(toolId) == false)
        {
            eneryFly.GetComponent<EnergyButton>().EneryCreateFly(delegate {
                UIUserDatasMgr.GetInstance().SetUserUsePetTool(UIUserDatasMgr.GetCurrentChoicePetId(), toolId);
                UIUserDatasMgr.GetInstance().AddUserPetToolEXP(1);
                ReloadData(id);
                // Rebuilt without staggered scaling; every item is then shown at once with zero
                // delay.
                InitItem(id,false);

                int toolNum = UIUserDatasMgr.GetInstance().GetUserRemainPetTools(UIUserDatasMgr.getMaxStageLevel());
                itemIcon.SetActive(toolNum != 0);
                itemIconText.GetComponent<Text>().text = toolNum.ToString();


                for (int i = 0; i != gameItemPanel.childCount; i++)
                {
                    var item = gameItemPanel.GetChild(i).Find("Panel").GetComponent<GameItem>();
                    item.ItemScaleShow(0f);
                }

                // Lifts the input blocker that WaitTable turned on.
                DisButtonClose();
            }, delegate {
            
            });


        }
        else
        {
            ReloadData(id);
            InitItem(id,false);

            for (int i = 0; i != gameItemPanel.childCount; i++)
            {
                var item = gameItemPanel.GetChild(i).Find("Panel").GetComponent<GameItem>();
                item.ItemScaleShow(0f);
            }

            DisButtonClose();
        }

    }
    
    private void InitBg(int index) {
        GameCategoryModel gameCategory = UIDatasMgr.GetInstance().GetGameCategoryById(index);
        // Category 6 uses its bg name with the suffix "tiger".
        if (gameCategory.id == 6)
        {
            curBg.GetComponent<Image>().sprite = LoadSpriteResrouce("Images/PetCare/", gameCategory.bg+"tiger");
        }
        else
        {
            curBg.GetComponent<Image>().sprite = LoadSpriteResrouce("Images/PetCare/", gameCategory.bg);
        }
       
        // Ratios of the parent's size to the background's size. Their larger value scales the
        // width so the offset covers the parent. For a 1080x1920 parent and a 1000x1600
        // background: f1 1.08, f2 1.2, moveWeight 1200, so nextBg starts at x 1200.
        float f1 = nextBg.transform.parent.GetComponent<RectTransform>().rect.width / nextBg.transform.GetComponent<RectTransform>().rect.width;
        float f2 = nextBg.transform.parent.GetComponent<RectTransform>().rect.height / nextBg.transform.GetComponent<RectTransform>().rect.height;


        float distance = Mathf.Max(f1, f2);

        moveWeight = nextBg.transform.GetComponent<RectTransform>().rect.width*distance;
        nextBg.transform.localPosition = new Vector3(moveWeight, 0, 0);

        // Puts the button panel back at its resting y before its height is measured for the top
        // slide distance.
        topPanel.Find("PanelMove/ButtonPanel").GetComponent<RectTransform>().localPosition = new Vector3(0, -5, 0);


        float topMove = topPanel.Find("PanelMove/ButtonPanel").GetComponent<RectTransform>().rect.height + 100;
        topMoveHeight = topMove;

        //道具刷新
        int toolNum = UIUserDatasMgr.GetInstance().GetUserRemainPetTools(UIUserDatasMgr.getMaxStageLevel());
        // The badge is hidden when no tools remain and shows the count otherwise.
        itemIcon.SetActive(toolNum != 0);
        itemIconText.GetComponent<Text>().text = toolNum.ToString();
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays steady while the old
    /// buttons are removed.
    /// </summary>
    private void ReloadData(int index) {
        if (gameCategorycPanel.childCount != 0) {
            for (int i = 0; i < gameCategorycPanel.childCount; i++)
            {
                UnityEngine.Object.Destroy(gameCategorycPanel.GetChild(i).gameObject);
            }
        }

        //item cateGory
        int maxLevel = UIUserDatasMgr.getMaxStageLevel();

        List<GameCategoryLock> categoryIdAry = new List<GameCategoryLock>();
        // Collapses the tool list into distinct categories in first-seen order. Each category's
        // unlock level is the levelId of its first tool in that order.
        for (int i = 0; i != toolIdAry.Count; i++)
        {
            int categoryId = UIDatasMgr.GetInstance().GetGameItemById(toolIdAry[i].tool).categoryId;
            GameCategoryLock tld = categoryIdAry.Find(x => x.categoryId.Equals(categoryId));
           
                if (tld == null)
                {
                    GameCategoryLock temp = new GameCategoryLock();
                    temp.categoryId = categoryId;

                    temp.lockLevel = toolIdAry[i].levelId;
                    categoryIdAry.Add(temp);
                  
                }
        }

        for (int i = 0; i != categoryIdAry.Count;i++) {
            // Reads the cached category list by position, so category id N must sit at position
            // N-1.
            GameCategoryModel gameCategory = gameCategories[categoryIdAry[i].categoryId-1];

            GameObject categoryObj = GameObject.Instantiate(gameCategoryPrefab);
            GameCategory category = categoryObj.GetComponent("GameCategory") as GameCategory;
            category.toolNum = UIUserDatasMgr.GetInstance().GetToolsNumByCategory(gameCategory);
            category.unlockLevel = categoryIdAry[i].lockLevel;
            // A category is locked while its unlock level is above the highest stage level
            // reached.
            if (categoryIdAry[i].lockLevel>maxLevel)
            {
                category.isUnlock = false;
            }
            else
            {
                category.isUnlock = true;
            }
            category.amount = 1;
            category.SetData(gameCategory);
            category.index = gameCategory.id;
            category.tipsText = tipsText;
            category.cellClicked = CellClickAtIndex;
            // Splits the canvas width evenly and shifts the panel left by half the span to centre
            // the row. With width 1080 and 3 categories: spacing 360, buttons at 0, 360, 720,
            // panel at x -360, giving centres -360, 0, 360.
            float spacing = screenWidth / (categoryIdAry.Count);


            int itemIndex = categoryIdAry.Count - 1;
            categoryObj.transform.localPosition = new Vector3(i*spacing, 0f, 0f);
            categoryObj.transform.SetParent(gameCategorycPanel, false);
            gameCategorycPanel.transform.localPosition = new Vector3(-itemIndex * (spacing/2), 170f, 0f);

            // Only the button for the current category is shown selected.
            if (index == gameCategory.id) {
                category.SetSelect(true);
            } else {
                category.SetSelect(false);
            }
        }
    }

	/// <summary>
	/// Rebuilds the item panel for one category. needScale true staggers each item's appear
	/// animation by 0.1 s; false leaves showing the items to the caller.
	/// </summary>
	public void InitItem(int index, bool needScale = true) {
        ObjectPool spacePool = GetComponent("ObjectPool") as ObjectPool;
        if (gameItemPanel.childCount != 0) {
			// Removes from the end backwards; the new items below are added next to them until the
			// deferred destroys happen.
			for (int i = gameItemPanel.childCount - 1; i != -1; i--) {
                UnityEngine.Object.Destroy(gameItemPanel.GetChild(i).gameObject);
			}
		}
	
		GameCategoryModel category = UIDatasMgr.GetInstance().GetGameCategoryById(index);
		List<GameItemModel> gameItems = UIDatasMgr.GetInstance().GetAllGameItemsByCategory(category, pet);
        delayTime = 0.1f;
        List<BrLevelData> tempAry = new List<BrLevelData>();
        int maxLevel = UIUserDatasMgr.getMaxStageLevel();
        for (int i = 0; i != toolIdAry.Count; i++)
        {
            // Each category owns four consecutive tool ids, (index-1)*4+1 to index*4. Category 2,
            // for example, keeps tools 5 to 8.
            if (toolIdAry[i].tool <= index*4 && toolIdAry[i].tool > (index - 1) * 4)
            {
                // A found entry with tool 0 counts as absent; a tool id already in tempAry is
                // skipped, so each tool keeps its first entry.
                if (tempAry.Find(x=>x.tool.Equals(toolIdAry[i].tool)).tool==0)
                {
                    tempAry.Add(toolIdAry[i]);
                }
            }

        }

		for (int i=0;i != tempAry.Count;i++) {
            // The model comes from this category's items filtered for the current pet.
            var gameItemModel = gameItems.Find(x => x.id.Equals(tempAry[i].tool));
            GameObject itemObj = spacePool.GetObject();
            GameItem item = itemObj.transform.Find("Panel").GetComponent("GameItem") as GameItem;
			itemObj.SetActive(true);
			item.SetData(gameItemModel);
            item.tipsText = tipsText;
			item.cellClicked = UseItem;
		    item.unlockLevel = tempAry[i].levelId;
		    // Same lock rule as the categories: locked while the tool's level is above the highest
		    // stage level reached.
		    if (tempAry[i].levelId>maxLevel)
		    {
		        item.IsUnlock(false);
		    }
		    else
		    {
		        item.IsUnlock(true);
		    }
		    if (needScale == true) {
		        // Delays grow 0.1, 0.2, 0.3 s and so on, so items appear one after another.
		        item.ItemScaleShow(delayTime);
                delayTime += 0.1f;
            }
			itemObj.transform.SetParent(gameItemPanel, false);
        }
	}

	public void ChoicePet() {
		SaSFX.Current.PlayButtonSound();
		SaUIMgr.Current.showChoicePetPanel(() => {
		    // Picking the pet already shown does nothing.
		    if (pet.id == UIUserDatasMgr.GetCurrentChoicePetId())
		    {
		        return;
		    }
		    curtainAni.gameObject.SetActive(true);
		    // The curtain closes, opens again 1 s after the close ends, and hides itself when the
		    // opening finishes.
		    curtainAni.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "Animation_Right_In", false);
            curtainAni.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.AddAnimation(0, "Animation_Right_out", false, 1f);

		    curtainAni.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Complete += trackEntry => {
		        if (trackEntry.animation.name == "Animation_Right_out")
		        {
		            curtainAni.gameObject.SetActive(false);
		        }
		    };
		    // Sets up the immediate rebuild path; InitScene runs 0.6 s later, behind the curtain,
		    // and reloads the pet from the new choice.
		    isResUi = true;
            StartCoroutine(TableUp());
		});
	}

    IEnumerator TableUp() {
        yield return new WaitForSeconds(0.6f);
        InitScene();
    }
    /// <summary>
    /// index is a category id. Applies the pet's skin, reinitialises the skeleton and loops that
    /// category's idle animation; Bg1Move can also call it through refreshPet.
    /// </summary>
    public void InitPet(int index) {
        GameCategoryModel category = UIDatasMgr.GetInstance().GetGameCategoryById(index);
        petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().initialSkinName = pet.headSkin;
        petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().Initialize(true);
        petSpine.GetComponent<PetAniSound>().InitAniState();
        petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().Skeleton.SetToSetupPose();
        petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.ClearTracks();
        petSpine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, category.aniName, true);
    }

	public void CellClickAtIndex(int index) {
		// Stays 0 if no button shows its Side marker, so the new background then comes from the
		// right.
		int preIndex = 0;

		for (int i = 0; i != gameCategorycPanel.childCount; i++)
		{
			// The active "Side" child marks the selected category button.
			if (gameCategorycPanel.GetChild(i).Find("Panel/Button/Side").gameObject.activeSelf)
			{
				preIndex = gameCategorycPanel.GetChild(i).GetComponent<GameCategory>().index;
				break;
			}
		}
		for (int i = 0; i != gameCategorycPanel.childCount; i++)
		{
			if (gameCategorycPanel.GetChild(i).GetComponent<GameCategory>().index == index)
			{
				gameCategorycPanel.GetChild(i).GetComponent<GameCategory>().SetSelect(true);
			}
			else
			{
				gameCategorycPanel.GetChild(i).GetComponent<GameCategory>().SetSelect(false);
			}
		}

        GameCategoryModel gameCategory = UIDatasMgr.GetInstance().GetGameCategoryById(index);
	    if (gameCategory.id == 6)
	    {
            nextBg.GetComponent<Image>().sprite = LoadSpriteResrouce("Images/PetCare/", gameCategory.bg + "tiger");
	    }
	    else
	    {
            nextBg.GetComponent<Image>().sprite = LoadSpriteResrouce("Images/PetCare/", gameCategory.bg);
        }

		TableMove tableMove = table.GetComponent("TableMove") as TableMove;
        Bg1Move curBgMove = curBg.GetComponent("Bg1Move") as Bg1Move;
        Bg1Move nextBgMove = nextBg.GetComponent("Bg1Move") as Bg1Move;
        float nextBgPos = 0;
		// A lower category brings the new background from the left and a higher one from the
		// right; the same category leaves it at 0, on top of the current one.
		if (preIndex > index) {
            nextBgPos = -moveWeight;
		} else if (preIndex < index) {
            nextBgPos = moveWeight;
		}

        isMove = true;
        nextBg.transform.localPosition = new Vector3(nextBgPos, 0,0);
        
        // Moving the outgoing background to the first sibling slot draws it beneath the incoming
        // one.
        curBg.transform.SetSiblingIndex(0);
        // The pet is reparented with its world position kept, so it travels with the incoming
        // background.
        petSpine.transform.SetParent(nextBg.transform,true);
        nextBgMove.refreshPet = InitPet;
        curBgMove.refreshPet = null;

        // After the swap, curBg again names the background that will be on screen.
        GameObject tempBg;
        tempBg = nextBg;
        nextBg = curBg;
        curBg = tempBg;
        
        // The table moves opposite to the incoming background and rebuilds the items for index
        // through refreshItem.
        tableMove.x = -nextBgPos;
        tableMove.index = index;
        tableMove.refreshItem = InitItem;

        tableMove.screenWidth = screenWidth / 2;

        // The table calls DisButtonClose when it finishes, and isMove makes that wait 0.6 s more
        // before lifting the blocker.
        tableMove.cellClicked = DisButtonClose;
        tableMove.TableMoveDown("PanelMove");

        DisabliedButton.SetActive(true);
    }

	/// <summary>
	/// Matches the tapped index against each item's position in its category. Every item scales
	/// away, and the match starts the use animation.
	/// </summary>
	public void UseItem(int index) {
        DisabliedButton.SetActive(true);
		for (int i = 0; i != ((Transform)gameItemPanel).transform.childCount; i++)
		{
            GameItem item = gameItemPanel.GetChild(i).Find("Panel").GetComponent<GameItem>();
			item.ItemScaleDisappear();
		   if (item.subIndexInCategory == index) {
                PlayPetAni(item.gameItemModel);
                // Set after PlayPetAni, so a later skip replays this item.
                currGameItem = item.gameItemModel;
            }
		}
	}
    
    private void GuidanceStartBack()
    {
        // Shows the overlay prompt, then moves backObj to the canvas root at the same world
        // position so it draws above the overlay with its finger hint.
        GameObject blackPanel = DG.UIDialog.NewInstance(guidancePre, null, false);
        BlackPanelShowAni scrpt = blackPanel.GetComponent<BlackPanelShowAni>();
        scrpt.blackPanelText.GetComponent<Text>().text = "Let's beat more levels to get more items now";
        scrpt.ShowAnimation();

        Vector3 tempPos = backObj.transform.position;
        backObj.transform.SetParent(CRScaleCanvas.Canvas, false);
        backObj.transform.position = tempPos;
        GameObject fingerAni = backObj.transform.Find("finger").gameObject;
        fingerAni.SetActive(true);
        TaskMapLogic.Current.ShowObjAni(fingerAni);
        // Calls StartBackFingerAni by name after 2 s.
        Invoke("StartBackFingerAni",2);
    }
    
    /// <summary>
    /// Puts a copy of the first item above the overlay at the real item's position. Tapping the
    /// copy removes the overlay and the copy, then presses the real item so normal use follows.
    /// </summary>
    private void GuidanceStartTool()
    {
        GameObject blackPanel = DG.UIDialog.NewInstance(guidancePre, null, false);
        GameObject img = blackPanel.transform.Find("Image").gameObject;
        Vector3 imgpos = img.transform.localPosition;
        // Raises the overlay image by 150 units.
        img.transform.localPosition = new Vector3(imgpos.x, imgpos.y + 150, imgpos.z);
        BlackPanelShowAni scrpt = blackPanel.GetComponent<BlackPanelShowAni>();
        scrpt.blackPanelText.GetComponent<Text>().text = "This is the item you just got. Let's use it!";
        scrpt.ShowAnimation();

        Transform item = gameItemPanel.GetChild(0);
        GameObject guidanceToolObj = Instantiate(item.gameObject);
        guidanceToolObj.transform.SetParent(CRScaleCanvas.Canvas, false);
        guidanceToolObj.transform.position = item.transform.position;
        GameItem obj = guidanceToolObj.transform.Find("Panel").GetComponent<GameItem>();
        obj.guidClicked = () =>
        {
            // Cleared first so a second tap does not run the teardown again.
            obj.guidClicked = null;
            Destroy(blackPanel);
            Destroy(guidanceToolObj);
            item.transform.Find("Panel").GetComponent<GameItem>().ButtonDown();
        };
        GameObject fingerAni = guidanceToolObj.transform.Find("Panel/finger").gameObject;
        fingerAni.SetActive(true);
        TaskMapLogic.Current.ShowObjAni(fingerAni);
    }

	public void BackPreScene() {
	    // Marks the chest guide finished and brings back background music before the async load of
	    // the TaskMap scene.
	    UITaskPetChest.Current.SetGuideIsFinished(true);
	    SaSFX.Current.PlayButtonSound();
        SaSFX.Current.PlayBGM();
        SaLoadingTransition.GetInstance().TransitionSceneAsync("TaskMap", SaLoadingTransition.TransitionType.LoadingAnimation, null, null);
    }

	/// <summary>
	/// Lifts the input blocker at once, or 0.6 s later if a category slide just ran.
	/// </summary>
	private void DisButtonClose() {
	    if (isMove == true)
	    {
	        isMove = false;
            StartCoroutine(TableMove());
        }
        else
        {
            DisabliedButton.SetActive(false);
        }
	}

    IEnumerator TableMove() {
        yield return new WaitForSeconds(0.6f);
        DisabliedButton.SetActive(false);
    }
    
    private void UseItemAni()
    {
        maskPanel.gameObject.SetActive(true);
        // Half the mask height minus the bar height. With mask 1920 and bar 200 this gives 760, so
        // the bars stop at 765 and -765 and cover the screen's top and bottom strips.
        float tempY = maskPanel.GetComponent<RectTransform>().rect.height / 2 - topBlack.GetComponent<RectTransform>().rect.height;

        var itt = topBlack.GetComponent <ItweenUI>();
        itt.PostionYChange(topBlack.transform.localPosition.y, tempY  + 5, "easeInOutSine", 0.3f, 0.5f, "time");

        itt = bottomBlack.GetComponent<ItweenUI>();
        itt.PostionYChange(bottomBlack.transform.localPosition.y, -tempY  - 5 , "easeInOutSine", 0.3f, 0.5f, "time");

        // The top UI slides up by topMoveHeight and the right UI slides out by rightMoveWidth.
        itt = topUiMove.GetComponent<ItweenUI>();
        itt.PostionYChange(0f, topMoveHeight, "easeInOutSine", 0.5f, 0f, "time");

        itt = rightUiMove.GetComponent<ItweenUI>();
        itt.PostionXChange(0f, rightMoveWidth, "easeInOutSine", 0.5f, 0f, "time");


        TableMove tMove = table.GetComponent<TableMove>();
        tMove.TableMoveDown(string.Empty);
        // The skip button appears 0.6 s after the use starts.
        Invoke("ShowSkipButton", 0.6f);
    }

    /// <summary>
    /// Reverses UseItemAni. The side UI slides back, and the bars return to plus and minus half the
    /// mask height, just outside the visible area.
    /// </summary>
    private void UseItemEnd()
    {
        skipButton.SetActive(false);
        var itemvt = topUiMove.transform.localPosition;
        var itt = topUiMove.GetComponent<ItweenUI>();
        itt.PostionYChange(itemvt.y, 0f, "easeInOutSine", 0.5f, 0.3f, "time");

        var itemht = rightUiMove.transform.localPosition;
        itt = rightUiMove.GetComponent<ItweenUI>();
        itt.PostionXChange(itemht.x, 0f, "easeInOutSine", 0.5f, 0.3f, "time");


        float tempY = maskPanel.GetComponent<RectTransform>().rect.height / 2;
        itt = topBlack.GetComponent<ItweenUI>();
        itt.PostionYChange(topBlack.transform.localPosition.y, tempY, "easeInOutSine", 0.3f, 0, "time");

        itt = bottomBlack.GetComponent<ItweenUI>();
        itt.PostionYChange(bottomBlack.transform.localPosition.y, -tempY, "easeInOutSine", 0.3f, 0f, "time");
        StartCoroutine(WaitTable());
    }

    /// <summary>
    /// Runs 0.3 s after UseItemEnd, once the bars are out. It blocks input again until AniWait
    /// finishes and calls DisButtonClose.
    /// </summary>
    IEnumerator WaitTable() {
        yield return new WaitForSeconds(0.3f);
        DisabliedButton.SetActive(true);
        maskPanel.gameObject.SetActive(false);
        TableMove tMove = table.GetComponent<TableMove>();
        tMove.TableMoveUp(string.Empty);
    }

    private void ShowSkipButton() {
        // Lifts the blocker that UseItem set, so the skip button can be tapped.
        DisabliedButton.SetActive(false);
        skipButton.SetActive(true);
        var anim = skipButton.transform.GetChild(0).GetComponent<Animator>();
        anim.SetBool("IsRun", true);
    }

    void RefreshPetPrizesInfo()
    {

        if (UITaskPetPrizes.HasPetPrizes())
        {


            // Step 1 shows a countdown and step 3 shows the localised "Open"; other steps leave
            // the text unchanged.
            if (UITaskPetPrizes.Current.GetTaskStep() == 1)
            {
                float countDown = UITaskPetPrizes.Current.GetCountDown();


                // s holds hours, m minutes and sm seconds. For 3725 s: 3725/3600 = 1, giving "01";
                // 125/60 = 2, giving "02"; 125%60 = 5, giving "05"; the text is "01:02:05".
                var s = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600);
                var m = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) / 60);
                var sm = string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) % 60);

                petTimeText.text = s + ":" + m + ":" + sm;
            }
            else if (UITaskPetPrizes.Current.GetTaskStep() == 3)
            {
                petTimeText.text = ScriptLocalization.Get("Open");
            }
        }
        else
        {
            petTimeText.text = "--:--:--";
        }
    }

    /// <summary>
    /// Slides the right UI out while the prizes panel is open; the panel's callback OnClickCall
    /// slides it back after 0.3 s.
    /// </summary>
    public void ShowPetPrizes()
    {
		SaSFX.Current.PlayButtonSound();
		SaUIMgr.Current.ShowPetPrizesPanel(OnClickCall);
        var itt = rightUiMove.GetComponent<ItweenUI>();
        itt.PostionXChange(0f, rightMoveWidth, "easeInOutSine", 0.5f, 0f, "time");

    }

    void OnClickCall()
    {
        var itemht = rightUiMove.transform.localPosition;
        var itt = rightUiMove.GetComponent<ItweenUI>();
        itt.PostionXChange(itemht.x, 0f, "easeInOutSine", 0.5f, 0.3f, "time");
    }
}
