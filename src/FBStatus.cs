/*
 * Turns a button into a login/logout toggle. A click calls SaUIMgr's Logout or Login, depending on
 * SaFBData's current login state. The label reads "logout" while logged in and "login" otherwise,
 * and it follows SaFBData's login and logout events. Those events are subscribed in Start and
 * OnEnable and dropped in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBStatus : MonoBehaviour {
	public Button btFB;
	public Text textFB;
	/// <summary>
	/// True while both SaFBData handlers are attached, so repeated RegisterEvent calls add them
	/// only once.
	/// </summary>
	private bool register = false;

	// Use this for initialization
	void Start () {
		if(null == btFB) {
			btFB = GetComponent<Button> ();
		}
		if (null == textFB && null != btFB) {
			// Falls back to a child named Text for the label; if there is none, label updates are
			// skipped.
			Transform trans = btFB.transform.Find("Text");
			if(null != trans){
				textFB = trans.GetComponent<Text>();
			}
		}
		if(null != btFB) {
			btFB.onClick.RemoveListener(onClickFBStatus);
			btFB.onClick.AddListener(onClickFBStatus);
		}
		RegisterEvent ();
		UpdateStatus(SaFBData.Current.IsLogin());
	}

	private void UpdateStatus(bool login) {
		if(null != textFB) {
			textFB.text = login ? "logout" : "login";
		}
	}
	
	private void RegisterEvent() {
		if (!register && null != SaFBData.Current) {
			register = true;
			SaFBData.Current.eventLoginAccount += OnLoginAccount;
			SaFBData.Current.eventLogoutAccount += OnLogoutAccount;
		}
	}
	
	private void UnRegisterEvent() {
		if (register && null != SaFBData.Current) {
			register = false;
			SaFBData.Current.eventLoginAccount -= OnLoginAccount;
			SaFBData.Current.eventLogoutAccount -= OnLogoutAccount;
		}
	}
	
	void OnEnable()
	{
		RegisterEvent ();
	}

	void OnDisable()
	{
		UnRegisterEvent ();
	}
	
	private void OnLoginAccount(bool success) {
		FBLog.Log("OnLoginAccount:success="+success);
		UpdateStatus(success);
	}
	
	private void OnLogoutAccount() {
		FBLog.Log("OnLogoutAccount");
		UpdateStatus(false);
	}

	public void onClickFBStatus() {
		// Subscribes again in case SaFBData.Current was still null when Start or OnEnable ran.
		RegisterEvent ();
		if(SaFBData.Current.IsLogin()) {
			SaUIMgr.Current.Logout ();
		}else {
			SaUIMgr.Current.Login ();
		}
	}
}
