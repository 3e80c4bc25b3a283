/*
 * Replay panel: OnReplay and OnClose record the pressed button in btnIndex and play the BgImage
 * exit animation. When the animation ends, the matching callback runs and the panel is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


//再来一局面板

public class TempReplayPanel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	//再来一局
	public void OnReplay()
	{
		btnIndex = 1;
		PlayExitBgAnimiation();
	}

	//关闭
	public void OnClose()
	{	
		btnIndex  = 2;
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
		if (btnIndex == 1) {
			
			if (replayCallback != null) {
				replayCallback ();
			}
		}
		else if( 2 == btnIndex){
			if (closeCallback != null) {
				closeCallback ();
			}
		}

		Destroy (gameObject);
	}

	/// <summary>
	/// 0 means no button has been pressed; 1 is replay, 2 is close, and any other value destroys
	/// the panel without a callback.
	/// </summary>
	private int btnIndex = 0;
	public delegate void Callback();
	public Callback replayCallback;
	public Callback closeCallback;
}
