/*
 * Shows an invite reward popup with toolNum of either lives or coins. Start picks icon 1 for Life
 * and icon 0 otherwise, and loads the background sprite from the public UI asset bundle. Claiming
 * flies a coin or life icon toward the matching top-bar icon. Both claim and close play the
 * background exit animation and then Dismiss the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteGetRewardPanel : SaDialog {

	[HideInInspector]
	public BrPropId prodId = BrPropId.Coins;
	public GameObject bgPannelObj ;

	public  Text coinNumText ;
	public GameObject ToolIcon ;
	public GameObject TopUiObj ;
	public Image contentBgIcon;
	[HideInInspector]
	public int toolNum;
	public Sprite[] iconsSprite;

	// Use this for initialization
	protected override void Start () {

		base.Start () ;
		SaSFX.Current.PlayDialogPop();
		contentBgIcon.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_qidongtankuang_jinbi");

		if(prodId == BrPropId.Life)
		{
			// iconsSprite needs at least two entries: index 1 for lives and index 0 for every
			// other prop.
			ToolIcon.GetComponent<Image>().sprite = iconsSprite[1];
		}
		else
		{
			ToolIcon.GetComponent<Image>().sprite = iconsSprite[0];
		}
		// Resizing to the sprite's native size after the swap fits icons whose sprites differ in
		// size.
		ToolIcon.GetComponent<Image>().SetNativeSize();
		coinNumText.text = toolNum.ToString();

	}


	public void closeCallBack()
	{
		SaSFX.Current.PlayButtonClose();

		BgAnimation bg = bgPannelObj.GetComponent("BgAnimation") as BgAnimation ;
		bg.finishCall = this.closeObj;
		bg.PalyEixtAnimation();

	}

	void closeObj()
	{
		Dismiss("cancle") ;

	}


	public void CaimRewardCallBack()
	{
		SaSFX.Current.PlayButtonSound();
		// Prop ids other than Coins and Life skip the fly effect but still close the dialog.
		if(prodId == BrPropId.Coins)
		{
			GameObject endObj =  TopUiObj.transform.Find("coinBgSp/coinIcon").gameObject ;
			SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(ToolIcon.transform.position, endObj.transform.position,BrPropId.Coins) ;
		}
		else if(prodId == BrPropId.Life)
		{
			GameObject endObj =  TopUiObj.transform.Find("energyBgSp/energyIcon").gameObject ;
			SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(ToolIcon.transform.position, endObj.transform.position,BrPropId.Life) ;
		}

		BgAnimation bg = bgPannelObj.GetComponent("BgAnimation") as BgAnimation ;
		bg.finishCall = this.closeObj;
		bg.PalyEixtAnimation();
	}
}
