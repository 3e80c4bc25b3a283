/*
 * Keeps the daily bonus button's Image2 child visible while HasDailyBonus is true, checking on
 * Start and then about once a second. A click opens the daily award panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskDailyBonusButton : MonoBehaviour {

    public float time;

	// Use this for initialization
	void Start () {
		refreshNum();
		UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
		button.onClick.AddListener(OnClick);
        if (UIDailyBonus.HasDailyBonus())
        {
            transform.Find("Image2").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Image2").gameObject.SetActive(false);
        }
	}
	void Update () {
        time += Time.deltaTime;
        if (time > 1)
        {
            refreshNum();

            // Resetting to 0 drops the time past one second, so checks drift slightly later than
            // once per second.
            time = 0;
        }
	}

	private void refreshNum() {
        if (UIDailyBonus.HasDailyBonus())
        {
            transform.Find("Image2").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Image2").gameObject.SetActive(false);
        }
	}
	public void OnClick() {
		SaSFX.Current.PlayButtonSound();
        SaUIMgr.Current.showDailyAwardPanel(null, null);
	}
}
