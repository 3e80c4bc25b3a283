/*
 * Shows a reward dialog that marks the account's login reward as taken, saves it and credits 500
 * coins as soon as it starts. The continue button sets the balance back to the old value and then
 * to the old value plus 500 again, this time with the last flag true. It flies coin icons toward
 * the top bar, then plays the exit animation and invokes success before destroying itself. The
 * close button skips the coin flight and invokes close instead.
 */
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

public class ConnectFbSuccessPanel : SaDialog
{
    public GameObject bgPannelObj;
    public Succeed success;
    public CloseCallBack close;
    public GameObject commonTopUiPanelObj;
    public GameObject coinNumTextObj;
    public Image contentBgIcon;
    GameObject mapTop;
    int oldCoinNum;

    // Use this for initialization
    protected void Start()
    {
        base.Start();
        SaUIMgr.Current.PlayPoPSound();
        if (!SaFBData.Current.Account.IsLoginRewards)
        {
            SaFBData.Current.Account.IsLoginRewards = true;
        }
        SaFBData.Current.Save();
        // oldCoinNum is kept so continueCallBack can set the balance from the same base; for
        // example, 1200 coins becomes 1700 both here and there.
        oldCoinNum = UIUserDatasMgr.GetInstance().Coins;
        UIUserDatasMgr.SetCoin(oldCoinNum + 500,true,false);
        contentBgIcon.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI,
            "ui_qidongtankuang_jinbi");
    }

    protected void OnEnable()
    {
        base.OnEnable();
    }

    public void closeFun()
    {
        SaUIMgr.Current.PlayCloseSound();
        BgAnimation script = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        script.finishCall = closeCallFun;
        script.PalyEixtAnimation();
    }

    public void closeCallFun()
    {
        if (close != null)
        {
            close();
        }
        isButtonEnable = true;
        Destroy(gameObject);
    }

    private bool isButtonEnable = true;
    public void continueCallBack()
    {
        // Blocks repeat taps during the 1.5 second wait before afterMoveAnimation runs; the flag
        // is set back only just before the object is destroyed.
        if (!isButtonEnable)
        {
            return;
        }
        isButtonEnable = false;
        SaUIMgr.Current.PlayButtonSound();
        UIUserDatasMgr.SetCoin(oldCoinNum, true, false);
        UIUserDatasMgr.SetCoin(oldCoinNum + 500, true,true);
        Vector3 pos = new Vector3(0, 0, 0);
        // With no map panel open, the common top bar is shown as the flight target and hidden
        // again in afterMoveAnimation.
        mapTop = TaskMapPanel.Current != null ? TaskMapPanel.Current.gameObject : null;
        if (mapTop == null)
        {
            commonTopUiPanelObj.SetActive(true);
            pos = commonTopUiPanelObj.transform.Find("commonBgLaout/coinBgSp/coinIcon").position;
        }
        else
        {
            pos = TaskMapPanel.Current.TempCoinObj.transform.position;
        }
        SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(coinNumTextObj.transform.position,
        pos, BrPropId.Coins);
        Invoke("afterMoveAnimation", 1.5f);
        SaStaRecord.TDOnReward(500.0, "login");
    }

    void afterMoveAnimation()
    {
        if (mapTop == null)
        {
            commonTopUiPanelObj.SetActive(false);
        }
        BgAnimation script = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        script.finishCall = continueFun;
        script.PalyEixtAnimation();
    }

    public void continueFun()
    {
        if (success != null)
        {
            success();
        }
        isButtonEnable = true;
        Destroy(gameObject);
    }
}
