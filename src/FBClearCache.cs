/*
 * On click, clears SaFBData's test cache and blanks the stored push update time.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBClearCache : MonoBehaviour {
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
		SaFBData.Current.TestClearCache();

		//clear all push type time
		PlayerPrefs.SetString("SaPush_UpdateTime", string.Empty);
		// Save writes the blanked key to disk at once instead of waiting for quit.
		PlayerPrefs.Save();
	}
}
