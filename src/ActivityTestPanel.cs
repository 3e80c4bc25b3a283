/*
 * Panel that, in Start, creates one ActivityButton under buttonPanel for each entry of a fixed
 * name-to-id table. Every button gets this panel's closeCallBack, which starts an async transition
 * to the TaskMap scene and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class ActivityTestPanel: MonoBehaviour {

	public GameObject buttonPanel;
	public GameObject buttonPrefab;

	private Dictionary<string, int> activity;
	// Use this for initialization
	void Start () {
		
		activity=new Dictionary<string, int>(){
			{"连胜赛车手次数",101},
			{"连胜飞行员次数",102},
			{"区域炸弹次数",   103},
			{"横竖炸弹次数",   105},
			{"全色炸弹次数",  107},

		};

		foreach(KeyValuePair<string,int> item in activity)
		{
			GameObject buttonObj = Instantiate(buttonPrefab);
			buttonObj.transform.SetParent(buttonPanel.transform,false);
			// These fields are set right after Instantiate and before the button's Start runs, so
			// Start uses these values for the label and object name.
			buttonObj.GetComponent<ActivityButton>().name=item.Key;
			buttonObj.GetComponent<ActivityButton>().id=item.Value;
			// Since all buttons share this callback, any click both force-accepts its task and
			// leaves for TaskMap.
			buttonObj.GetComponent<ActivityButton>().closeCallBack=closeCallBack;
		}
	}
	public void OnClose()
	{
		Destroy(gameObject);
	}
	public void closeCallBack() {
		SaLoadingTransition.GetInstance().TransitionSceneAsync("TaskMap", SaLoadingTransition.TransitionType.LoadingAnimation, null, null);
		OnClose ();
	}
}
