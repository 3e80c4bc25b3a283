/*
 * Keeps a label showing the user's star count. It fills the label once in Start and, while
 * enabled, listens to the UI manager's refreshUI event, reacting only to Stars refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Star : MonoBehaviour
{

    public Text starText;


    private void Start()
    {
        RefreshStar(RefreshUIType.Stars);//刷新星星
    }

    private void OnEnable()
    {
        if (null != SaUIMgr.Current)
        {
            SaUIMgr.Current.refreshUI += RefreshStar;//刷新星星
        }
    }

    /// <summary>
    /// The OnDisable
    /// </summary>
    private void OnDisable()
    {
        // Unsubscribing here stops the manager from calling a disabled label.
        if (null != SaUIMgr.Current)
        {
            SaUIMgr.Current.refreshUI -= RefreshStar;//刷新星星
        }
    }

    private void RefreshStar(RefreshUIType uiType, int add = 0)
    {
        if (uiType == RefreshUIType.Stars)
        {
            starText.text = string.Empty + UIUserDatasMgr.GetInstance().Stars;//显示当前星星数量
        }
    }
}
