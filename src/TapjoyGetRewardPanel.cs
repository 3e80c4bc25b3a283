/*
 * Shows a coin reward. coinNum must be set before Start, which writes it to the label and loads
 * the poster from the public UI bundle. Claiming adds the coins to the stored total, flies coin
 * icons toward the task map's coin object, destroys the panel at once and records the reward as
 * "tapjoy". Closing plays the background exit animation before destroying the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapjoyGetRewardPanel : MonoBehaviour
{
    public GameObject bgPannelObj;
    public GameObject starCoinObj;
    public Text coinNumText;

    public int coinNum = 0;
	public Image posterImage;

    private void Start()
    {
        SaSFX.Current.PlayDialogPop();

        this.coinNumText.text = this.coinNum + string.Empty;

		posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>( SaConst.kAssetBundlePublicUI, "ui_Congratulations_tu_2" );
    }

    private void Update()
    {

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
        GameObject.Destroy(this.gameObject);
    }

    public void CaimRewardCallBack()
    {
        SaSFX.Current.PlayButtonSound();

        GameObject ToCoinSprite = TaskMapPanel.Current.TempCoinObj;

		UIUserDatasMgr.SetCoin( UIUserDatasMgr.GetInstance().Coins + coinNum, true, true );

		SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(starCoinObj.transform.position, ToCoinSprite.transform.position, BrPropId.Coins);

		GameObject.Destroy(this.gameObject);

		SaStaRecord.TDOnReward( coinNum, "tapjoy" );
    }
}
