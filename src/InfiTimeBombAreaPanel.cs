using System;
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using I2.Loc;

/// <summary>
/// Panel for the limited-time reward event. "Start" enters the task, and the reward is saved the
/// first time the task moves to step 1.
/// </summary>
public class InfiTimeBombAreaPanel : MonoBehaviour
{

    public CloseCallBack closeCallback;
    public GameObject bgObj;
    public Button closeButton;
    public Button continueButton;
    public Text remainAndAllText;
    public Image progressIcon;
    public Text timeText;
    public Image toolIcon;
    public Text continueText;
    public Image bgIcon;
    private BrProp rewardTool;

    // Use this for initialization
    void Start()
    {
        SaSFX.Current.PlayDialogPop();

        bgIcon.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundleDailyTask, "ui_xiaomaochushi_diban");

        rewardTool = UITaskInfBombAreaOfTime.Current.GetBonus();
        toolIcon.sprite = GetStageData.GetToolSpriteByPropId(rewardTool.propId);

        UITaskInfBombAreaOfTime task = UITaskInfBombAreaOfTime.Current;
        task.eventRefreshCountDown += RefreshTime;
        task.eventChangeStep += ChangeStep;

        RefreshTime();
        // Step 0 must run first. It sets the text to "Start", and the step-1 check later depends
        // on that text.
        ChangeStep(task.GetTaskStep());
    }

    private void Update()
    {

    }

    void OnDestroy()
    {
        UITaskInfBombAreaOfTime task = UITaskInfBombAreaOfTime.Current;
        task.eventRefreshCountDown -= RefreshTime;
        task.eventChangeStep -= ChangeStep;
    }

    private void RefreshTime()
    {
        float time = UITaskInfBombAreaOfTime.Current.GetCountDown();

        string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
        string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
        string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
        timeText.text = hour + ":" + minute + ":" + second;
    }

    private void ChangeStep(int step)
    {
        if (step == 0)
        {
            int time = UITaskInfBombAreaOfTime.Current.GetActivityTime();
            string hour = string.Format("{0:D2}", Mathf.FloorToInt(time) / 3600);
            string minute = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) / 60);
            string second = string.Format("{0:D2}", Mathf.FloorToInt(time % 3600) % 60);
            timeText.text = hour + ":" + minute + ":" + second;

            continueText.text = "Start";
            closeButton.gameObject.SetActive(false);
        }
        else 
        {
            //第一次点击Start按钮生效，记录
            if (step == 1)
            {
                // The text check makes the reward be saved only on the move from "Start". A panel
                // opened directly at step 1 shows "Continue" and saves nothing. A zero reward
                // count is ignored.
                if (continueText.text.Equals("Start") && rewardTool.propNum != 0)
                {
                    SaUiRewardMgr.Current.SaveLocalRewardProp(rewardTool, true);
                }
            }

            continueText.text = "Continue";
            closeButton.gameObject.SetActive(true);
        }

        // From step 2 on the event is over, so the timer is blanked.
        if (step > 1)
        {
            timeText.text = "--:--:--";
        }
    }

    public void Close()
    {
        SaSFX.Current.PlayButtonClose();

        ClosePanel();
    }

    private void ClosePanel()
    {
        BgAnimation bgAnim = (BgAnimation)bgObj.GetComponent("BgAnimation");
        bgAnim.finishCall = closeObj;
        bgAnim.PalyEixtAnimation();
    }

    private void closeObj()
    {
        if (closeCallback != null)
        {
            closeCallback();
        }
        Destroy(gameObject);
    }

    public void OtherActivites()
    {
 
    }

    public void Continue()
    {
        SaSFX.Current.PlayButtonSound();
        // Only step 0 enters the task. At later steps the button just closes the panel.
        if (UITaskInfBombAreaOfTime.Current.GetTaskStep() == 0)
        {
            UITaskInfBombAreaOfTime.Current.EnterTask();
        }

        ClosePanel();
    }
}
