/*
 * Binds a button, taken from the field or from this object, so that a click opens SaFBUIMgr's
 * send-request dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBAskLives : MonoBehaviour {
	public Button btFB;
	
	// Use this for initialization
	void Start () {
		if(null == btFB) {
			btFB = GetComponent<Button> ();
		}
		if (null != btFB) {
			// Removing before adding keeps a single listener.
			btFB.onClick.RemoveListener(onClickFB);
			btFB.onClick.AddListener(onClickFB);
		}
	}
	
	public void onClickFB() {
		SaFBUIMgr.Current.ShowFBSendReqDialog ();
	}
}
