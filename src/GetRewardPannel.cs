/*
 * Shows a reward popup that plays a pop sound on start. The share button toggles selectedImg on
 * and off, and closing plays a sound and destroys the panel.
 */
using UnityEngine ;
using UnityEngine.UI ;

public class GetRewardPannel : SaDialog
{
    public GameObject selectedImg;
    public int activityId;

    protected override void Start()
    {
        base.Start();
        SaUIMgr.Current.PlayPoPSound();
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void closeCallBack()
    {
        SaUIMgr.Current.PlayCloseSound();
        Destroy(this.gameObject);
    }

    public void onGetrewardCall()
    {
        SaUIMgr.Current.PlayButtonSound();

        if(selectedImg.activeSelf)
        {
        }
    }


    public void onShareCall()
    {
        SaUIMgr.Current.PlayButtonSound();

        if(selectedImg.activeSelf)
        {
            selectedImg.SetActive(false);
        }
        else
        {
            selectedImg.SetActive(true);
        }
    }
}
