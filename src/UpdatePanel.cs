/*
 * Offers an app update with the next version's coin bonus. isHaveToUpdate, set before Start,
 * chooses a forced layout with only the update button or an optional one with close, not-now and
 * update buttons. UpdateApp only runs updateCallback and leaves the panel open. Close and NotNow
 * differ only in their sound; both play the exit animation before running closeCallback and
 * destroying the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;


public class UpdatePanel : MonoBehaviour
{
	public GameObject bgObject;
	public Text tishiText;
	public Text coinsNumText;
	public Button closeButton;
	public Button notNowButton;
	public Button notHaveToUpdateButton;
	public Button haveToUpdateButton;
    public bool isHaveToUpdate = true;

    public UpdatePanelDelegate updateCallback;
    public UpdatePanelDelegate closeCallback;

    void Start()
    {
		bgObject.GetComponent<Image>().sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_newupdates");

		string coin = SaGameConfig.GetUpdateBonusNextVersion().ToString();

		// The localized sentence receives the bonus amount as format argument {0}.
		tishiText.text = string.Format(I2.Loc.ScriptLocalization.Get("Update now and you will get 999 coins"), coin);
		coinsNumText.text = coin;

		SaSFX.Current.PlayDialogPop();

        if (isHaveToUpdate)
        {
			closeButton.gameObject.SetActive(false);
			notNowButton.gameObject.SetActive(false);
			notHaveToUpdateButton.gameObject.SetActive(false);
			haveToUpdateButton.gameObject.SetActive(true);
        }
        else
        {
			closeButton.gameObject.SetActive(true);
			notNowButton.gameObject.SetActive(true);
			notHaveToUpdateButton.gameObject.SetActive(true);
			haveToUpdateButton.gameObject.SetActive(false);
        }
    }

	public void UpdateApp()
	{
		SaSFX.Current.PlayButtonSound();

		if (null != updateCallback)
		{
			updateCallback();
		}
	}

    public void Close()
    {
		SaSFX.Current.PlayButtonClose();
 
        ClosePanel();
    }

	public void NotNow()
	{
		SaSFX.Current.PlayButtonSound();

		ClosePanel();
	}
           
	private void ClosePanel()
	{
		// Unlike the other panels, no enterAnimationType is set, so the BgAnimation keeps its
		// current value.
		BgAnimation bgAnimation = (BgAnimation)bgObject.GetComponent("BgAnimation");
		bgAnimation.finishCall = new AnimationFinish(CloseObj);
		bgAnimation.PalyEixtAnimation();
	}

	private void CloseObj()
	{
		if (null != closeCallback)
		{
			closeCallback();
		}
		Destroy(this.gameObject);
	}

	public delegate void UpdatePanelDelegate();

}
