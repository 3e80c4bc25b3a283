/*
 * Fetches the starter-pack data from UIIAPDataMgr, tags it with this object's pageId and picks one
 * of four panel prefabs by how many tools the pack holds. It then fills and wires the new
 * BuyIAPNewPlayerPanel and parents it under this object.
 */
using UnityEngine;
using UnityEngine.UI;
public class BuyIAPNewPlayerPanelContent : MonoBehaviour
{
	public GameObject prefabIAPNewPlayer1;
	public GameObject prefabIAPNewPlayer2;
	public GameObject prefabIAPNewPlayer3;
	public GameObject prefabIAPNewPlayer4;
	private GameObject prefabIAPNewPlayer;
	private UIIAPDataNewPlayer  newPlayerData;
	public SaStaIapPageId pageId;


	public void showBuyIAPNewPlayerPanel (BuyIAPNewPlayerCallBack callback)
	{
		//加载新手礼包的面板
		//获取新手礼包数据
		newPlayerData = UIIAPDataMgr.GetInstance ().GetNewPlayerPackageIAP ();

		newPlayerData.pageId = pageId;
		int count = newPlayerData.toolsTypes.Count;
		// Prefab choice by tool count: 0 to 2 tools use prefab 1, 3 to 4 use prefab 2, 5 to 6 use
		// prefab 3, and anything above 6 uses prefab 4. For example, 5 tools gives prefab 3.
		if (count <= 2) {
			prefabIAPNewPlayer = Instantiate (prefabIAPNewPlayer1);
		} else if (count > 2 && count <= 4) {
			prefabIAPNewPlayer = Instantiate (prefabIAPNewPlayer2);
		} else if (count > 4 && count <= 6) {
			prefabIAPNewPlayer = Instantiate (prefabIAPNewPlayer3);
		} else {
			prefabIAPNewPlayer = Instantiate (prefabIAPNewPlayer4);
		}
		prefabIAPNewPlayer.GetComponent<BuyIAPNewPlayerPanel>().SetUIIAPDataNewPlayerData (newPlayerData);
		prefabIAPNewPlayer.GetComponent<BuyIAPNewPlayerPanel>().CallBack = callback;

		// Passing false keeps the prefab's local layout. Because the panel's closeObj destroys its
		// parent, closing the panel also removes this content object.
		prefabIAPNewPlayer.transform.SetParent (this.transform,false);
	}
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}


}
