/*
 * Quit confirmation panel: both buttons play the BgImage child's exit animation. When it finishes,
 * quitCallback runs only if OnExit was chosen, and the panel then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


//退出确认面板

public class TempQuitConfirmPanel : MonoBehaviour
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
		BgAnimation _bgAppearAnimation = gameObject.transform.Find ("BgImage").GetComponent ("BgAnimation") as BgAnimation;
		_bgAppearAnimation.finishCall = OnExitFinished;
		_bgAppearAnimation.PalyEixtAnimation ();
	}

	//退出动画执行完毕
	private void OnExitFinished()
	{
		// Choosing to play on just closes the panel without any callback.
		if (isSelectQuit) {
			
			if (quitCallback != null) {
				quitCallback ();
			}
		}

		Destroy (gameObject);
	}

	bool isSelectQuit;

	public delegate void Callback();
	public Callback quitCallback;
}
