/*
 * Handles the Facebook login button. A click either asks the UI manager to log in or, when the
 * account already has login rewards, treats the player as logged in at once. On success it
 * refreshes the player icon, requests the level rank, notifies the login task and destroys the
 * button. On failure it only clears isOnLogin, so the button works again.
 */
using UnityEngine;
using UnityEngine.UI;

//This only FacebookLogin button for first time app launch
public class UITaskFacebookLoginButton : MonoBehaviour 
{
    Button btn;
    public GameObject buttonBgObj;
    public GameObject coinNumObj;
    bool isOnLogin;

    void Start()
    {
        btn = GetComponent<Button>();
        SaFBData.Current.eventLoginAccount += OnLoginResult;
        btn.onClick.AddListener(OnClick);
    }

    void OnDestroy()
    {
        if (SaFBData.Current)
        {
            SaFBData.Current.eventLoginAccount -= OnLoginResult;
        }
    }

    void OnLoginResult(bool success)
    {
        if (success)
        {
            PlayerMoveAni player = CRScaleCanvas.Canvas.transform.Find("ScrollPanel/PlayerLayer/Player").GetComponent<PlayerMoveAni>();
            player.RefreshPlayerIcon();
            UITaskOverFriends.RequestLevelRank();
            UITaskFacebookLogin.SetFacebookIsLogin();
            btn.transform.parent = null;
            Destroy(btn.gameObject);
        }
        else
        {
            isOnLogin = false;
        }
    }

    public void OnClick()
    {
        // isOnLogin ignores further clicks while a login is in progress.
        if (isOnLogin)
            return;

        isOnLogin = true;
        SaSFX.Current.PlayButtonSound();
        bool haveReward = SaFBData.Current.Account.IsLoginRewards;
        if (!haveReward) // login FB.
        {
            SaUIMgr.Current.Login();
        }
        else// when playing the game, trying to login.
        {
            OnLoginResult(true);
        }
    }
}
