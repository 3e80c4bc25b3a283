/*
 * Fills an Image by fillAmount after setVisble(true), adding 0.04 per frame, then calls the finish
 * callback once it reaches 1. Awake caches the Image, so setVisble must run after Awake.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class processBarActive : MonoBehaviour
{
	private bool bUpdate = false;
	private float fillAmout = 0.0f;
	private Image progressImage;
	public DG.VoidCallBack AnimationFinishCall;
	// Use this for initialization
	private void Start ()
	{
	
	}

	private void Awake ()
	{
		progressImage = GetComponent<Image> ();
	}

	// Update is called once per frame
	private void Update ()
	{
		if (bUpdate) {
			// The step is per frame, not per second, so a fill from 0 takes about 25 frames
			// whatever the frame rate; at 1 or more it clamps to 1 and stops.
			if (fillAmout < 1) {
				fillAmout += 0.04f;
				progressImage.fillAmount = fillAmout;
			} else {
				fillAmout = 1.0f;
				progressImage.fillAmount = fillAmout;
				bUpdate = false;
				ScaleAniStart ();
			}
		}
	}

    /// <summary>
    /// Resets the fill to fillA and sets whether it animates; the callback is replaced, so null
    /// clears it.
    /// </summary>
    public void setVisble (bool update, float fillA = 0.0f, DG.VoidCallBack finishCall = null)
	{
		fillAmout = fillA;
		progressImage.fillAmount = fillA;
		bUpdate = update;
		AnimationFinishCall = finishCall;
	}

	public void ScaleAniStart ()
	{
		ThisCallBack ();
	}

	/// <summary>
	/// Scales to 1.4 over 0.3 s, then ButtonSceleReset springs back to 1 and ThisCallBack runs.
	/// </summary>
	private void ButtonAniScale ()
	{
		//在按钮原地产生一个跳动动画
		iTween.ScaleTo (this.gameObject, iTween.Hash ("x", 1.4, "y", 1.4f, "time", 0.3f, "easeType", "easeInBack",
	 		"oncomplete", "ButtonSceleReset", "onupdatetarget", this.gameObject));
	}

	private void ButtonSceleReset ()
	{
		iTween.ScaleTo (this.gameObject, iTween.Hash ("x", 1, "y", 1, "time", 0.3f, "easeType", "easeOutElastic",
			"onupdatetarget", this.gameObject, "oncomplete", "ThisCallBack"));
	}

	void ThisCallBack ()
	{
        Debug.Log("processBarActive ThisCallBack");
		if (null != AnimationFinishCall) {
			AnimationFinishCall ();
		}
	}
}
