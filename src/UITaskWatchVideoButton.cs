/*
 * Plays a button sound and opens the free coin panel when the attached Button is clicked; the
 * panel's finish and close callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;

public class UITaskWatchVideoButton : MonoBehaviour
{
    void Start()
    {
        // Needs a Button on the same GameObject.
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    void OnDestroy()
    {
    }

    public void OnClick()
    {
        SaSFX.Current.PlayButtonSound();
        OnWatchVideo();
    }

    public void OnWatchVideo()
    {
        SaUIMgr.Current.showFreeCoinPanel(OnWatchVideoFinished, OnWatchVideoClose);
    }

    private void OnWatchVideoFinished(int coins)
    {
    }

    private void OnWatchVideoClose(UIDialog dialog, string button)
    {

    }
}
