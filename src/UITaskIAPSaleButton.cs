/*
 * A map button for the new-player sale that shows the time left and opens the sale panel when
 * clicked. It subscribes to the sale task's refresh and finished events in Start and removes both
 * in OnDestroy, so the task's updates drive the label and its finish event removes the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskIAPSaleButton : MonoBehaviour
{
    public Text timeText;
    void Start () 
	{
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(OnClick);

        UITaskIAPSale currentButton = UITasksMgr.GetInstance().GetTaskById((int)eTaskId.IAPSale) as UITaskIAPSale;
        currentButton.eventRefreshCountDown += RefreshTime;
        currentButton.eventTaskFinished += TaskFinished;
        RefreshTime();
	}

    void OnDestroy()
    {
        UITaskIAPSale currentButton = UITasksMgr.GetInstance().GetTaskById((int)eTaskId.IAPSale) as UITaskIAPSale;
        currentButton.eventRefreshCountDown -= RefreshTime;
        currentButton.eventTaskFinished -= TaskFinished;
    }

    void RefreshTime()
    {
        float countDown = UITaskIAPSale.Current.GetCountDown();
        // Formats seconds as HH:MM:SS: 3725.6 seconds floors to 3725 and gives 01:02:05. Hours are
        // not capped at 24.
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
        SaUIMgr.Current.showBuyIAPNewPlayerPanelContent(null, SaStaIapPageId.Map);
	}

}
