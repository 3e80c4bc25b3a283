/*
 * End-of-task bonus panel: ShowText fills introText, and OnOK plays the BgImage exit animation.
 * After the animation, finishedCallback runs if set and the panel is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


//任务结束奖励面板

public class TempTaskEndBonusPanel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	//显示文字
	public void ShowText(string ctx)
	{
		introText.text = ctx;
	}


	//点击OK
	public void OnOK()
	{
		PlayExitBgAnimiation();
	}



	//播放退出动画
	private void PlayExitBgAnimiation()
	{
		BgAnimation _bgAppearAnimation = gameObject.transform.Find ("BgImage").GetComponent ("BgAnimation") as BgAnimation;
		_bgAppearAnimation.finishCall = OnExitFinished;
		_bgAppearAnimation.PalyEixtAnimation ();
	}

	//退出动画执行完毕
	private void OnExitFinished()
	{

		if (finishedCallback != null) {

			finishedCallback ();
		}

		// The callback runs before Destroy, which only takes effect at the end of the frame, so it
		// can still read the panel.
		Destroy (gameObject);
	}


	public delegate void Callback();
	public Callback finishedCallback;
	public Text introText;
}
