using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

#if DUPLICATE_DECLARATION // the built copy is in GameDelegates.cs
public delegate void BuyIAPNewPlayerCallBack();
#endif

/// <summary>
/// Reward reveal shown after a purchase. SetIAPData must be called before Start runs, since Start
/// reads iapData to decide what to show.
/// </summary>
public class IAPBuyCompletePanel : MonoBehaviour {

    public GameObject bgObj;

    public Button okButton;

    //光效
    public GameObject lightBg;

    //收到的道具滚动
    public List<Image> toolIconList;

    public List<Text> toolCountList;

    public List<HorizontalLayoutGroup> layouts;

    private UIIAPDataNewPlayer uiIAPDataNewPlayer;

    //道具数量
    private int toolCount;

    private int index = 0;

    private int coinNum;

    public BuyIAPNewPlayerCallBack CallBack;

    private UIIAPData iapData;

	/// <summary>
	/// Hides every row and slot first, so only the slots for this purchase become visible; slots
	/// are then set to scale zero so showTools can grow them in.
	/// </summary>
	void Start () {
        //全部隐藏
        for (int i = 0; i < layouts.Count; i++)
        {
            layouts[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < toolIconList.Count; i++)
        {
            toolIconList[i].gameObject.SetActive(false);
            toolCountList[i].gameObject.SetActive(false);
        }

        if (iapData is UIIAPDataNewPlayer)
        {
            uiIAPDataNewPlayer = iapData as UIIAPDataNewPlayer;

            List<BrPropId>rewardType = uiIAPDataNewPlayer.toolsTypes;
            //显示几个道具
            toolCount = uiIAPDataNewPlayer.toolsTypes.Count;

            // Rows hold two items each, so the row count rounds up: 3 items need 3/2 + 3%2 = 2
            // rows, 4 items need 2.
            int num = toolCount / 2 + toolCount % 2;
            //初始布局
            for (int i = 0; i < num; i++)
            {
                layouts[i].gameObject.SetActive(true);
            }

            // Assumes toolIconList, toolCountList and toolsNums each have at least toolCount
            // entries.
            for (int i = 0; i < toolCount; i++)
            {
                toolIconList[i].gameObject.SetActive(true);
                toolCountList[i].gameObject.SetActive(true);

                toolIconList[i].transform.localScale = new Vector3(0f, 0f, 0f);
                toolCountList[i].transform.localScale = new Vector3(0f, 0f, 0f);

                //图标赋值
                toolIconList[i].sprite = GetStageData.GetToolSpriteByPropId(uiIAPDataNewPlayer.toolsTypes[i]);

                toolCountList[i].text = "x " + uiIAPDataNewPlayer.toolsNums[i];

                // Only the coins entry feeds coinNum; if the bundle has no coins, coinNum stays 0
                // and the coin display gets nothing.
                if (rewardType[i] == BrPropId.Coins)
                {
                    coinNum = uiIAPDataNewPlayer.toolsNums[i];
                }
            }           
        }
        else if (iapData is UIIAPDataGoldReserve)
        {
            toolCount = 1;
            layouts[0].gameObject.SetActive(true);
            toolIconList[0].gameObject.SetActive(true);
            toolCountList[0].gameObject.SetActive(true);

            toolIconList[0].transform.localScale = new Vector3(0f, 0f, 0f);
            toolCountList[0].transform.localScale = new Vector3(0f, 0f, 0f);

            toolIconList[0].sprite = GetStageData.GetToolSpriteByPropId(BrPropId.Coins);

            UIIAPDataGoldReserve iapData1 = iapData as UIIAPDataGoldReserve;
            toolCountList[0].text = "x " + iapData1.coinNum;

            coinNum = iapData1.coinNum;
        }
        else
        {
            toolCount = 1;
            layouts[0].gameObject.SetActive(true);
            toolIconList[0].gameObject.SetActive(true);
            toolCountList[0].gameObject.SetActive(true);

            toolIconList[0].transform.localScale = new Vector3(0f, 0f, 0f);
            toolCountList[0].transform.localScale = new Vector3(0f, 0f, 0f);

            toolIconList[0].sprite = GetStageData.GetToolSpriteByPropId(BrPropId.Coins);

            UIIAPDataNormal iapData2 = iapData as UIIAPDataNormal;
            toolCountList[0].text = "x " + iapData2.coinNum;

            coinNum = iapData2.coinNum;
        }

        // Reveals one slot every 0.2 s, starting after 0.1 s, until showTools cancels the repeat
        // on the last slot.
        InvokeRepeating("showTools", 0.1f, 0.2f);

    }

    /// <summary>
    /// Called by InvokeRepeating; index advances one slot per call and stops at toolCount - 1.
    /// </summary>
    public void showTools() 
    {
        int multiple = 1;
        //如果是一个道具的
        if(toolCount == 1)
        {
            toolIconList[index].transform.GetComponent<RectTransform>().pivot = new Vector2(1f, 0.5f);
            toolCountList[index].transform.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
            multiple = 2;
        }

        ItweenUI ani = toolIconList[index].GetComponent<ItweenUI>();

        ani.ScaleChange(0f, multiple, "easeOutBack", 0.4f, 0f);

        ItweenUI ani2 = toolCountList[index].GetComponent<ItweenUI>();

        ani2.ScaleChange(0f, multiple, "easeOutBack", 0.4f, 0f);

        // The light effect waits for the last count tween to finish, not the first.
        if (index == toolCount - 1)
        {
            CancelInvoke();
            ani2.callBackNoKey = showLightBg;
        }
        else
        {
            index++;
        }
    }

    //播放光效
    private void showLightBg() 
    {
        SaSFX.Current.PlayGetRewardSound();
        lightBg.SetActive(true);
        lightBg.transform.localScale = new Vector3(0f, 0f, 0f);

        ItweenUI ani = lightBg.GetComponent<ItweenUI>();

        ani.ScaleChange(0f, 1f, "easeOutBack", 0.4f, 0f);

        showOkButton();
    }

    private void showOkButton() 
    {
        okButton.GetComponent<ItweenUI>().ScaleChange(0f, 1f, "easeOutBack", 0.6f, 0.6f);
    }

    /// <summary>
    /// The panel is destroyed only after the background exit animation ends; the callback, coin
    /// update and fly effect run at once, before that.
    /// </summary>
    public void Ok()
    {
        SaUIMgr.Current.PlayButtonSound();

        BgAnimation bgAni = bgObj.GetComponent("BgAnimation") as BgAnimation;
        bgAni.finishCall = closeObj;
        bgAni.PalyEixtAnimation();

        if (CallBack != null)
        {
            CallBack();
        }

        //金币飞向金币框  数量增加
        GameObject obj = TaskMapPanel.Current.TempCoinObj;
        // The new-player flag is cleared here, so it only affects the first OK after the purchase
        // that set it.
        if (UIIAPDataMgr.GetInstance().IsBuyIAPNewPlayerPanel())
        {
            obj= TaskMapPanel.Current.TempCoinObj;
            UIIAPDataMgr.GetInstance().SetBuyIAPNewPlayerPanel(false);    
            SaUIMgr.Current.RefreshUI(RefreshUIType.Coins, coinNum);
        }
        else
        {
            UIIAPPanel iapPanel = GameObject.Find("IAPPanel(Clone)").GetComponent<UIIAPPanel>();
            // The counter starts from the total minus the reward and counts up by coinNum over 0.5
            // s, so it assumes Coins already includes the reward.
            iapPanel.AddNum(UIUserDatasMgr.GetInstance().Coins - coinNum, coinNum, 0.5f);//传这个值，是永远的加

            SaUIMgr.Current.RefreshUI(RefreshUIType.Coins, coinNum);
        }

        SaUIMgr.Current.ShowGetCoinsFlyCoinsIconToTop(toolIconList[0].transform.position, obj.transform.position, BrPropId.Coins);        
    }

    private void closeObj()
    {
        Destroy(gameObject);
    }

    public void SetIAPData(UIIAPData iapData) 
    {
        this.iapData = iapData;
    }
}
