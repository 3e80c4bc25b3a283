/*
 * On click, logs the remote push token, or a notice when it is empty, then logs the account
 * serialized as JSON.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBUserData : MonoBehaviour {
	public Button btFB;
	
	// Use this for initialization
	void Start () {
		if(null == btFB) {
			btFB = GetComponent<Button> ();
		}
		if (null != btFB) {
			btFB.onClick.RemoveListener(onClickFB);
			btFB.onClick.AddListener(onClickFB);
		}
	}
	
	public void onClickFB() {
		string pushToken = DGSta.GetRemotePushToken ();
		// Length is read directly, so the token must be non-null.
		if (pushToken.Length > 0) {
			FBLog.Log("push token:");
			FBLog.Log(pushToken);
		} else {
			FBLog.Log("No push token!!");
		}

		FBLog.Log("User data:\n"+SaFBData.Current.Account.ToJsonData(true).ToJson());
	}
}
