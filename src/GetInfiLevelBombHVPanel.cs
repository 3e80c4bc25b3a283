/*
 * Shows one reward prop on a Spine box, plays its opening and claim animations, then closes itself
 * and the level panel. Start fills the icon and "min" label from prop, and after 0.1 s StartAni
 * runs the callback and plays the box animation. The Spine "out" event starts a 0.2 s
 * rise-and-fade of the icon, and when that ends the claim button scales in. Claim saves the reward
 * once and runs two chained scale tweens on the box's first child. After the second tween the
 * parent InfiLevelBombHVPanel is closed and this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;

public class GetInfiLevelBombHVPanel : MonoBehaviour {
	/// <summary>
	/// Invoked in StartAni just before the box animation starts, if one was assigned.
	/// </summary>
	public CloseCallBack callback;

	public BrProp prop;
	public GameObject claimObj;
	public GameObject boxSpine;

	private bool isFirst;
	private bool isClaimed;
	private Vector3 imageStartPos;

	void Start () {
		Invoke("StartAni", 0.1f);
		boxSpine.transform.Find("Image").GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(prop.propId);
		// The amount is shown with a "min" suffix, so a propNum of 30 reads "30min".
		boxSpine.transform.Find("Image/Text").GetComponent<Text>().text = prop.propNum + "min";
	}
	
	void Update () {
		
	}

	void StartAni () {
		if (callback != null) {
			callback();
		}
		Spine.AnimationState te = boxSpine.GetComponent<SkeletonGraphic>().AnimationState;
		te.ClearTracks();
		te.SetAnimation(0,"animation_out3",false); 
		boxSpine.GetComponent<SkeletonGraphic>().timeScale = 1;
		// Only the "out" event is handled by AniEvent; it starts the icon tween.
		te.Event += AniEvent;
	}

	private void AniEvent (TrackEntry trackIndex, Spine.Event e) {
		if (e.Data.Name == "out") {
			// The icon's position at the moment of the event is the base that ImageChange offsets
			// from on every tween update.
			imageStartPos = boxSpine.transform.Find("Image").localPosition;
			// Runs t from 0 to 1 over 0.2 s through ImageChange, then chains ShowButton.
			iTween.ValueTo (gameObject, iTween.Hash ("from", 0 , "to", 1 ,"onupdatetarget" , gameObject, "onupdate", "ImageChange", "easeType", "easeOutSine", "time", 0.2f, "oncomplete", "ShowButton"));
		}
	}
	
	void ImageChange (float t) {
		Vector3 pos = imageStartPos;
		// The rise is measured in local space from the position recorded when the tween started.
		float y = Mathf.Lerp(pos.y, pos.y + 100f, t);
		boxSpine.transform.Find("Image").localPosition = new Vector3(pos.x, y, pos.z);

		float a = Mathf.Lerp(0f, 1f, t);
		Color color = boxSpine.transform.Find("Image").GetComponent<Image>().color;
		Color textColor = boxSpine.transform.Find("Image/Text").GetComponent<Text>().color;
		Color outlineColor = boxSpine.transform.Find("Image/Text").GetComponent<Outline>().effectColor;
		// Alpha follows t directly, so the image, text and outline fade in together; at t = 0.5
		// all three are half transparent.
		boxSpine.transform.Find("Image").GetComponent<Image>().color = new Color(color.r, color.g, color.b, t);
		boxSpine.transform.Find("Image/Text").GetComponent<Text>().color = new Color(textColor.r, textColor.g, textColor.b, t);
		boxSpine.transform.Find("Image/Text").GetComponent<Outline>().effectColor = new Color(outlineColor.r, outlineColor.g, outlineColor.b, t);
	}

	void ShowButton () {
		// Scales the claim button from nothing to full size over 0.4 s, with no completion step.
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0 , "to", 1 ,"onupdatetarget" , gameObject, "onupdate", "ButtonChange", "easeType", "linear", "time", 0.4f));
	}

	void ButtonChange (float t) {
		claimObj.transform.localScale = new Vector3(t, t, t);
	}

	public void Claim () {
		// The flag makes repeated taps do nothing, so the reward is saved only once.
		if (isClaimed) {
			return;
		}
		isClaimed = true;
		SaUiRewardMgr.Current.SaveLocalRewardProp(prop, false);
		// First pass grows the box child from 0.5 to 1 over 0.6 s; ThisCallBack then runs the
		// shrink pass.
		ScaleChange(0.5f, 1f, "easeInOutSine", 0.6f, 0f);
	}

	void ScaleChange (float from, float to, string easeType, float changeTime, float delay = 0f) {
		iTween.ValueTo (gameObject, iTween.Hash("from", from, "to", to, "onupdatetarget" , gameObject, "onupdate", "ObjScale", "easeType", easeType, "time", changeTime, "delay", delay, "oncomplete", "ThisCallBack"));
	}

	void ObjScale (float t) {
        // Scales the first child of boxSpine, not boxSpine itself.
        boxSpine.transform.GetChild(0).localScale = new Vector3(t, t, t);
	}

	void ThisCallBack () {
		// isFirst separates the two passes: after the grow pass it starts a 1 to 0 shrink, and
		// after the shrink it waits 0.3 s and closes.
		if (!isFirst) {
			ScaleChange(1, 0, "easeInOutSine", 0.6f, 0f);
			isFirst = true;
		} else {
			Invoke("ClosePanel", 0.3f);
		}
	}

	void ClosePanel () {
		// Finds the level panel by its clone name under the scaled canvas and starts its exit
		// animation before this object is destroyed.
		InfiLevelBombHVPanel bombHVPanel = CRScaleCanvas.Canvas.Find("InfiLevelBombHVPanel(Clone)").GetComponent<InfiLevelBombHVPanel>();
		bombHVPanel.ClosePanel();
		Destroy(gameObject);
	}
}
