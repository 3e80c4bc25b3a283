/*
 * Shows a video reward of coins or lives. The caller sets toolNum and prodId before Start, which
 * then shows the matching tool sprite, the amount and the poster. Claiming plays a fly-to-top
 * effect toward the coin or energy icon under TopUiObj. Both claim and close end with the
 * background exit animation and Dismiss.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixberex;

public class VideoGetRewardPanel : SaDialog
{
	public GameObject bgPannelObj;
    public GameObject starCoinObj;
    public Text coinNumText;
    public GameObject ToolIcon;
    public GameObject TopUiObj;

	[HideInInspector]
    public int toolNum = 0;

	[HideInInspector]
	public BrPropId prodId = BrPropId.Coins;

	public Image posterImage;

	protected void Start()
    {
		base.Start();

        SaSFX.Current.PlayDialogPop();

        this.ToolIcon.GetComponent<Image>().sprite =  GetStageData.GetToolSpriteByPropId( prodId );

        this.coinNumText.text = this.toolNum + string.Empty;

		posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>( SaConst.kAssetBundlePublicUI, "ui_Congratulations_tu" );
	}

    public void closeCallBack()
    {
        SaSFX.Current.PlayButtonClose();

        BgAnimation bgPannelPanelAnimation = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
		bgPannelPanelAnimation.finishCall = this.closeObj;
		bgPannelPanelAnimation.PalyEixtAnimation();
    }

    private void closeObj()
    {
		// The same result string is passed whether the panel was closed or claimed.
		Dismiss( "cancle" );
    }

    public void CaimRewardCallBack()
    {
        SaSFX.Current.PlayButtonSound();

		if ( BrPropId.Coins == prodId )
		{
			GameObject ToCoinSprite = TopUiObj.transform.Find( "coinBgSp/coinIcon" ).gameObject;
			// Only coins change stored data here. The life branch plays the effect alone, and any
			// other prodId just closes the panel.
			UIUserDatasMgr.SetCoin( UIUserDatasMgr.GetInstance().Coins + toolNum, true, true );
			SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop( starCoinObj.transform.position, ToCoinSprite.transform.position, BrPropId.Coins );
			SaStaRecord.TDOnReward( toolNum, "video" );
		}
		else if ( BrPropId.Life == prodId )
		{
			GameObject ToCoinSprite = TopUiObj.transform.Find( "energyBgSp/energyIcon" ).gameObject;
			SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop( starCoinObj.transform.position, ToCoinSprite.transform.position, BrPropId.Life );
		}

        BgAnimation bgPannelPanelAnimation = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        bgPannelPanelAnimation.finishCall = this.closeObj;
        bgPannelPanelAnimation.PalyEixtAnimation();
    }
}
