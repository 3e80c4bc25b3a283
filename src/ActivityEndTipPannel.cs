/*
 * A dialog for an activity tip. Close plays the close sound and destroys the dialog object; the
 * reward button only plays the button sound.
 */
using UnityEngine;

using DG;
using UnityEngine.UI;
using I2.Loc;



public class ActivityEndTipPannel : SaDialog {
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

    public void onGetrewardCall()
    {
        SaUIMgr.Current.PlayButtonSound();
    }
}
