/*
 * Map button for the crown task. It shows a progress bar and text of stored crowns against the
 * current wheel target, plus a badge with how many wheel spins those crowns could pay for. A click
 * opens the lucky wheel panel. The crown task sets isUpdate and the callbacks before Start runs;
 * call2 fires at the click and call fires when the wheel panel reports back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG;
using Object = UnityEngine.Object;
using DG.Tweening;

public class UITaskCollectCrownsButton : MonoBehaviour {
    
	public CrwonsButtonCall call;
	public CrwonsButtonCall call2;
	public GameObject iconObj;
	
	public GameObject fill;
	public GameObject fillText;
	
	public GameObject openTint; //消耗皇冠提示
	/// <summary>
	/// When set before Start, the first refresh shows one crown fewer, and the flag is then
	/// cleared.
	/// </summary>
	public bool isUpdate = false;
	public Text openTintText;
	public GameObject BgAnimation;
	public GameObject backPanel;
	
	// Use this for initialization
	void Start () {
		Button btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
		
		if (isUpdate) {
			LastFillState();
			isUpdate = false;
		} else {
			RreshFillState();
		}

	}
	
	public void RreshFillState() {
		// Float division gives the bar fraction and the text, for example 3 of 10 crowns gives 0.3
		// and "3/10".
		fill.GetComponent<Slider>().value = UITaskCollectCrowns.GetRemainderCrowns () / (float)UITaskCollectCrowns.GetCrownTarget();
		fillText.GetComponent<Text>().text = UITaskCollectCrowns.GetRemainderCrowns () + "/" + UITaskCollectCrowns.GetCrownTarget();
		RefreshOpenTintText (UITaskCollectCrowns.GetRemainderCrowns());
	}
	
	public void LastFillState() {
		fill.GetComponent<Slider> ().value = (UITaskCollectCrowns.GetRemainderCrowns () - 1) / (float)UITaskCollectCrowns.GetCrownTarget ();
		fillText.GetComponent<Text>().text = (UITaskCollectCrowns.GetRemainderCrowns () - 1) + "/" + UITaskCollectCrowns.GetCrownTarget();
		RefreshOpenTintText (UITaskCollectCrowns.GetRemainderCrowns()- 1);
	}

	public void RefreshOpenTintText(int remainderCrowns) {
		int timesOfCollectionCrown = UITaskCollectCrowns.Current.GetCrownCollectedTimes ();
		int timesCanCompleteCrown	 = 0;
		int remainderOfThisTimes = remainderCrowns;
		int targetOfThisTimes = UITaskCollectCrowns.Current.GetCrownTargetOfTimes (timesOfCollectionCrown);
		// Counts how many consecutive spins the crowns cover, each with its own target. With 0
		// spins done, targets 10 then 20, and 35 crowns: 35 covers 10 leaving 25, which covers 20
		// leaving 5, so the badge shows 2. Targets must be positive for the loop to end.
		while (remainderOfThisTimes >= targetOfThisTimes) {
			timesCanCompleteCrown ++;
			timesOfCollectionCrown ++;
			remainderOfThisTimes = remainderOfThisTimes - targetOfThisTimes;
			targetOfThisTimes = UITaskCollectCrowns.Current.GetCrownTargetOfTimes (timesOfCollectionCrown);
		}
		if (timesCanCompleteCrown == 0) {
			openTint.SetActive (false);
		} else {
			openTint.SetActive (true);
			openTintText.text = string.Format ("{0}", timesCanCompleteCrown);
		}
	}
	
	public void OnClick() {
		SaSFX.Current.PlayButtonSound();
		// Removes the guidance panel before call2 destroys the cloned button.
		if (backPanel != null) {
			Destroy(backPanel.gameObject);
		}
		
		if (call2 != null) {
			call2();
		}
		SaUIMgr.Current.ShowLuckyWheelPanel(OnClickCall);
    }

	private void OnClickCall(){
		if (call != null) {
			call();
		}
	}
	
	#region 皇冠倾斜
	/// <summary>
	/// Tilts the icon to -20, then 20, then back to 0 in three 0.1 second tweens chained by
	/// oncomplete.
	/// </summary>
	public void IconJump(){
		iTween.RotateTo(iconObj,iTween.Hash("z",-20,"time",0.1f,"easeType","easeOutBack",
			"oncomplete","AniRotation","oncompletetarget",this.gameObject));
	}
	
	void AniRotation(){
		iTween.RotateTo(iconObj,iTween.Hash("z",20,"time",0.1f,"easeType","easeOutBack",
			"oncomplete","RotationReset","oncompletetarget",this.gameObject));
	}
	
	void RotationReset(){
		iTween.RotateTo(iconObj,iTween.Hash("z",0,"time",0.1f,"easeType","easeOutBack",
			"oncomplete","startloop","oncompletetarget",this.gameObject));
	}
	#endregion
}
