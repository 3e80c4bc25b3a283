/*
 * Failure panel: either button plays the BgImage child's exit animation. When that animation
 * finishes, OnExitFinished calls the give-up callback if OnExit set isSelectQuit, otherwise the
 * play-on callback, and then destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


//失败面板

public class TempFailedPanel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	//选择继续游戏
	public void OnPlayOn()
	{
		PlayExitBgAnimiation();
	}

	//点击退出
	public void OnExit()
	{
		isSelectQuit = true;
		PlayExitBgAnimiation();
	}

	//播放退出动画
	private void PlayExitBgAnimiation()
	{
		// Needs a child named BgImage carrying BgAnimation; finishCall is set before the animation
		// starts.
		BgAnimation _bgAppearAnimation = gameObject.transform.Find ("BgImage").GetComponent ("BgAnimation") as BgAnimation;
		_bgAppearAnimation.finishCall = OnExitFinished;
		_bgAppearAnimation.PalyEixtAnimation ();
	}

	//退出动画执行完毕
	private void OnExitFinished()
	{
		if (isSelectQuit) {
			
			if (failedGiveupCallback != null) {
				failedGiveupCallback ();
			}
		}
		else{
			if (failedPlayOnCallback != null) {
				failedPlayOnCallback ();
			}
		}

		Destroy (gameObject);
	}

	/// <summary>
	/// Defaults to false, so play-on is the outcome unless OnExit ran first.
	/// </summary>
	bool isSelectQuit;

	public delegate void Callback();
	public Callback failedGiveupCallback;
	public Callback failedPlayOnCallback;
}
