/*
 * Shows a reward panel that animates a box reward and a hoe-level bonus, then their gold total,
 * and lets the player either collect the gold or watch a video ad to double it first. Start fires
 * two iTween chains that run in parallel, linked by oncomplete names and Invoke delays: title, box
 * info, then hoe; and box, plus sign, hoe info, then the total and the buttons. sumGold is set in
 * InitPanel, doubled by a successful video result, and paid out in CloseObj. On the first showing,
 * a dark overlay with a pointing finger guides the player to the video button, and that first tap
 * doubles without an ad.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Runtime.CompilerServices;

public class UITask7DayGetChestPanel : MonoBehaviour
{
	public CloseCallBack closeCallBack = null;
	public GameObject bgImage = null;
	public GameObject title = null;
	public GameObject AwadBox = null;
	public GameObject AwadBoxText = null;
	public GameObject AwadBoxGold = null;
	public GameObject addObj = null;
	public GameObject AwadHoe = null;
	public GameObject AwadHoeGold = null;
	public GameObject startButton = null;
	public GameObject videoButton = null;
	public GameObject getAwadHoeLevelText = null;
	public GameObject getAwadHoeGoldText = null;
	public GameObject getGoldSumText = null;
	public GameObject AwadPanel = null;
	public GameObject SumPanel = null;
	public GameObject SumLight = null;

	/// <summary>
	/// Gold paid out on close: 50 plus the hoe bonus, doubled after a successful video.
	/// </summary>
	private int sumGold = 0;
	private GameObject BlackPanel;
	/// <summary>
	/// True while the first-time guidance is active; a video-button tap then grants the double
	/// without showing an ad.
	/// </summary>
	private bool IsGuidance = false;
	private GameObject finger;

	void Start ()
	{
		InitPanel ();
		StartAni ();
		// The box chain starts 0.05 s after the title chain and runs beside it.
		Invoke ("AwadBoxAni", 0.05f);
	}

	void InitPanel ()
	{
		// Shrinks the background only when the panel's height minus 400 is below 1068. For a
		// height of 1200, that gives 800 / 1068 ≈ 0.75, and a height of 1600 leaves the scale
		// unchanged.
		float scale = transform.gameObject.GetComponent<RectTransform> ().rect.height-400;
		float h = 1068;
		float s = scale / h;

		if (h>scale) 
			bgImage.transform.localScale = new Vector3 (s,s,s);



		// The level shown and used for the bonus is one below the value GetHoelevel returns.
		int level = UITask7DaysChest.Current.GetHoelevel () - 1;
		getAwadHoeLevelText.GetComponent<Text> ().text += level;
		getAwadHoeGoldText.GetComponent<Text> ().text += UITask7DaysChest.Current.GetHoeBonus (level);
		sumGold = 50 + UITask7DaysChest.Current.GetHoeBonus (level);
		getGoldSumText.GetComponent<Text> ().text = string.Empty + sumGold;
	}
		

	void StartAni(){
		iTween.ValueTo (gameObject, iTween.Hash("from",0,"to",1,"onupdatetarget",gameObject,"onupdate","ShowTitle","easeType", "easeOutBack", "time", 0.1f,
			"oncomplete", "AwadBoxInfoAni"));
	}
	void ShowTitle(float t){
		title.transform.localScale = new Vector3 (t,t,t);
	}

	void AwadBoxInfoAni(){
		iTween.ValueTo (gameObject, iTween.Hash("from",0,"to",1,"onupdatetarget",gameObject,"onupdate","ShowAwadBoxInfo","easeType", "easeOutCirc", "time", 0.1f,
			"oncomplete", "AwadHoeAni"));
	}
	void ShowAwadBoxInfo(float t){
		Color c = AwadBoxText.GetComponent<Text>().color;
		AwadBoxText.GetComponent<Text> ().color = new Color(c.r,c.g,c.b,t);
		AwadBoxGold.transform.localScale = new Vector3 (t,t,t);
	}

	void AwadBoxAni(){
		iTween.ValueTo (gameObject, iTween.Hash("from",0,"to",1,"onupdatetarget",gameObject,"onupdate","ShowAwadBox","easeType", "easeOutBack", "time", 0.1f,
			"oncomplete", "AddObjAni"));
	}
	void ShowAwadBox(float t){
		AwadBox.transform.localScale = new Vector3 (t,t,t);
	}

	void AddObjAni(){
		iTween.ValueTo (gameObject, iTween.Hash("from",0,"to",1,"onupdatetarget",gameObject,"onupdate","ShowAddObj","easeType", "easeOutCirc", "time", 0.1f,
			"oncomplete", "AwadHoeInfoAni"));
	}
	void ShowAddObj(float t){
		Color c = addObj.GetComponent<Text>().color;
		addObj.GetComponent<Text> ().color = new Color(c.r,c.g,c.b,t);
	}

	void AwadHoeAni(){
		iTween.ValueTo (gameObject, iTween.Hash("from",0,"to",1,"onupdatetarget",gameObject,"onupdate","ShowAwadHoe","easeType", "easeOutBack", "time", 0.1f));
	}
	void ShowAwadHoe(float t){
		AwadHoe.transform.localScale = new Vector3 (t,t,t);
	}

	void AwadHoeInfoAni(){
		iTween.ValueTo (gameObject, iTween.Hash("from",0,"to",1,"onupdatetarget",gameObject,"onupdate","ShowAwadHoeInfo","easeType", "easeOutCirc", "time", 0.1f,
			"oncomplete", "SumPanelMove"));
	}
	void ShowAwadHoeInfo(float t){
		Color c = getAwadHoeGoldText.GetComponent<Text>().color;
		getAwadHoeGoldText.GetComponent<Text> ().color = new Color(c.r,c.g,c.b,t);
		AwadHoeGold.transform.localScale = new Vector3 (t,t,t);
	}

	void SumPanelMove(){
		// Moves the reward group up to local y 50 and shrinks it to 0.6, making room for the
		// total. SumGoldAni waits the same 0.2 s for that to finish.
		iTween.MoveTo (AwadPanel.gameObject, iTween.Hash("y",50,"easeType", "easeOutCirc","islocal",true, "time", 0.2f));
		iTween.ScaleTo (AwadPanel.gameObject, iTween.Hash("x",0.6f,"y",0.6f,"easeType", "easeOutCirc", "time", 0.2f));

		Invoke ("SumGoldAni",0.2f);
	}

	void SumGoldAni(){
		iTween.ValueTo (SumPanel.gameObject, iTween.Hash("from",0,"to",1,"onupdatetarget",gameObject,"onupdate","ShowSumGold","easeType", "easeOutCirc", "time", 0.2f));

		var spineAnimationState = SumLight.GetComponent<Spine.Unity.SkeletonGraphic> ().AnimationState;
		SumLight.GetComponent<Spine.Unity.SkeletonGraphic> ().timeScale = 1;

		// Plays the intro once, then queues the looping animation on the same track.
		spineAnimationState.SetAnimation(0, "animation_box_in", false);
		spineAnimationState.AddAnimation(0, "animation_box", true, 0f);

		Invoke ("OKButtonAni", 0.2f);
	}
	void ShowSumGold(float t){
		SumPanel.transform.localScale = new Vector3 (t,t,t);
	}

	void OKButtonAni(){
		iTween.ValueTo (gameObject, iTween.Hash("from",0,"to",1,"onupdatetarget",gameObject,"onupdate","ShowOKButton","easeType", "easeOutBack", "time", 0.1f,"oncomplete","OKButtonEnd"));
	}
	void ShowOKButton(float t){
		startButton.transform.localScale = new Vector3 (t,t,t);
		videoButton.transform.localScale = new Vector3 (t, t, t);
	}



	void OKButtonEnd(){
		// A value of 0 means the double offer has not been shown before. OnClickStart sets it to
		// 1, so guidance appears only once.
		if (UITask7DaysChest.Current.GetIsFirstShowDouble () == 0) {
			GuidanceVideo ();
			IsGuidance = true;
		}
	}

	void Update(){
		
	}

	public void CloseObj(){
		SaSFX.Current.PlayButtonSound ();
		// Adds the gold before the callback and before destroying the panel, so any doubling must
		// finish before this is called.
		UIUserDatasMgr.SetCoin (UIUserDatasMgr.GetInstance ().Coins+sumGold,true,true);
		if(closeCallBack!=null)
			closeCallBack ();
		Destroy (gameObject);
	}

	public void OnWatchVideo(){
		SaSFX.Current.PlayButtonSound ();
		if (IsGuidance) {
			if (finger != null)
				finger.SetActive(false);
			OnVideoDismiss (true);
			OnClickStart ();
		} else {
			// Outside guidance, the video button is disabled for 2 s after an ad starts, and the
			// handler is removed before it is added, so repeated taps never subscribe it twice.
			string priceid = DGSta.GetToken (62);
			if (SaAdManagers.GetInstance ().ShowVideoAd (priceid)) 
			{
				videoButton.GetComponent<Button> ().interactable = false;
				Invoke ("OpenVideoButton", 2);

				SaAdManagers.GetInstance ().eventVideoAdResult -= OnVideoDismiss;
				SaAdManagers.GetInstance ().eventVideoAdResult += OnVideoDismiss;
			}
		}
	}

	void OnVideoDismiss(bool result){
		// The ad result makes the timed re-enable unnecessary, so the button is re-enabled here
		// at once; a failed ad leaves it usable for a retry.
		CancelInvoke ("OpenVideoButton");
		OpenVideoButton ();
		SaAdManagers.GetInstance ().eventVideoAdResult -= OnVideoDismiss;
		if (result) {
			// Hiding the video button and centring the start button at x = 0 leaves collecting as
			// the only action.
			videoButton.SetActive (false);
			Vector3 v = startButton.transform.localPosition;

			startButton.transform.localPosition = new Vector3 (0,v.y,v.z);

			sumGold = sumGold * 2;
			// Pulses the total from 1 to 1.5. Refresh writes the new amount at the peak and scales
			// it back to 1 after 0.1 s.
			iTween.ValueTo (gameObject, iTween.Hash ("from", 1, "to", 1.5f, "onupdatetarget", gameObject, "onupdate", "TextScale", "easeType", "easeOutBack", "time", 0.5f,"oncomplete","Refresh"));
		}
	}
	void TextScale(float t){
		getGoldSumText.transform.localScale = new Vector3 (t, t, t);
	}

	void Refresh(){
		getGoldSumText.GetComponent<Text> ().text = string.Empty + sumGold;
		iTween.ValueTo (gameObject, iTween.Hash ("from", 1.5, "to", 1, "onupdatetarget", gameObject, "onupdate", "TextScale", "easeType", "easeOutBack", "time", 0.5f,"delay",0.1f));
	}

	void OpenVideoButton(){
		videoButton.GetComponent<Button> ().interactable = true;
	}

	/// <summary>
	/// Parents the overlay under bgImage and lifts its image 450 units. It then moves the total's
	/// parent and the video button to last sibling so they draw above the overlay. The finger is
	/// placed a quarter of the button's width right of its centre; a 200-wide button puts it at x =
	/// 50.
	/// </summary>
	void GuidanceVideo(){
		BlackPanel = SaUIMgr.Current.showBackPanel ();
		BlackPanelShowAni tip = BlackPanel.GetComponent<BlackPanelShowAni> ();
		BlackPanel.transform.SetParent (bgImage.transform, false);

		tip.ShowAnimation ();
		string str = I2.Loc.ScriptLocalization.Get("Congratulations You get a chance to double your reward");
		tip.SetTextInfo (str);
		GameObject obj = tip.transform.Find ("Image").gameObject;
		Vector3 objv = obj.transform.localPosition;
		obj.transform.localPosition = new Vector3 (objv.x,objv.y+450,objv.z);

		SumPanel.transform.parent.SetAsLastSibling ();
		videoButton.transform.SetAsLastSibling ();

		finger = tip.finger;
		float x = videoButton.GetComponent<RectTransform> ().rect.width / 4;
		finger.transform.SetParent (videoButton.transform);
		finger.transform.localPosition = new Vector3 (x, 0, 0);
		tip.ShowFinger ();
	}

	/// <summary>
	/// Records that the double offer has been shown, so later openings skip guidance, and removes
	/// the overlay.
	/// </summary>
	void OnClickStart(){
		CancelInvoke ("ShowFingerAni");

		UITask7DaysChest.Current.SetIsFirstShowDouble (1);
		Destroy (BlackPanel);
	}



	void OnDestroy()
	{
		CancelInvoke ("ShowFingerAni");
		// Unsubscribing here stops an ad result that arrives after the panel closes from calling
		// into the destroyed object.
		SaAdManagers.GetInstance ().eventVideoAdResult -= OnVideoDismiss;
	}
}
