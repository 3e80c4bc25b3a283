/*
 * Dialog that writes overNum to its text on Start, so overNum must be set before then;
 * closeCallBack destroys the dialog object.
 */
using EasyMobile;
using UnityEngine;

public class ScoreOverFriendNumPannel : SaDialog
{
    public int overNum = 0;
    public ArtText overNumText;
    protected void Start()
    {
        base.Start();
        overNumText.text = overNum.ToString();
    }
    void Update()
    {

    }
    public void closeCallBack()
    {
        Destroy(this.gameObject);
    }
    public void onShareCall()
    {
      
    }
}
