/*
 * Drives one level button on a map. ButtonSetDate copies position and progress from a MapButton
 * and UserMapButtonData, sizes the number label by digit count and lights the earned stars. It
 * then hands off to SetButtonType, which picks the interactable flag, label, star panel and sprite
 * state. changeButtonState is the single place that swaps the sprite and the crown. Pooled extras
 * (gold box, friend icon) come from a MapObjectPool and go back through SetJinGuiDis and
 * SetFriendIconDis. WhereaBouts flies a crown to the collect-crowns button; its landing leads
 * through CrownFlyOver and a slider tween to the stored endCall.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskButtonSet : MonoBehaviour
{
    /// <summary>
    /// Set by WhereaBouts and invoked by FillCall once the slider tween completes; a second flight
    /// started before the first ends replaces it.
    /// </summary>
    private CrownFlyEndCallBack endCall;
    private CrownFlyEndCallBack collectFlyEndCall;

    public delegate void CrownClick();

    /// <summary>
    /// Cast to int to index m_spriteButtonStates, so the order matters: LOCK=0, NORMAL=1, PASS=2,
    /// PASS_PERFECT=3, and the array needs four sprites.
    /// </summary>
    private enum eMapButtonState
    {
        LOCK,
        NORMAL,
        PASS,
        PASS_PERFECT,
    }

    public CrownClick crownChanege;

    public int buttonId;
    public int difficulty;
    public GameObject buttonText;
    public int taskId;
    [HideInInspector]
    public bool hasGold;
    public int star;
    public int lastStar;
    [HideInInspector]
    public int addStar;
    [HideInInspector]
    public int toolId;
    public int curLevel;
    public int unlocklevel;

    public GameObject friendHeadIcon;
    public UIWebImage avatars;
    public GameObject starPanel;

    public GameObject[] stars;
    private float[] flyX;

    [HideInInspector]
    public GameObject playerIcon;
    public GameObject CrownFlyPrefabs;
    private GameObject crown;

    public GameObject tool;
    public GameObject toolButton;

    public GameObject jingui;

    /// <summary>
    /// Decides whether the star panel shows for Lock and Select buttons, and whether a friend icon
    /// is placed when no avatar link exists.
    /// </summary>
    public bool IsUnlock;

    [HideInInspector]
    public GameObject tipText;

    [HideInInspector]
    public MapButton buttonInfo;

    [SerializeField]
    private Sprite[] m_spriteButtonStates;

    [SerializeField]
    private GameObject m_spriteCrown;
    public GameObject m_spriteImageButton;

    void Start()
    {
    }
    /// <summary>
    /// Fields are copied before SetButtonType runs because its Unlock branch reads hasGold and the
    /// other branches read IsUnlock.
    /// </summary>
    public void ButtonSetDate(MapButton button, UserMapButtonData userData, bool isUnLock = false)
    {
        this.buttonInfo = button;
        this.buttonId = button.buttonId;
        this.taskId = button.taskId;
        this.star = userData.stars;
        this.lastStar = userData.lastStar;
        this.addStar = userData.addStar;
        this.hasGold = userData.hasGold;
        this.difficulty = userData.difficulty;
        IsUnlock = isUnLock;
        this.transform.localPosition = new Vector3(button.x, button.y, 0);
        this.transform.localScale = new Vector3(0.81f, 0.81f, 0.81f);

        // Label scale by digit count: 1234/1000=1 gives 0.3, 250 gives 0.5, 42 gives 0.8; single
        // digits match no branch and keep the existing scale. The label text is taskId, but the
        // scale follows buttonId.
        if (buttonId / 1000 > 0)
        {
            buttonText.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        }
        else if (buttonId / 100 > 0)
        {
            buttonText.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        }
        else if (buttonId / 10 > 0)
        {
            buttonText.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        }
        buttonText.GetComponent<ArtText>().text = "" + button.taskId;

        // Iterates over starPanel's children but indexes stars, so stars needs at least childCount
        // entries. With star=2 and three children, the first two are shown and the third is
        // hidden.
        for (int i = 0; i != starPanel.transform.childCount; i++)
        {
            if (i < star)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }

        SetButtonType(userData.type);
    }

    /// <summary>
    /// Same effect as the Select branch of SetButtonType, except starPanel visibility is left
    /// unchanged.
    /// </summary>
    public void SetButtonUnlock()
    {
        gameObject.GetComponent<Button>().interactable = true;
        changeButtonState(eMapButtonState.NORMAL);
        buttonText.gameObject.SetActive(true);
    }

	void AlphaChage(float t)
	{
	}
    /// <summary>
    /// A null taskBox does nothing and leaves jingui unchanged.
    /// </summary>
    public void SetGoldBox(GameObject taskBox, int index, bool isPlay)
    {
        if (taskBox != null)
        {
            jingui = taskBox;
            // index % 3 picks one of three looping jump animations, e.g. index 4 gives 1, which is
            // "animation_jump_lv".
            int num = index % 3;
            var taskSpine = taskBox.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;

            taskBox.GetComponent<Button>().onClick.AddListener(this.OnClickBox);
            if (num == 0)
            {
                taskSpine.SetAnimation(0, "animation_jump", true);
            }
            else if (num == 1)
            {
                taskSpine.SetAnimation(0, "animation_jump_lv", true);
            }
            else
            {
                taskSpine.SetAnimation(0, "animation_jump_zi", true);
            }
            // isPlay false freezes the animation in place with TimeScale 0 instead of stopping it.
            if (!isPlay)
            {
                taskSpine.TimeScale = 0;
            }
            else
            {
                taskSpine.TimeScale = 1f;
            }
        }
    }

    /// <summary>
    /// Returns the box to the pool and nulls the field, so a repeat call does nothing.
    /// </summary>
    public void SetJinGuiDis(MapObjectPool pool)
    {
        if (jingui != null)
        {
            pool.PutTaskBoxObj(jingui);
            jingui = null;
        }
    }

    public void SetFriendIconDis(MapObjectPool pool)
    {
        if (friendHeadIcon != null)
        {
            pool.PutFriendIconObj(friendHeadIcon);
            friendHeadIcon = null;
        }
    }

    /// <summary>
    /// Lock disables the button and hides its label; Unlock means passed and shows the crown sprite
    /// when hasGold; Select is the playable normal state. Any other value changes nothing.
    /// </summary>
    public void SetButtonType(MapButtonType type)
    {
        if (type == MapButtonType.Lock)
        {
            changeButtonState(eMapButtonState.LOCK);
            gameObject.GetComponent<Button>().interactable = false;
            buttonText.gameObject.SetActive(false);
            if (IsUnlock)
            {
                starPanel.SetActive(true);
            }
            else
            {
                starPanel.SetActive(false);
            }
        }
        else if (type == MapButtonType.Unlock)
        {
            gameObject.GetComponent<Button>().interactable = true;
            buttonText.gameObject.SetActive(true);

            starPanel.SetActive(true);

            if (hasGold)
            {
                changeButtonState(eMapButtonState.PASS_PERFECT);
            }
            else
            {
                changeButtonState(eMapButtonState.PASS);
            }
        }
        else if (type == MapButtonType.Select)
        {
            gameObject.GetComponent<Button>().interactable = true;
            changeButtonState(eMapButtonState.NORMAL);
            buttonText.gameObject.SetActive(true);
            if (IsUnlock)
            {
                starPanel.SetActive(true);
            }
            else
            {
                starPanel.SetActive(false);
            }
        }
    }

    public void CloseTool()
    {
        tool.gameObject.SetActive(false);
    }

    /// <summary>
    /// name is passed to ChangeSkin before the looping balloon animation starts.
    /// </summary>
    public void OpenTool(string name)
    {
        tool.gameObject.SetActive(true);
        var taskSpine = tool.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState;
        var change = tool.GetComponent<ChangeSkin>();
        change.change(name);
        taskSpine.SetAnimation(0, "animation_balloon_normal", true);
    }

    public void SetCrownState(bool isCrown)
    {
        if (isCrown)
        {
            changeButtonState(eMapButtonState.PASS_PERFECT);
        }
        else
        {
            changeButtonState(eMapButtonState.PASS);
        }
        starPanel.gameObject.SetActive(true);
    }

    public void OnClickForMapButtonCall()
    {
        // Broadcasts the click with taskId, not buttonId.
        Ixberex.EventSystem.S.Send(eUILevelMapMessage.CLICK_LEVEL, taskId);
    }
    /// <summary>
    /// Looks up an avatar link for taskId in this order: friends, moving robots, fixed robots. Null
    /// dictionaries are skipped, and the first hit wins.
    /// </summary>
    public void ShowFriendHeadIcon(Dictionary<int, string> fbFriendsIcon,Dictionary<int,string> fixedRobotIcon, Dictionary<int, string> movingRobotIcon, MapObjectPool pool)
    {
        string link = null;
        if (fbFriendsIcon != null && fbFriendsIcon.ContainsKey(taskId))
        {
            link = fbFriendsIcon[taskId];
        }
        else if(movingRobotIcon != null && movingRobotIcon.ContainsKey(taskId))
        {
            link = movingRobotIcon[taskId];
        }else if(fixedRobotIcon != null && fixedRobotIcon.ContainsKey(taskId))
        {
            link = fixedRobotIcon[taskId];
        }
        if (link != null)
        {
            // An icon already held is reused; otherwise one is borrowed from the pool and parented
            // to the shared friend-icon layer.
            if (friendHeadIcon == null)
            {
                //摘花生ICON移动到TASKMAP UIPanel进行显示   
                friendHeadIcon = pool.GetFriendIconObj();
                friendHeadIcon.transform.SetParent(TaskMapPanel.Current.GetFriendIconLayer().transform, false);
            }
            friendHeadIcon.transform.localScale = new Vector3(1, 1, 1);
			// The icon sits at the button's anchored position offset by (+80, -50), e.g. a button
			// at (200, 300) gives (280, 250).
			friendHeadIcon.GetComponent<RectTransform>().anchoredPosition = new Vector3(GetComponent<RectTransform>().anchoredPosition.x+80,GetComponent<RectTransform>().anchoredPosition.y-50,0);
            FriendIconSet set = friendHeadIcon.GetComponent<FriendIconSet>();
            set.FriendIconPicSet(link);
        }
        else
        {
            // With no link, an unlocked button still gets a placed icon but no picture is set. On
            // a locked button any icon already held is left where it is.
            if (IsUnlock)
            {
                if (friendHeadIcon == null)
                {
                    friendHeadIcon = pool.GetFriendIconObj();
                    friendHeadIcon.transform.SetParent(TaskMapPanel.Current.GetFriendIconLayer().transform, false);
                }
                friendHeadIcon.transform.localScale = new Vector3(1, 1, 1);
                friendHeadIcon.GetComponent<RectTransform>().anchoredPosition = new Vector3(GetComponent<RectTransform>().anchoredPosition.x+80,GetComponent<RectTransform>().anchoredPosition.y-50,0);
            }
        }
    }

    /// <summary>
    /// Plays the player jump, switches to the crown sprite and then runs callback synchronously.
    /// </summary>
    public void SetButtonChangeToGoldKing(CrownClick callback)
    {
        var taskSpine = playerIcon.GetComponent<PlayerMoveAni>();
        taskSpine.PlayerJumpAni();
        changeButtonState(eMapButtonState.PASS_PERFECT);
        if (callback != null) callback();
    }

    /// <summary>
    /// Does nothing, and stores no endCall, when there is no current collect-crowns button.
    /// </summary>
    public void WhereaBouts(CrownFlyEndCallBack callback)
    {
        GameObject taskTarget = UITaskCollectCrowns.Current.currentTaskButton;
        if (taskTarget != null)
        {
            crown = Instantiate(CrownFlyPrefabs);
            // Parenting to this button first places the crown 68 units above it. Reparenting to
            // the canvas with worldPositionStays keeps that spot and expresses p0 in canvas space.
            crown.transform.SetParent(this.transform, false);
            crown.transform.localPosition = new Vector3(0, 68, 0);
            crown.transform.SetParent(CRScaleCanvas.Canvas, true);
            UITaskCollectCrownsButton uICrown = taskTarget.GetComponent<UITaskCollectCrownsButton>();
            CrownFly crownFly = crown.transform.GetComponent<CrownFly>();
            crownFly.p0 = crown.transform.localPosition;
            GameObject obj = uICrown.iconObj;
            GameObject cur = obj.transform.parent.gameObject;
            // The icon is moved to the canvas only long enough to read its position in canvas
            // coordinates, then returned to its own parent with its world position kept.
            obj.transform.SetParent(CRScaleCanvas.Canvas, true);
            Vector3 par3 = obj.transform.localPosition;
            obj.transform.SetParent(cur.transform, true);

            crownFly.p3 = new Vector3(par3.x, par3.y, par3.z);
            // The middle points are offset left of the start by 50 and of the target by 100, with
            // z set to 0.
            crownFly.p1 = new Vector3(crownFly.p0.x - 50, crownFly.p0.y, 0);
            crownFly.p2 = new Vector3(crownFly.p3.x - 100, crownFly.p3.y, 0);            
            crownFly.flyEndCall = new CrownFlyEndCallBack(CrownFlyOver);
            endCall = callback;
            crownFly.CrownFlyAni();
        }
    }

    /// <summary>
    /// Runs when CrownFly reports arrival. It refreshes the "remainder/target" text, e.g. "7/10",
    /// and picks the background animation: "animation_18_1" once remainder reaches the target,
    /// "animation_18_2" otherwise.
    /// </summary>
    void CrownFlyOver()
    {
        UITaskCollectCrowns.Current.currentTaskButton.GetComponent<UITaskCollectCrownsButton>().IconJump();
        UITaskCollectCrowns.Current.currentTaskButton.GetComponent<UITaskCollectCrownsButton>().fillText.GetComponent<Text>().text =
            UITaskCollectCrowns.GetRemainderCrowns() + "/" + UITaskCollectCrowns.GetCrownTarget();
        var uiSet = UITaskCollectCrowns.Current.currentTaskButton.GetComponent<UITaskCollectCrownsButton>();
        if (UITaskCollectCrowns.GetRemainderCrowns() >= UITaskCollectCrowns.GetCrownTarget())
        {
            uiSet.BgAnimation.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_18_1", true);
        }
        else
        {
            uiSet.BgAnimation.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_18_2", true);
        }
        uiSet.RefreshOpenTintText(UITaskCollectCrowns.GetRemainderCrowns());

        UnityEngine.GameObject fill = UITaskCollectCrowns.Current.currentTaskButton.GetComponent<UITaskCollectCrownsButton>().fill;
        float from = fill.GetComponent<Slider>().value;
        // Slider target is remainder/target, e.g. 7/10 = 0.7, tweened from the slider's current
        // value.
        float to = (float)(UITaskCollectCrowns.GetRemainderCrowns()*1f / UITaskCollectCrowns.GetCrownTarget());

        // iTween calls FillImageFill and FillCallBack on this gameObject by name through
        // SendMessage, so those method names must match the strings. The tween starts after 0.3 s
        // and runs for 0.5 s.
        iTween.ValueTo(fill, iTween.Hash("from", from, "to", to, "time", 0.5f, "delay", 0.3f
            , "onupdate", "FillImageFill"
            , "onupdatetarget", this.gameObject
			,"oncompletetarget",this.gameObject
            , "oncomplete", "FillCallBack"
            ));
    }

    /// <summary>
    /// Receives each tweened value and writes it to the slider.
    /// </summary>
    void FillImageFill(float t)
    {
        GameObject fill = UITaskCollectCrowns.Current.currentTaskButton.GetComponent<UITaskCollectCrownsButton>().fill;
        fill.GetComponent<Slider>().value = t;
    }
    void FillCallBack()
    {
        // Schedules FillCall through Invoke by name instead of calling endCall directly from the
        // tween's completion.
        Invoke("FillCall", 0f);
    }
    void FillCall()
    {
        if (endCall != null) endCall();
    }
    public void ShowItemBalloon()
    {
        // Invoke looks up ShowOver by name after 3 seconds.
        Invoke("ShowOver", 3f);
    }

    void ShowOver()
    {
    }

    public void BreakItemBallloon(Callback callback)
    {
        Invoke("ShowOver", 3f);
    }
    void BreakOver()
    {
    }

    /// <summary>
    /// The tool button stays disabled until UnlockItemTips runs hideCallBack, which re-enables it.
    /// </summary>
    public void OnClickTool()
    {
        toolButton.GetComponent<Button>().interactable = false;

        BrLevelData data = BridgeMgr.Instance.UIBridgeImp.GetLevelData(buttonId);
        GameItemModel tool = UIDatasMgr.GetInstance().GetGameItemById(data.tool);

        // The tip is shown only when the level has a tool, formatted with the tool's localized
        // name and the level id.
        if (data.tool != 0)
        {
            string str = I2.Loc.ScriptLocalization.Get("Tool" + tool.id);
            string tipsStr = string.Format(I2.Loc.ScriptLocalization.Get("Unlock at level"), str, data.levelId);
            tipText.GetComponent<UnlockItemTips>().ShowTips(tipsStr);
        }

        tipText.GetComponent<UnlockItemTips>().hideCallBack = () =>
         {
             toolButton.GetComponent<Button>().interactable = true;
         };
    }

    public void OnClickBox()
    {
        // The localized template is filled with buttonId.
        string ShowTipsStr = I2.Loc.ScriptLocalization.Get("Get the mysterious gift at level");
        ShowTipsStr = string.Format(ShowTipsStr, buttonId);
        tipText.GetComponent<UnlockItemTips>().ShowTips(ShowTipsStr);
    }

    /// <summary>
    /// The crown is shown only for PASS_PERFECT. SetNativeSize resizes the image to each state's
    /// sprite.
    /// </summary>
    void changeButtonState(eMapButtonState eNextState)
    {
        if (eNextState == eMapButtonState.PASS_PERFECT)
        {
            m_spriteCrown.SetActive(true);
        }
        else
        {
            m_spriteCrown.SetActive(false);
        }
        m_spriteImageButton.GetComponent<Image>().sprite = m_spriteButtonStates[(int)eNextState];
        m_spriteImageButton.GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// Squashes to y 0.6 in 0.03 s, then after 0.05 s stretches to 1.3 and moves local y to -10
    /// over 0.15 s.
    /// </summary>
    public void ButtonChanggeAni()
    {
        iTween.ScaleTo(m_spriteImageButton, iTween.Hash("y", .6f, "time", 0.03f, "easeType", "linearTween"));
        iTween.ScaleTo(m_spriteImageButton, iTween.Hash("y", 1.3f, "time", 0.15f, "easeType", "linearTween"
            , "delay", 0.05f));
        iTween.MoveTo(m_spriteImageButton, iTween.Hash("y", -10, "time", 0.15f, "easeType", "linearTween"
            , "delay", 0.05f, "islocal", true));
    }
}
