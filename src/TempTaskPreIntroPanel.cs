using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;


//任务预告面板

public class TempTaskPreIntroPanel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	//显示文字，2秒后关闭
	public void ShowText(string ctx)
	{
		introText.text = ctx;


		// Invoke finds Close by name, so renaming Close stops the panel from closing after 2
		// seconds.
		Invoke ("Close", 2.0f);
	}

	void Close(){
		if (finishedCallback != null) {

			finishedCallback ();
		}

		Destroy (gameObject);
	}


	public delegate void Callback();
	public Callback finishedCallback;
	public Text introText;
}
