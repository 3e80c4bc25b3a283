/*
 * A floating tip text. ShowTips sets the text and moves it up 50 units over 0.6 seconds, then
 * fades its alpha from 1 to 0 over 0.3 seconds. HideTips then runs hideCallBack, restores the
 * starting colour and position and deactivates the object. The disablied flag blocks new tips
 * until that sequence ends, so a tip asked for mid-animation is dropped, not queued.
 */
using UnityEngine;
using DG;

public class UnlockItemTips : MonoBehaviour
{
    public delegate void HideCallBack();

    public HideCallBack hideCallBack;

    private bool disablied = false;
    private Vector3 initialPos;
    private Color initialColor;
    private float moveY = 50;

    void Start()
    {
        // Captured in Start; HideTips puts the text back to these values after each tip.
        initialPos = transform.localPosition;
        initialColor = gameObject.GetComponent<UnityEngine.UI.Text>().color;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowTips(string tipsText)
    {
        if (disablied)    //防止动画播放的过程中再次出现
        {
            return;
        }
        else
            disablied = true;
        SaSFX.Current.PlayGetToolAgainn();
        gameObject.SetActive(true);
        gameObject.GetComponent<UnityEngine.UI.Text>().text = tipsText;

        iTween.MoveTo(gameObject,
                       iTween.Hash("y", initialPos.y + moveY,
                                 "islocal", true,
                                 "time", 0.6f,
                                 "oncomplete", "FadeOut",
                                 "oncompletetarget", gameObject
                                 ));
    }

    private void FadeOut()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                                        "from", 1,
                                        "to", 0,
                                        "onupdate", "AlphaChange",
                                        "onupdatetarget", gameObject,
                                        "easeType", "easeInBack",
                                        "time", 0.3f,
                                        "oncomplete", "HideTips",
                                        "oncompletetarget", gameObject
                                        ));
    }

    private void AlphaChange(float a)
    {
        Color color = gameObject.GetComponent<UnityEngine.UI.Text>().color;
        color.a = a;
        gameObject.GetComponent<UnityEngine.UI.Text>().color = color;
    }


    private void HideTips()
    {
        if (hideCallBack != null)
        {
            // Runs before the reset, while the text is still fully faded. The callback stays
            // assigned, so it fires again after the next tip unless it is replaced.
            hideCallBack();
        }
        gameObject.GetComponent<UnityEngine.UI.Text>().color = initialColor;
        transform.localPosition = initialPos;
        gameObject.SetActive(false);
        if (disablied)
        {
            // Cleared last, so a ShowTips call made from the callback above is still ignored.
            disablied = false;
        }
    }
}
