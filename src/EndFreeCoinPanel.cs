/*
 * Dialog offering m_coins for watching a rewarded video ad. Video starts the ad and listens for
 * its result. On success, OnVideoDismiss reports through onWatchVideoFinished, opens the reward
 * panel and closes this one; a failed result only re-enables the button. Closing always goes
 * through the background exit animation before Dismiss.
 */
using DG;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class EndFreeCoinPanel : SaDialog
{
  public EndFreeCoinPanel.OnWatchVideoFinished onWatchVideoFinished;
  public GameObject bgObj;
  public TextPic coinsText;
  public Button videoButton;
  public Image posterImage;
  /// <summary>
  /// Read once in Start to build the label, so it must be set before Start runs.
  /// </summary>
  [HideInInspector]
  public int m_coins;
  [HideInInspector]
  public bool m_isBigBanner;

  protected void Start()
  {
    base.Start();
    SaSFX.Current.PlayDialogPop();
    this.posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_Congratulations_tu");
    this.coinsText.text = "+ #icon#   " + (object) this.m_coins;
  }

  public void Video()
  {
    SaSFX.Current.PlayButtonSound();
    if (!SaAdManagers.GetInstance().ShowVideoAd(DGSta.GetToken(49, -1)))
      return;
    this.videoButton.interactable = false;
    // Fallback that re-enables the button after two seconds if no result arrives; OnVideoDismiss
    // cancels it.
    this.Invoke("OpenVideoButton", 2f);
    // Removing the handler before adding it keeps exactly one subscription even after repeated
    // taps.
    SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
    SaAdManagers.GetInstance().eventVideoAdResult += new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
  }

  private void OpenVideoButton()
  {
    this.videoButton.interactable = true;
  }

  private void OnVideoDismiss(bool result)
  {
    this.CancelInvoke("OpenVideoButton");
    this.OpenVideoButton();
    SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
    if (!result)
      return;
    if (this.onWatchVideoFinished != null)
      this.onWatchVideoFinished(this.m_coins);
    // When the reward panel is dismissed, the big banner resumes only if this panel was opened
    // with m_isBigBanner set.
    SaUIMgr.Current.showVideoGetRewardPanel(this.m_coins, BrPropId.Coins, (OnDialogDismiss) ((d, btn) =>
    {
      if (!this.m_isBigBanner)
        return;
      DGAd.ResumeBbanner("bbanner_0");
    }));
    this.ClosePanel();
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
    // Unsubscribing here stops the ad manager from calling back into a destroyed panel.
    SaAdManagers.GetInstance().eventVideoAdResult -= new SaAdManagers.OnVideoAdCallback(this.OnVideoDismiss);
    base.OnDestroy();
  }

  public delegate void OnWatchVideoFinished(int coins);
}
