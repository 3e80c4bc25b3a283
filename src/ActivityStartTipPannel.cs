/*
 * A dialog for an activity start tip. Both the close and continue callbacks play their own sound,
 * then destroy the dialog's game object.
 */
using UnityEngine;

using DG;
using UnityEngine.UI;
using I2.Loc;

public class ActivityStartTipPannel : SaDialog {
    public int activityId;


    protected void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void closeCallBack()
    {
        SaUIMgr.Current.PlayCloseSound();
        GameObject.Destroy(this.gameObject);
    }

    public void onContinueCall()
    {
        SaUIMgr.Current.PlayButtonSound();
        GameObject.Destroy(this.gameObject);
    }
}
