/*
 * Runs the continue offer in the classic modes: the player can watch a video ad or spend coins to
 * keep playing, or can cancel. Start reads the play mode to set the reward amounts, the labels and
 * the cost record type, and OnShowVideo picks the video token type. A successful video or payment
 * sets a marker on UITaskClassicCollectDrops, calls Addcall with the matching BrRebornType and
 * closes the panel. Cancelling calls Chanelcall instead. Closing always goes through the
 * background exit animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PSDK_SA_Logic;

public class ContinueClassicPanel : MonoBehaviour
{
	public delegate void ContinueClassicAdd(BrRebornType index);
	/// <summary>
	/// Called with VideoReborn or CoinReborn after a successful video or payment; when it is null
	/// the call is skipped.
	/// </summary>
	public ContinueClassicAdd Addcall;

	public delegate void ContinueClassicChanel();
	/// <summary>
	/// Invoked only from ClosePanelNow, before the panel starts closing.
	/// </summary>
	public ContinueClassicChanel Chanelcall;

	public GameObject bgObj;
    public Text InfoText;
    public GameObject videoButton;
    public GameObject costButton;
    public GameObject videoSign;
    public Text VideoText;
    public Text CostText;
    private int VideoReward;
    private int CostReward;
    private int VideoType;
    private int CostType;
    /// <summary>
    /// Shared tap guard for OnWatchVideo and OnPayMoney. It is set on entry and cleared by
    /// ChangeState, either three seconds later or at once when coins are short.
    /// </summary>
    private bool IsClick;

	private GameObject canvas;
	/// <summary>
	/// Price of a coin continue, also passed as the amount to SaStaRecord.OnPay.
	/// </summary>
	private int coinNum = 1000;
	private SaStaIapPageId pageId = SaStaIapPageId.Game;

	void Awake ()
	{

	}
	// Use this for initialization
	void Start ()
	{
		canvas = CRScaleCanvas.Canvas.gameObject;
        UITaskClassicCollectDrops.Current.SetIsPushClassicAdMoney(string.Empty);
        // Only TimeScore and DropCollect set rewards and labels; any other mode leaves the reward
        // and type fields at 0 and the texts unchanged.
        if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore)
        {
            VideoReward = 24;
            CostReward = 36;
            CostType = 35;
            InfoText.text = "You can add more time.";
            VideoText.text = "+" + VideoReward + "s";
            CostText.text = "+" + CostReward + "s";
        }
        else if(UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect)
        {
            VideoReward = 8;
            CostReward = 12;
            CostType = 36;
            InfoText.text = "You can add more moves.";
            VideoText.text = "+" + VideoReward;
            CostText.text = "+" + CostReward;
        }
        // The video option is hidden only when both classic tasks report a first play;
        // HideVideoButton then moves the cost button to local y 135.
        if (UITaskClassicCollectDrops.Current.GetIsFirstPlay() && UITaskClassicTime.Current.GetIsFirstPlay())
        {
            HideVideoButton();
        }
        OnShowVideo();
    }

    private void OnDestroy()
    {
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
    }

    private void OnShowVideo()
    {
        videoSign.SetActive(false);
        if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.TimeScore)
        {
            VideoType = 39;
        }
        else if (UIUserDatasMgr.GetInstance().GetPlayMode() == BrPlayModel.DropCollect)
        {
            VideoType = 40;
        }
    }

    private void HideVideoButton()
    {
        videoButton.SetActive(false);
        costButton.transform.localPosition = new Vector3(0,135f,0);
    }

    public void OnWatchVideo()
    {
        if (IsClick)
        {
            return;
        }
        IsClick = true;
        // Releases the guard after three seconds even if the ad never reports back.
        Invoke("ChangeState", 3f);
        SaSFX.Current.PlayButtonSound();
        OnPlayVideo();
    }

    private void ChangeState()
    {
        IsClick = false;
    }

    private void OnPlayVideo()
    {
		SaSFX.Current.PlayButtonSound ();
        string token = DGSta.GetToken(VideoType, -1);
            // The button lock and the listener are set only if the ad manager accepts the token.
            // Removing the handler before adding it keeps at most one subscription after repeated
            // taps.
            if (SaAdManagers.GetInstance().ShowVideoAd(token))
            {
                videoButton.GetComponent<Button>().interactable = false;
                Invoke("OpenButton", 2f);
                SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
                SaAdManagers.GetInstance().eventVideoAdResult += OnVideoDismiss;
            }
    }

    private void OnVideoDismiss(bool result)
    {
        // Re-enables the video button at once and drops the listener. On a false result the panel
        // stays open, so the player can retry or pay.
        CancelInvoke("OpenButton");
        OpenButton();
        SaAdManagers.GetInstance().eventVideoAdResult -= OnVideoDismiss;
        if (result)
        {
            UITaskClassicCollectDrops.Current.SetIsPushClassicAdMoney("ad");
            OnWatchVideoEnd();
            ClosePanel();
        }
    }

    private void OnWatchVideoEnd()
    {
        if (Addcall != null)
        {
            Addcall(BrRebornType.VideoReborn);
        }
    }

    private void OpenButton()
    {
        videoButton.GetComponent<Button>().interactable = true;
    }

    public void OnPayMoney()
    {
        if (IsClick)
        {
            return;
        }
        IsClick = true;
		SaSFX.Current.PlayButtonSound ();
        // Example: with 1200 coins the player pays 1000 and keeps 200; with 999 the guard is reset
        // and the IAP panel opens instead.
        if (UIUserDatasMgr.GetInstance().Coins >= coinNum)
        {
            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins - coinNum, true, true);
            UITaskClassicCollectDrops.Current.SetIsEndVideoAd(false);
            UITaskClassicCollectDrops.Current.SetIsPushClassicAdMoney("gold");
            if (Addcall != null)
            {
                Addcall(BrRebornType.CoinReborn);
            }
			SaStaRecord.OnPay(coinNum, CostType, DGSta.IapType.Coins, pageId,UIUserDatasMgr.GetCurrentStageLevel());
            // IsClick is not cleared on this path, so further taps are ignored while the panel
            // closes.
            ClosePanel();
        }
        else
        {
            ChangeState();
            SaUIMgr.Current.showIAPPanel(pageId);
        }

    }

    public void ClosePanelNow()
    {
		SaSFX.Current.PlayButtonSound ();
		if(Chanelcall != null)
		{
			Chanelcall();
		}
        ClosePanel();
    }

    void ClosePanel()
    {
        // closeObj is set as finishCall before the exit animation starts, so destroying the object
        // is left to that callback.
        BgAnimation bgAni = bgObj.GetComponent("BgAnimation") as BgAnimation;
        bgAni.finishCall = closeObj;
        bgAni.PalyEixtAnimation();
    }
    void closeObj()
    {
        Destroy(gameObject);
    }
}
