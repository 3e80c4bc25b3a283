/*
 * Runs the settings dialog. Start hides the side menu, sets the sound and music toggles from
 * SaSFX, and lays out the Facebook connect row and the notification row. OnEnable and OnDisable
 * keep the panel subscribed to the platform's notification-status replies. Button handlers save
 * sound choices to PlayerPrefs, log in or out through SaUIMgr, open rating feedback and ask for
 * notification permission. The connectEnable flag lets only one login or logout run at a time.
 * Closing by button, or after a successful login, plays the background exit animation before
 * closeObj destroys the panel; a logout destroys it at once.
 */
using DG;
using I2.Loc;
using Ixberex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SettingPanel : SaDialog
{
	public Close closePanel;

	public GameObject sound;

	public GameObject audios;

	public GameObject fbLogo;

	public Text fbtext;

	public GameObject bgPannelObj;

	public GameObject connectObj;

	public GameObject notificationObj;

	public GameObject buttonLayOutObj;

	public GameObject middleButtonObj;

	public Text textTitle;

	private bool isFirstLogoIn;

	public bool isStart = true;

    private bool isClick;
	/// <summary>
	/// Set false while a Facebook login or logout is pending, so repeated taps are ignored until a
	/// result handler sets it back.
	/// </summary>
	private bool connectEnable = true;

    private float duration;

	/// <summary>
	/// Facebook availability, read from SaGameConfig in Start. A value of 0 hides the connect row,
	/// and only 1 selects the Facebook layouts in updateConnectStatus.
	/// </summary>
	private int bHaveFb = 0;

	/// <summary>
	/// Counts sound-toggle clicks for the cheat shortcut in IsSoundButton. It is never reset, so
	/// every click from the seventh on repeats the shortcut.
	/// </summary>
	private int onclickTimes;

    protected void Start()
    {
		TSingleton<EventSystem>.S.Send(eUILevelMapMessage.HIDE_SIDE_MENU);

        base.Start();
        SaUIMgr.Current.PlayPoPSound();
        isStart = false;
		// bHaveFb must be set before updateFbBubbbonStatus runs, because that method reads it to
		// decide whether the connect row is shown.
		bHaveFb = SaGameConfig.GetISFBOpen();
        updateFbBubbbonStatus();
        updateSoundVoiceButtonStatus();

		if ( TConst.OpenCheat && null!=textTitle )
		{
			// The format string uses only argument 1, so the title is replaced by "AB:" followed
			// by the version string.
			textTitle.text = string.Format( "AB:{1}", textTitle.text, DGSta.GetABVersion() );
		}
		// Lays the panel out as if notifications are on; the platform query sent in OnEnable can
		// later call OnQueryNoticeSetting with the real state.
		OnQueryNoticeSetting( true );
    }

	protected void OnDestroy()
	{
		base.OnDestroy();

		if (null != SaFBData.Current)
		{
			// Removes a login handler left by an unfinished OnFacebook call, so the account data
			// does not call back into a destroyed panel.
			SaFBData.Current.eventLoginAccount -= this.OnLoginResult;
		}

		// Restores the side menu that Start hid.
		TSingleton<EventSystem>.S.Send(eUILevelMapMessage.SHOW_SIDE_MENU);
	}

	protected void OnEnable()
	{
		base.OnEnable();

		// This subscription is paired with the removal in OnDisable, and the platform's reply
		// arrives through OnQueryNoticeSetting.
		Platform.UnityMessenger.eventQueryNotificatonSetting += OnQueryNoticeSetting;
        DDJni.QueryNotificationSetting();
	}

	protected void OnDisable()
	{
		base.OnDisable();
		Platform.UnityMessenger.eventQueryNotificatonSetting -= OnQueryNoticeSetting;
	}

	private void OnQueryNoticeSetting( bool open )
	{
		updateNotificationStatus( open );
	}

	private void update()
	{
		// Polls the platform notification setting about once a second by adding up frame time.
		duration += Time.deltaTime;
		if (duration >= 1f)
		{
			duration = 0f;
            DDJni.QueryNotificationSetting();
		}
	}

    private void updateSoundVoiceButtonStatus()
    {
        if ( !SaSFX.IsSoundOn() )
        {
            sound.transform.GetComponent<Toggle>().isOn = false;
        }
        else
        {
            sound.transform.GetComponent<Toggle>().isOn = true;
        }

        if ( !SaSFX.IsMusicOn() )
        {
            audios.transform.GetComponent<Toggle>().isOn = false;
        }
        else
        {
            audios.transform.GetComponent<Toggle>().isOn = true;
        }
    }

	public void updateFbBubbbonStatus()
	{
		// When IsLoginRewards is false the coin panel is shown; otherwise it is hidden.
		isFirstLogoIn = SaFBData.Current.Account.IsLoginRewards;

		GameObject coinBgObj = connectObj.transform.Find( "CoinsPanel" ).gameObject;
		GameObject textObj   = connectObj.transform.Find( "ConnectText" ).gameObject;
		if ( 0 == bHaveFb )
		{
			connectObj.SetActive( false );
		}
		else
		{
			if ( !isFirstLogoIn )
			{
				coinBgObj.SetActive( true );
			}
			else
			{
				coinBgObj.SetActive( false );
			}

			// The label follows the current state: "Logout" while logged in and "Connect"
			// otherwise, both taken from the localization table.
			if ( SaFBData.Current.IsLogin() )
			{
                textObj.GetComponent<Text>().text = ScriptLocalization.Get("Logout");
			}
			else
			{
                textObj.GetComponent<Text>().text = ScriptLocalization.Get("Connect");
			}
		}
	}

	private void okObj()
	{
	}

    public void OnFacebook()
    {
		if ( !connectEnable )
		{
			return;
		}
        this.PlayButtonSound();
		connectEnable = false;
        // The current login state picks the action, and the matching result handler resets
        // connectEnable.
        if (SaFBData.Current.IsLogin())
        {
            SaFBData.Current.eventLogoutAccount += this.OnLogout;
            SaUIMgr.Current.Logout();
        }
        else
        {
            SaFBData.Current.eventLoginAccount += this.OnLoginResult;
            SaUIMgr.Current.Login();
        }
    }

	private void OnLogout()
	{
		connectEnable = true;

		// Unity's bool check on this component is false once it is destroyed, so a logout reply
		// that arrives after the panel closed does not destroy it again.
		if ( this )
		{
			GameObject.Destroy( this.gameObject );
		}
	}

	private void OnLoginResult( bool success )
    {
		connectEnable = true;

        // Unsubscribes on every result, so a later login elsewhere does not reach this panel.
        SaFBData.Current.eventLoginAccount -= this.OnLoginResult;

		GameObject textObj = connectObj.transform.Find( "ConnectText" ).gameObject;
        // On failure the panel stays open, and connectEnable is already reset so the user can try
        // again.
        if (success)
        {
            BgAnimation bgPannelPanelAnimation = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
            bgPannelPanelAnimation.finishCall = this.closeObj;
            bgPannelPanelAnimation.PalyEixtAnimation();
        }
    }

    private void CloseEnable()
    {
    }

    public void FbButtonDownState()
    {
        this.PlayButtonSound();
    }

    public void FbButtonUpState()
    {
        //do nothing
    }

    public void FbButtonExitState()
    {
        // Chooses the logo sprite by comparing the label with the localized "Connect" string, so
        // the sprite matches what the label currently says. The text colour and outline are then
        // reset to white and half-transparent black.
        if (this.fbtext.text == I2.Loc.ScriptLocalization.Get("Connect"))
        {
            this.fbLogo.transform.GetComponent<Image>().sprite = (Resources.Load("UI/Sprites/singleMain/ui_fm_0", typeof(Sprite)) as Sprite);
        }
        else
        {
            this.fbLogo.transform.GetComponent<Image>().sprite = (Resources.Load("UI/Sprites/singleMain/ui_fm_0_1", typeof(Sprite)) as Sprite);
        }

        this.fbtext.color = new Color32(255, 255, 255, 255);

        fbtext.GetComponent<Outline>().effectColor = new Color32(0, 0, 0, 128);
    }

    public void IsSoundButton(GameObject obj)
	{
        if( obj.transform.GetComponent<Toggle>().isOn ) {
            // The sound choice is saved under keySound as 1 or 0. Only turning it on plays the
            // click, because turning it off also stops the sounds that are playing.
            PlayerPrefs.SetInt("keySound", 1);
            this.PlayButtonSound();
        } else {
            PlayerPrefs.SetInt("keySound", 0);
			SaUIMgr.Current.SoundStop(null);
        }

        if ( TConst.OpenCheat )
        {
            ++onclickTimes;

            // Cheat shortcut. From the seventh click on, it saves every level from the account's
            // MaxLevel up to three below GetMaxLevel, unlocks the map roll and reloads TaskMap.
            // For example, MaxLevel 10 and GetMaxLevel 15 save levels 10, 11 and 12.
            if ( onclickTimes >= 7 )
            {
                int Level = SaFBData.Current.Account.MaxLevel;

                int maxLevel = UIDatasMgr.GetInstance().GetMaxLevel();

                for ( int i = Level, j = maxLevel-2; i < j; i++ )
                {
                    UIUserDatasMgr.SaveGameLevelData( i, 3, 100, true );
                }

                UIUserDatasMgr.GetInstance().SetUnlockMapRoll();

                SaLoadingTransition.GetInstance().TransitionSceneAsync( "TaskMap", SaLoadingTransition.TransitionType.LoadingAnimation );
            }
        }
    }

    public void IsAudioOnButton(GameObject obj)
	{
        if( obj.transform.GetComponent<Toggle>().isOn ) {
            // The music choice is saved under keyAudio, and music starts or stops right away.
            PlayerPrefs.SetInt("keyAudio", 1);
            this.PlayButtonSound();
			SaUIMgr.Current.AudioPlay(null);
        } else {
            PlayerPrefs.SetInt("keyAudio", 0);
			SaUIMgr.Current.AudioStop(null);
        }
    }

    public void SetSettingPanelClose()
    {
		SaUIMgr.Current.PlayCloseSound();

		// The closePanel delegate runs before the exit animation starts, not after the panel is
		// destroyed.
		if ( null!= closePanel )
		{
			closePanel();
		}

        BgAnimation bgPannelPanelAnimation = bgPannelObj.GetComponent("BgAnimation") as BgAnimation;
        bgPannelPanelAnimation.finishCall = this.closeObj;
        bgPannelPanelAnimation.PalyEixtAnimation();
    }

    private void closeObj()
    {
		isClick = false;
		GameObject.Destroy( this.gameObject );
    }

    public void RateUs()
    {
        PlayButtonSound();
        // Opens the feedback dialog. Cancel does nothing, and a submitted rating goes to
        // FeedBackCallFun.
        SaUIMgr.Current.ShowFeedBack(this.CanCelFeedBackCallFun, this.FeedBackCallFun);
    }

    private void CanCelFeedBackCallFun()
    {

    }

    private void FeedBackCallFun(int starNum, string feedContentStr)
    {
        // A rating below 4 sends the text, the rating and the highest stage as a review; 4 or more
        // calls DDJni.GotoRateApp instead.
        if (starNum < 4)
        {
            DGSta.OnUserReviews(feedContentStr, starNum, UIUserDatasMgr.getMaxStageLevel());
        }
        else
        {
            DDJni.GotoRateApp();
        }
    }

    public void PlayButtonSound()
    {
        SaUIMgr.Current.PlayButtonSound();
    }

    public void NotificationOffCallBack()
    {
        PlayButtonSound();

        DDJni.DoNotificationAuthorization();

		// The authorization request is sent on every tap, but OnOpenSystemPush runs only while
		// SaPush.IsInformed is false, and the flag is then set.
		if ( !SaPush.IsInformed )
		{
			SaPush.IsInformed = true;
			UITasksMgr.GetInstance().OnOpenSystemPush();
		}
    }

    private void updateNotificationStatus(bool isOpen)
    {
        GameObject textObj = notificationObj.transform.Find("NotificationsText").gameObject;
        GameObject imageObj = notificationObj.transform.Find("NoSoundImage").gameObject;
        // When notifications are open the reminder row is hidden; when they are closed it is shown
        // with the localized "Notifications OFF" text.
        if (isOpen)
        {
            notificationObj.SetActive(false);
        }
        else
        {
            notificationObj.SetActive(true);
            textObj.GetComponent<Text>().text = ScriptLocalization.Get("Notifications OFF");
        }

        // The button positions depend on whether that row is visible.
        updateConnectStatus(isOpen);
    }

	private void updateConnectStatus(bool isOpen)
	{
		// Chooses one of four fixed layouts by notification state and Facebook availability, and
		// any bHaveFb other than 1 uses the non-Facebook positions. For example, notifications on
		// with Facebook puts the button group at y -178 and the middle button at y 106.
		if ( isOpen )
		{
			if ( 1 == bHaveFb )
			{
				buttonLayOutObj.transform.localPosition = new Vector3(14, -178, 0);
				middleButtonObj.transform.localPosition = new Vector3(26, 106, 0);
			}
			else
			{
				buttonLayOutObj.transform.localPosition = new Vector3(14, -112, 0);
				middleButtonObj.transform.localPosition = new Vector3(26, 82, 0);
			}
		}
		else
		{
			if ( 1 == bHaveFb )
			{
				buttonLayOutObj.transform.localPosition = new Vector3(14, -109, 0);
				middleButtonObj.transform.localPosition = new Vector3(26, 139, 0);
			}
			else
			{
				buttonLayOutObj.transform.localPosition = new Vector3(14, -75, 0);
				middleButtonObj.transform.localPosition = new Vector3(26, 98, 0);
			}
		}
	}

    public void changeNameCallBack()
    {
        SaUIMgr.Current.PlayButtonSound();
        // Opens the head-icon chooser with no callback.
        SaUIMgr.Current.showChooseHeadIconPanel(null);
    }
}
