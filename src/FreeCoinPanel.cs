/*
 * Free-coin dialog with a rewarded-video counter and a Tapjoy rewards button. Start hides the
 * level map side menu (OnDestroy shows it again), moves the video button into the centre slot,
 * hides the task button and reads both counters from UITaskWatchVideo. Each successful video asks
 * UITaskWatchVideo for the coin amount, reports it through onWatchVideoFinished, refreshes the
 * counter and opens the reward panel. This panel stays open afterwards.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

public class FreeCoinPanel : SaDialog
{
  public FreeCoinPanel.OnWatchVideoFinished onWatchVideoFinished;
  public GameObject bgObj;
  public Text timeText;
  public Text videoText;
  public Text taskText;
  public Button videoButton;
  public Button taskButton;
  private GameObject canvas;
  public Image posterImage;
  /// <summary>
  /// Placeholders only; RefreshVideoState and RefreshTaskState overwrite all four from
  /// UITaskWatchVideo in Start.
  /// </summary>
  private int videoRemainCount = 3;
  private int videoAllCount = 3;
  private int taskRemainCount = 3;
  private int taskAllCount = 3;

  protected void Start()
  {
    TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.HIDE_SIDE_MENU, (object) null);
    base.Start();
    SaSFX.Current.PlayDialogPop();
    this.posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_mianfeijinbijiemian_tu");
    this.canvas = CRScaleCanvas.Canvas.gameObject;
    this.videoButton.GetComponent<RectTransform>().anchoredPosition = (Vector2) new Vector3(0.0f, -220f, 0.0f);
    this.taskButton.gameObject.SetActive(false);
    this.RefreshVideoState();
    this.RefreshTaskState();
  }

  public void Video()
  {
    // Ignores taps once the current count has reached the maximum.
    if (this.videoRemainCount >= this.videoAllCount)
      return;
    SaSFX.Current.PlayButtonSound();
    if (!SaAdManagers.GetInstance().ShowVideoAd(DGSta.GetToken(26, -1)))
      return;
    this.videoButton.interactable = false;
    this.Invoke("OpenVideoButton", 2f);
    // Removing the handler first keeps a single subscription however often the button is tapped.
    SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
    SaAdManagers.GetInstance().eventVideoAdResult += new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
  }

  private void OpenVideoButton()
  {
    this.videoButton.interactable = true;
  }

  private void OnVideoDismiss(bool result)
  {
    // A result has arrived, so the two-second fallback is no longer needed and the button is
    // enabled straight away.
    this.CancelInvoke("OpenVideoButton");
    this.OpenVideoButton();
    SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
    if (!result)
      return;
    // The reward amount comes from UITaskWatchVideo, and the count that RefreshVideoState reads
    // next comes from the same object.
    int num = UITaskWatchVideo.Current.OnWatchVideoFinished();
    if (this.onWatchVideoFinished != null)
      this.onWatchVideoFinished(num);
    this.RefreshVideoState();
    SaUIMgr.Current.showVideoGetRewardPanel(num, BrPropId.Coins, null);
  }

  public void Task()
  {
    SaSFX.Current.PlayButtonSound();
    // Shows Tapjoy rewards when they are available; otherwise shows a panel with the localized
    // not-ready text.
    if (DDJni.HasTapjoyRewards())
      DDJni.ShowTapjoyRewards();
    else
      SaUIMgr.Current.ShowCommonPanel(LocalizationTextHelper.GetLocalTextByKey(eLocalTextKey.COMMON_NEW_REWARD_NOT_READY), string.Empty, null, null, null);
  }

  private void RefreshVideoState()
  {
    this.videoAllCount = UITaskWatchVideo.Current.GetWatchVideoMaxNums();
    this.videoRemainCount = UITaskWatchVideo.Current.GetWatchVideoCurrentNums();
    // Example: a current count of 3 with a maximum of 3 shows "3/3" and disables the button. A
    // count of 1 shows "1/3" and leaves the button enabled.
    if (this.videoRemainCount == this.videoAllCount)
      this.videoButton.interactable = false;
    else
      this.videoButton.interactable = true;
    this.videoText.text = this.videoRemainCount.ToString() + "/" + (object) this.videoAllCount;
  }

  private void RefreshTaskState()
  {
    this.taskAllCount = UITaskWatchVideo.Current.GetTapJoyMaxNums();
    this.taskRemainCount = UITaskWatchVideo.Current.GetTapJoyCurrentNums();
    // Applies the same rule as the video counter to the hidden task button.
    if (this.taskRemainCount == this.taskAllCount)
      this.taskButton.interactable = false;
    else
      this.taskButton.interactable = true;
    this.taskText.text = this.taskRemainCount.ToString() + "/" + (object) this.taskAllCount;
  }

  public void Close()
  {
    SaSFX.Current.PlayButtonClose();
    this.ClosePanel();
  }

  private void ClosePanel()
  {
    BgAnimation component = this.bgObj.GetComponent("BgAnimation") as BgAnimation;
    component.finishCall = new AnimationFinish(this.closeObj);
    component.PalyEixtAnimation();
  }

  private void closeObj()
  {
    this.Dismiss("cancel");
  }

  private void OnDestroy()
  {
    SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
    base.OnDestroy();
    // Sent after base cleanup to undo the HIDE_SIDE_MENU message sent in Start.
    TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_SIDE_MENU, (object) null);
  }

  public delegate void OnWatchVideoFinished(int coins);
}
