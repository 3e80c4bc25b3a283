/*
 * A map button for the shop task that shows a countdown and opens the sale panel when clicked. It
 * subscribes to the shop task's refresh and finished events in Start and removes them in
 * OnDestroy, so shop updates refresh the label and the finish notice removes the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskIAPShopButton : MonoBehaviour
{
    public Text timeText;
	void Start()
	{
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(OnClick);

        UITaskIAPShop.Current.eventRefreshCountDown += RefreshTime;
        UITaskIAPShop.Current.eventTaskFinished += TaskFinished;
        RefreshTime();
    }

    void OnDestroy()
    {
        UITaskIAPShop.Current.eventRefreshCountDown -= RefreshTime;
        UITaskIAPShop.Current.eventTaskFinished -= TaskFinished;
    }

    void RefreshTime()
    {
        // The sale countdown is read whether or not that sale is active, and the top sale's
        // countdown replaces it only when that offer is active and its countdown is longer.
        float countDown = UITaskIAPSale.Current.GetCountDown();
        if(UITaskIAPTop.Current.GetHasIAPSale())
        {
            float fireCountDown = UITaskIAPTop.Current.GetCountDown();
            countDown = Mathf.Max(countDown, fireCountDown);
        }
        string remainTimeStr = string.Format("{0:D2}", Mathf.FloorToInt(countDown) / 3600) + ":"
                                    + string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) / 60) + ":"
                                    + string.Format("{0:D2}", Mathf.FloorToInt(countDown % 3600) % 60);
        timeText.text = remainTimeStr;
    }

    void TaskFinished()
    {
        // Detaches the button, then destroys it.
        transform.parent = null;
        Destroy(gameObject);
    }

	public void OnClick()
	{
        SaSFX.Current.PlayButtonSound();
        SaUIMgr.Current.showSalePanel(null, SaStaIapPageId.Map);         
	}
}
