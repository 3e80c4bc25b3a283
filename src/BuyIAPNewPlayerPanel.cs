using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

#if DUPLICATE_DECLARATION // the built copy is in GameDelegates.cs
public delegate void BuyIAPNewPlayerCallBack();
#endif
/// <summary>
/// Starter-pack panel: shows the tools and price, starts the purchase and closes itself when the
/// purchase succeeds.
/// </summary>
public class BuyIAPNewPlayerPanel : MonoBehaviour
{
	public Text title;
	public Text percent;
	public Text price;
	public List<Image> toolIconList;
	public List<Text> toolCountList;

	private UIIAPDataNewPlayer newPlayerData;
	private int coinNum;
	public Button closeButton;
	public BuyIAPNewPlayerCallBack CallBack;
	// Use this for initialization
	void Awake ()
	{
		
	}

	void Start ()
	{
		SaSFX.Current.PlayDialogPop ();

		// Starts at zero scale so the BgAnimation enter animation grows it; the close button
		// appears only after that animation ends.
		transform.localScale = new Vector3 (0, 0, 0);
		closeButton.transform.localScale = new Vector3 (0, 0, 0);
		BgAnimation anim = (BgAnimation)this.gameObject.GetComponent ("BgAnimation");
		anim.enterFinishCall = EnterAnimationCallback;
		// The handler added here is removed in OnDestroy, so a destroyed panel gets no purchase
		// events.
		UIIAPDataMgr.GetInstance ().eventPurchaseSuccessed += OnPurchaseSuccessed;
	}
	void OnDestroy ()
	{
		UIIAPDataMgr.GetInstance ().eventPurchaseSuccessed -= OnPurchaseSuccessed;
	}
	void EnterAnimationCallback ()
	{
		
		ItweenUI scaleClose = closeButton.GetComponent<ItweenUI> ();
		scaleClose.ScaleChange (0, 0.6f, "easeOutBack", 0.4f, 0f);
	}
	public void SetUIIAPDataNewPlayerData (UIIAPDataNewPlayer data)
	{  
		//新手礼包数据
		newPlayerData = data;  
		//标题
		title.text = I2.Loc.ScriptLocalization.Get (newPlayerData.description);
		//百分比折扣
		percent.text = newPlayerData.percent + "%";

		//价格
		price.text = UIIAPDataMgr.GetInstance().GetIAPPriceOfProductId (newPlayerData.iapId, "$" + newPlayerData.price);

		//重置道具图标和文字
		for (int i = 0; i < toolIconList.Count; i++) {
			toolIconList [i].gameObject.SetActive (false);
			toolCountList [i].gameObject.SetActive (false);
		}
		//计算道具图标位置
		int count = newPlayerData.toolsTypes.Count;
		// With a single tool, the first icon and count are moved to y 0.
		if (count == 1) {
			toolIconList [0].transform.localPosition = new Vector3 (toolIconList [0].transform.localPosition.x, 0, 0);
			toolCountList [0].transform.localPosition = new Vector3 (toolCountList [0].transform.localPosition.x, 0, 0);
		}
		//显示道具图标和文字
		for (int i = 0; i < count; i++) {
			toolIconList [i].gameObject.SetActive (true);
			toolCountList [i].gameObject.SetActive (true);
			toolIconList [i].sprite = GetStageData.GetToolSpriteByPropId (newPlayerData.toolsTypes [i]);
			toolCountList [i].text = "x " + newPlayerData.toolsNums [i];
			if (newPlayerData.toolsTypes [i] == BrPropId.Coins) {
				coinNum = newPlayerData.toolsNums [i];
			}
		}
	}
	public void Close ()
	{
		SaSFX.Current.PlayButtonClose ();
		ClosePanel ();
		// The callback runs right away, while the exit animation is still playing.
		if(CallBack!=null){
			CallBack.Invoke();
		}
	}

	private void ClosePanel ()
	{
		BgAnimation anim = (BgAnimation)this.gameObject.GetComponent ("BgAnimation");
		anim.enterAnimationType = 0;
		anim.finishCall = closeObj;  
		anim.PalyEixtAnimation ();
	}

	void closeObj ()
	{
		Destroy (this.gameObject);
		// The parent is destroyed as well, which removes the container this panel was put under.
		Destroy (this.transform.parent.gameObject);
	}

	public void Buy ()
	{
		SaSFX.Current.PlayButtonSound ();
		//购买
		DDJni.Startpurchase (newPlayerData.iapId);

		//将IAP加入进购买队列
		UIIAPDataMgr.GetInstance ().AddPurchasingIAP (newPlayerData);

		SaStaRecord.TDOnChargeRequest (newPlayerData.iapId, newPlayerData.price, null);
	}

	/// <summary>
	/// Closes the panel, marks the starter pack as shown, puts the sale IAP on sale and shows the
	/// purchase-complete panel.
	/// </summary>
	private void OnPurchaseSuccessed (UIIAPData iapData)
	{
		//关闭
		ClosePanel ();

		//设置显示过新手购买礼包
		UIIAPDataMgr.GetInstance ().SetBuyIAPNewPlayerPanel (true);

		//设置IAP上线
		UITaskIAPSale.Current.SetIAPOnSale ();

        SaUIMgr.Current.showIAPBuyCompletePanel (iapData, CallBack);
	}
		
}
