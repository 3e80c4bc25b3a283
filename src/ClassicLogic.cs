/*
 * Drives the classic-mode hall screen. It tracks which of two modes (Time, Drop) is selected, a
 * separate leaderboard period for each mode, and each mode's task step, and it pushes those values
 * into the title and rank panels before asking them to redraw. Toggle clicks, step-change events
 * and countdown events all end in RefreshUI and RefreshTime. HallItemStart subscribes to the two
 * task singletons' events and OnDestroy removes them, so step events only reach this object
 * between those two calls. Reaching step 3 opens a reward panel whose callback credits coins and
 * marks bonus slots collected, and StartGame uses the current step to choose between showing a
 * tip, sending an enter request or loading the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG;
using DG.Tweening;

/// <summary>
/// Implements HallItemDelegate so the hall can identify it as "Classic" and start it through
/// HallItemStart.
/// </summary>
public class ClassicLogic : MonoBehaviour, HallItemDelegate {
    /// <summary>
    /// Indexed by mode: entry 0 is handed to the panels for Time and entry 1 for Drop, so it needs
    /// at least two elements.
    /// </summary>
    public ClassicModelRes[] modelRes;
    public GameObject woodBg;
    public GameObject uiContent;
    /// <summary>
    /// Toggle order matters: index 0 means Time and 1 means Drop, matching the modelRes indices.
    /// </summary>
    public Toggle[] classicModeToggles;
    /// <summary>
    /// Indices 0, 1 and 2 map to the Day, Week and Month periods.
    /// </summary>
    public Toggle[] rankModeToggles;

    public ClassicTitlePanel titlePanel;
    public ClassicRankPanel rankPanel;
    public GameObject rewardPanel;
    public GameObject playBtn;

    public Text tipsText;

    /// <summary>
    /// 经典TAB
    /// </summary>
    public GameObject classicTab;

    /// <summary>
    /// Shown only while neither task reports its daily play as finished; this is rechecked on Start
    /// and on each step change.
    /// </summary>
    public GameObject dailyPlayNoticeObj;

    /// <summary>
    /// Last steps reported by each task; StartGame reads these cached values instead of asking the
    /// tasks.
    /// </summary>
    private int currentTimeStep = 0;
    private int currentDropStep = 0;

    /// <summary>
    /// Set when either task reaches step 3 and the reward panel has been opened. Both modes share
    /// it, and the next non-3 step clears it, so only one panel opens while steps stay at 3.
    /// </summary>
    private bool isBonusTime = false;

    private SaClassicModel currentClassicMode = SaClassicModel.Time;

    /// <summary>
    /// Each mode remembers its own leaderboard period, so switching mode restores the period last
    /// chosen for it; Start resets both to Day.
    /// </summary>
    private SaRankPeriod currentTimeRankPeriod = SaRankPeriod.Day;
    private SaRankPeriod currentDropRankPeriod = SaRankPeriod.Day;

    /// <summary>
    /// Blocks a second enter request while one is pending; only a failed request clears it.
    /// </summary>
    private bool isEnteringClassic;

    /// <summary>
    /// On devices that DDJni reports as iPhone X, moves the top edge of the background and the tab
    /// down by the safe area's top inset; for example, a yMin of 44 lowers offsetMax.y by 44.
    /// </summary>
    void Awake() {
        if (DDJni.IsIphoneX()) {
            Rect safetyArea = DDJni.GetSafetyArea(true);
            int offsetOfTop = (int)safetyArea.yMin;

            RectTransform bg = woodBg.GetComponent<RectTransform>();
            if (null != bg) {
                bg.offsetMax = new Vector2(bg.offsetMax.x, bg.offsetMax.y - offsetOfTop);
            }

            bg = classicTab.GetComponent<RectTransform>();
            if (null != bg) {
                bg.offsetMax = new Vector2(bg.offsetMax.x, bg.offsetMax.y - offsetOfTop);
            }
        }
    }


    // Use this for initialization
    void Start () {
        // The mode comes from saved user data, but periods are not saved and always start at Day.
        currentClassicMode = UIUserDatasMgr.GetInstance ().GetCurrentClassicMode ();

        currentTimeRankPeriod = SaRankPeriod.Day;
        currentDropRankPeriod = SaRankPeriod.Day;

        currentTimeStep = UITaskClassicTime.Current.GetTaskStep();
        currentDropStep = UITaskClassicCollectDrops.Current.GetTaskStep();

        UIUserDatasMgr.GetInstance ().SetCurrentClassicMode (currentClassicMode);

        int activeIndex = 0;
        SaRankPeriod rankPeriod = SaRankPeriod.Day;
        int classicStep = 0;

        // Picks the panel inputs for the saved mode. If the mode is neither Time nor Drop, the
        // defaults apply: index 0, Day and step 0.
        if(currentClassicMode == SaClassicModel.Time) {
            activeIndex = 0;
            rankPeriod = currentTimeRankPeriod;
            classicStep = currentTimeStep;
        }

        if(currentClassicMode == SaClassicModel.Drop) {
            activeIndex = 1;
            rankPeriod = currentDropRankPeriod;
            classicStep = currentDropStep;
        }

        // Both panels must get their settings before RefreshUI, because RefreshUI calls their own
        // refresh methods.
        rankPanel.ModelRes = modelRes[activeIndex];
        rankPanel.classicModel = currentClassicMode;
        rankPanel.rankPeriod = rankPeriod;
        rankPanel.classicStep = classicStep;

        titlePanel.modelRes = modelRes[activeIndex];
        titlePanel.currentClassicMode = currentClassicMode;
        titlePanel.currentRankPeriod = rankPeriod;
        titlePanel.classicStep = classicStep;

        RefreshUI();
        RefreshTime();

        if (UITaskClassicTime.Current.GetDailyPlayIsFinished() || UITaskClassicCollectDrops.Current.GetDailyPlayIsFinished()) {
            dailyPlayNoticeObj.SetActive(false);
        } else {
            dailyPlayNoticeObj.SetActive(true);
        }
    }

    /// <summary>
    /// Removes the handlers added in HallItemStart so the task singletons stop calling into a
    /// destroyed object; SaActivityMgr is null-checked because it may not exist at this point.
    /// </summary>
    void OnDestroy() {
        UITaskClassicTime.Current.eventRefreshCountDown -= RefreshTime;
        UITaskClassicTime.Current.eventChangeStep -= TimeChangeStep;

        UITaskClassicCollectDrops.Current.eventRefreshCountDown -= RefreshTime;
        UITaskClassicCollectDrops.Current.eventChangeStep -= DropChangeStep;

        if (SaActivityMgr.Instance != null) {
            SaActivityMgr.Instance.eventEnterClassic -= OnEnterClassicFinished;
        }
    }

    /// <summary>
    /// Receives false for the toggle being switched off, which is ignored. The index of the toggle
    /// that is on decides the mode, and picking the mode that is already current does nothing.
    /// </summary>
    public void ClassicModeToggleClick(bool toggle) {
        if(!toggle) {
            return;
        }

        int activeIndex = 0;

        // Takes the first toggle that is on; if none is on, index 0 (Time) is used.
        for(int i = 0; i < classicModeToggles.Length; i++){
            if(classicModeToggles[i].isOn) {
                activeIndex = i;
                break;
            }
        }

        SaClassicModel model = SaClassicModel.Time;
        if(activeIndex == 0) {
            model = SaClassicModel.Time;
        }

        if(activeIndex == 1) {
            model = SaClassicModel.Drop;
        }

        if(model == currentClassicMode) {
            return;
        }

        currentClassicMode = model;
        UIUserDatasMgr.GetInstance().SetCurrentClassicMode (currentClassicMode);

        SaRankPeriod rankPeriod = SaRankPeriod.Day;
        int classicStep = 0;

        // Unlike Start, a switch also sets the play mode, and it reads the step fresh from the
        // task instead of using the cached value.
        if (model == SaClassicModel.Time) {
            UIUserDatasMgr.GetInstance().SetPlayMode(BrPlayModel.TimeScore);
            rankPeriod = currentTimeRankPeriod;
            classicStep = UITaskClassicTime.Current.GetTaskStep();
        } else if (model == SaClassicModel.Drop) {
            UIUserDatasMgr.GetInstance().SetPlayMode(BrPlayModel.DropCollect);
            rankPeriod = currentDropRankPeriod;
            classicStep = UITaskClassicCollectDrops.Current.GetTaskStep();
        }

        rankPanel.ModelRes = modelRes [activeIndex];
        rankPanel.classicModel = currentClassicMode;
        rankPanel.rankPeriod = rankPeriod;
        rankPanel.classicStep = classicStep;

        titlePanel.modelRes = modelRes[activeIndex];
        titlePanel.currentClassicMode = currentClassicMode;
        titlePanel.currentRankPeriod = rankPeriod;
        titlePanel.classicStep = classicStep;

        RefreshUI ();
        RefreshTime();
    }

	/// <summary>
	/// Follows the same pattern as the mode toggle: it ignores the off event, maps the toggle index
	/// to a period, and returns if the current mode already has that period.
	/// </summary>
	public void RankModeToggleClick(bool toggle) {
        if(!toggle) {
            return;
        }

        int activeIndex = 0;

        for(int i = 0; i < rankModeToggles.Length; i++){
			if(rankModeToggles[i].isOn) {
                activeIndex = i;
                break;
            }
        }

		SaRankPeriod rankPeriod = SaRankPeriod.Day;

        if(activeIndex == 0) {
            rankPeriod = SaRankPeriod.Day;
        }

        if(activeIndex == 1) {
            rankPeriod = SaRankPeriod.Week;
        }

        if(activeIndex == 2) {
            rankPeriod = SaRankPeriod.Month;
        }

        // Only the current mode's period changes; the other mode keeps its own.
        if (SaClassicModel.Time == currentClassicMode) {
            if (rankPeriod == currentTimeRankPeriod) {
                return;
            }
            currentTimeRankPeriod = rankPeriod;
        }

        if (SaClassicModel.Drop == currentClassicMode) {
            if (rankPeriod == currentDropRankPeriod) {
                return;
            }
            currentDropRankPeriod = rankPeriod;
        }

		rankPanel.rankPeriod = rankPeriod;
        titlePanel.currentRankPeriod = rankPeriod;

        RefreshUI();
        RefreshTime();
    }

    /// <summary>
    /// Derives the toggle indices from the stored state and turns the matching toggles on, so the
    /// UI follows state that was set elsewhere; for example, Drop with Week turns on mode toggle 1
    /// and period toggle 1.
    /// </summary>
    void RefreshUI() {
        int classicModeIndex = 0;
        SaRankPeriod rankPeriod = SaRankPeriod.Day;

        int classicStep = 0;

        if(currentClassicMode == SaClassicModel.Time) {
            classicModeIndex = 0;
            rankPeriod = currentTimeRankPeriod;

            classicStep = UITaskClassicTime.Current.GetTaskStep();
        }

        if(currentClassicMode == SaClassicModel.Drop) {
            classicModeIndex = 1;
            rankPeriod = currentDropRankPeriod;

            classicStep = UITaskClassicCollectDrops.Current.GetTaskStep();
        }

        int rankPeriodIndex = 0;
        if (rankPeriod == SaRankPeriod.Day) {
            rankPeriodIndex = 0;
        }

        if (rankPeriod == SaRankPeriod.Week) {
            rankPeriodIndex = 1;
        }

        if (rankPeriod == SaRankPeriod.Month) {
            rankPeriodIndex = 2;
        }

        classicModeToggles[classicModeIndex].isOn = true;
        rankModeToggles[rankPeriodIndex].isOn = true;

        titlePanel.RefreshUI();
        rankPanel.RefreshUI(true);

        // The play button is hidden while the current mode's step is 3, the same step that
        // triggers the reward panel.
        playBtn.SetActive(classicStep != 3);
    }

    void RefreshTime() {
        titlePanel.RefreshTime();
        rankPanel.RefreshTime();

    }

    /// <summary>
    /// Handles the Time task's step event. It always caches the step, but it redraws the panels
    /// only when Time is the mode on screen.
    /// </summary>
    void TimeChangeStep(int step) {
        currentTimeStep = step;

        if(currentClassicMode == SaClassicModel.Time) {
            titlePanel.currentClassicMode = SaClassicModel.Time;
            titlePanel.classicStep = step;

            rankPanel.classicModel = SaClassicModel.Time;
            rankPanel.classicStep = step;

            RefreshUI();
            RefreshTime();
        }
        
        // Step 3 opens the reward panel once; later step-3 events return here until a different
        // step clears isBonusTime.
        if (step == 3) {
            if (isBonusTime) {
                return;
            }
            isBonusTime = true;
            StartProcessBonus ();
        } else {
            isBonusTime = false;
        }

        if (UITaskClassicTime.Current.GetDailyPlayIsFinished() || UITaskClassicCollectDrops.Current.GetDailyPlayIsFinished()) {
            dailyPlayNoticeObj.SetActive(false);
        } else {
            dailyPlayNoticeObj.SetActive(true);
        }
    }

    /// <summary>
    /// Mirrors TimeChangeStep for the Drop task; the two handlers share isBonusTime.
    /// </summary>
    void DropChangeStep(int step) {
        currentDropStep = step;

        if(currentClassicMode == SaClassicModel.Drop) {
            titlePanel.currentClassicMode = SaClassicModel.Drop;
            titlePanel.classicStep = step;

            rankPanel.classicModel = SaClassicModel.Drop;
            rankPanel.classicStep = step;

            RefreshUI();
            RefreshTime();
        }

        if (step == 3) {
            if (isBonusTime) {
                return;
            }
            isBonusTime = true;
            StartProcessBonus ();
        }  else {
            isBonusTime = false;
        }

        if (UITaskClassicTime.Current.GetDailyPlayIsFinished() || UITaskClassicCollectDrops.Current.GetDailyPlayIsFinished()) {
            dailyPlayNoticeObj.SetActive(false);
        } else {
            dailyPlayNoticeObj.SetActive(true);
        }
    }


    /// <summary>
    /// Gathers, for each mode, the bonus slots whose remaining count is 0, stores them as periods,
    /// and opens the reward panel with them. A mode with no such slot is left out of the
    /// dictionary, and the panel still opens when both modes are missing.
    /// </summary>
    void StartProcessBonus () {
        Dictionary<SaClassicModel, List<SaRankPeriod>> rewardInfo = new Dictionary<SaClassicModel, List<SaRankPeriod>> ();
        List<SaRankPeriod> rankList = new List<SaRankPeriod> ();
        for (int i = 0; i != 3; ++i) {
            if (UITaskClassicTime.Current.GetBonusRemainTimes (i) == 0) {
                // Slot index i becomes period value i + 1, and the callback turns a period back
                // into index period - 1; slot 2 maps to value 3 and back to 2.
                rankList.Add ((SaRankPeriod)(i + 1));
            }
        }
        if (rankList.Count > 0) {
            rewardInfo [SaClassicModel.Time] = rankList;
        }
        rankList = new List<SaRankPeriod> ();
        for (int i = 0; i != 3; ++i) {
            if (UITaskClassicCollectDrops.Current.GetBonusRemainTimes (i) == 0) {
				rankList.Add ((SaRankPeriod)(i + 1));
            }
        }
        if (rankList.Count > 0) {
            rewardInfo [SaClassicModel.Drop] = rankList;
        }

        // Runs when the player claims. Coins are added first, then each history entry whose slot
        // is still at 0 is marked collected and reported, and finally every zero slot of the
        // claimed mode is marked collected.
        ShowRewardPanel (rewardInfo, delegate(SaClassicModel model, List<SaClassicHistroyData> datas, int coins) {
            UIUserDatasMgr.SetCoin (UIUserDatasMgr.GetInstance().Coins + coins, true, true);
            if (null != datas && datas.Count != 0) {
                for (int i = 0; i != datas.Count; ++i) {
                    SaClassicHistroyData data = datas [i];
                    if (data.model == SaClassicModel.Time) {
                        int index = (int)data.period - 1;
                        if (UITaskClassicTime.Current.GetBonusRemainTimes(index) == 0) {
                            UITaskClassicTime.Current.SetBonusIsCollect(index);

                            SaStaRecord.OnEventAwardClassic ((int)data.model, (int)data.rank, (int)data.score);
                        }
                    }
                    if (data.model == SaClassicModel.Drop) {
                        int index = (int)data.period - 1;
                        if (UITaskClassicCollectDrops.Current.GetBonusRemainTimes(index) == 0) {
                            UITaskClassicCollectDrops.Current.SetBonusIsCollect(index);

                            SaStaRecord.OnEventAwardClassic ((int)data.model, (int)data.rank, (int)data.score);
                        }
                    }
                }
            }
            // Marks every slot of the claimed mode that is still at 0, whether or not a history
            // entry named it.
            if (model == SaClassicModel.Time) {
                for (int i = 0; i != 3; ++i) {
                    if (UITaskClassicTime.Current.GetBonusRemainTimes (i) == 0) {
                        UITaskClassicTime.Current.SetBonusIsCollect(i);
                    }
                }
            }
            if (model == SaClassicModel.Drop) {
                for (int i = 0; i != 3; ++i) {
                    if (UITaskClassicCollectDrops.Current.GetBonusRemainTimes(i) == 0) {
                        UITaskClassicCollectDrops.Current.SetBonusIsCollect(i);
                    }
                }
            }
        });
    }


    /// <summary>
    /// Instantiates the panel prefab under uiContent and hands it the reward data and the claim
    /// callback; the prefab must carry a ClassicRewardPanel component.
    /// </summary>
    void ShowRewardPanel (Dictionary<SaClassicModel, List<SaRankPeriod>> rewardInfo, ClassicRewardPanel.ClaimCallBack callback) {
        GameObject rewardObj = DG.UIDialog.NewInstance (rewardPanel, uiContent.transform, false);
        rewardObj.GetComponent<ClassicRewardPanel> ().allRewardKinds = rewardInfo;
        rewardObj.GetComponent<ClassicRewardPanel> ().claimCallBack = callback;
    }

    public string HallItemName () { return "Classic"; }
    /// <summary>
    /// Subscribes to both tasks' events, then feeds their current steps through the handlers. This
    /// updates the panels, the notice and any pending bonus right away instead of waiting for the
    /// next event.
    /// </summary>
    public void HallItemStart () {
        UITaskClassicTime.Current.eventRefreshCountDown += RefreshTime;
        UITaskClassicTime.Current.eventChangeStep += TimeChangeStep;

        UITaskClassicCollectDrops.Current.eventRefreshCountDown += RefreshTime;
        UITaskClassicCollectDrops.Current.eventChangeStep += DropChangeStep;

        currentTimeStep = UITaskClassicTime.Current.GetTaskStep();
        currentDropStep = UITaskClassicCollectDrops.Current.GetTaskStep();

        TimeChangeStep (currentTimeStep);
        DropChangeStep (currentDropStep);
    }
    public void HallItemActive (bool b) {
    }


    /// <summary>
    /// Acts on the current mode's cached step: step 1 shows an unlock countdown tip, step 5 shows a
    /// network error tip, step 2 starts play, and any other step does nothing.
    /// </summary>
    public void StartGame (int mode) {
        int stepNow = 0;
        if (currentClassicMode == SaClassicModel.Time) {
            stepNow = currentTimeStep;
        }
        if (currentClassicMode == SaClassicModel.Drop) {
            stepNow = currentDropStep;
        }


        if (stepNow == 1) {
			tipsText.GetComponent<UnlockItemTips>().ShowTips("Unlock in " + rankPanel.GetLockTime());
            return;
        }

        if (stepNow == 5) {
			tipsText.GetComponent<UnlockItemTips>().ShowTips("Network Error!");
            return;
        }

        if (stepNow == 2) {
            // If the activity is not yet signed, this sends an enter request and holds the button
            // pressed and disabled, with a loading view, until OnEnterClassicFinished runs. If it
            // is signed, both tasks' daily play is marked finished and the game scene loads at
            // once.
            if (!SaActivityMgr.Instance.GetClassicIsSigned()) {
                if (isEnteringClassic) {
                    return;
                }

                isEnteringClassic = true;
                SaActivityMgr.Instance.EnterClassic(10);

                playBtn.GetComponent<FB_buttonTriggerHandler>().OnPointerDown();
                playBtn.GetComponent<Button>().interactable = false;
                rankPanel.ShowLoading(true);

                SaActivityMgr.Instance.eventEnterClassic += OnEnterClassicFinished;
            } else {
                UITaskClassicTime.Current.SetDailyPlayIsFinished(true);
                UITaskClassicCollectDrops.Current.SetDailyPlayIsFinished(true);

                BridgeMgr.Instance.GameBridgeImp.LoadGameScene();
            }
        }
    }

    /// <summary>
    /// Removes itself first, so each request is answered only once. On success it marks daily play
    /// finished for both tasks and loads the scene, leaving isEnteringClassic set so further
    /// presses are ignored. On failure it restores the button, hides the loading view and clears
    /// the flag so the player can retry.
    /// </summary>
    public void OnEnterClassicFinished(bool succeed) {
        SaActivityMgr.Instance.eventEnterClassic -= OnEnterClassicFinished;

        if (succeed) {
            UITaskClassicTime.Current.SetDailyPlayIsFinished(true);
            UITaskClassicCollectDrops.Current.SetDailyPlayIsFinished(true);

            BridgeMgr.Instance.GameBridgeImp.LoadGameScene();
        } else {
            tipsText.GetComponent<UnlockItemTips>().ShowTips("Network Error!");

            playBtn.GetComponent<FB_buttonTriggerHandler>().OnPointerUp();
            playBtn.GetComponent<Button>().interactable = true;
            rankPanel.ShowLoading(false);

            isEnteringClassic = false;
        }
    }
}
