/*
 * Shows a dialog that invites the player to share through Facebook Messenger for a coin reward,
 * and closes it after a successful share or when the player asks. Start fills the three coin
 * labels with one amount and loads the poster sprite. DoContinue subscribes OnShareFinished to the
 * share event before starting the share, and the handler unsubscribes itself as its first step.
 * Both closing paths play the background exit animation, and only when it ends do they run the
 * close callback and destroy the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//FacebookinviteFriends pannel!
public class FacebookInvitePanel : SaDialog
{
    public GameObject bgPannelObj;
    public CloseCallBack close;

    public GameObject buttonCoinNumText;
    public GameObject selfGetCoinNumText;
    public GameObject friendGetCoinNumText;
    public Image posterImage;
	GameObject mapTop;
	bool isButtonEnable = true;
    protected new void Start()
    {
        base.Start();
        SaUIMgr.Current.PlayPoPSound();

        // The button label, the player's reward label and the friend's reward label all show this
        // single value.
        int coinNum = 1000;
        buttonCoinNumText.GetComponent<Text>().text = coinNum.ToString();
        selfGetCoinNumText.GetComponent<Text>().text = coinNum.ToString();
        friendGetCoinNumText.GetComponent<Text>().text = coinNum.ToString();
        posterImage.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_tankuang_tu");
    }

    protected new void OnEnable()
    {
        base.OnEnable();
    }

    void OnDestroy()
    {
        // Removes the handler in case the panel is destroyed while a share is still pending; the
        // check covers teardown after the data object is already gone.
        if (SaFBData.Current)
        {
            SaFBData.Current.eventShare -= OnShareFinished;
        }
        base.OnDestroy();
    }

    public void closeFun()
    {
        SaUIMgr.Current.PlayCloseSound();
        // closeCallFun runs as the animation's finish callback, so the close callback and
        // destruction wait until the exit animation ends.
        BgAnimation bg = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        bg.finishCall = closeCallFun;
        bg.PalyEixtAnimation();
    }

    public void closeCallFun()
    {
        if (close != null)
        {
            close();
        }
        destroyPannel();
    }

    public void DoContinue()
    {
        SaFBData.Current.eventShare += OnShareFinished;
        SaShare.Share2Messenger(UIUserDatasMgr.getMaxStageLevel());
    }

    public void OnShareFinished(bool succeed)
    {
        SaFBData.Current.eventShare -= OnShareFinished;
        SaStaMessengerSource source = SaStaMessengerSource.Coin0Map;
        SaStaRecord.OnFBMessengerInvites(source, succeed, -1);
        if (succeed)
        {
            BgAnimation bg = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
            bg.finishCall = closeCallFun;
            bg.PalyEixtAnimation();
        }
    }

    public void destroyPannel()
    {
        Destroy(gameObject);
    }
}
