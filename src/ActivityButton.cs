/*
 * Button that, when clicked, asks UITasksMgr to force-accept the daily task with this button's id,
 * then calls closeCallBack if one is set; Start shows name and names the object after id.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
/// <summary>
/// Activity button.
/// </summary>
public class ActivityButton : MonoBehaviour {
	[HideInInspector]
	public string name;
	[HideInInspector]
	public int id;
	public CloseCallBack closeCallBack;

	public Text nameText;
	public Image spr;
	void Start () {
		GetComponent<Button>().onClick.AddListener(onClick);
		gameObject.name = id.ToString();
		nameText.text = name;
	}

	void onClick () {
		UITasksMgr.GetInstance ().TestForceAcceptDailyTask (id);

		if (closeCallBack != null) {
			closeCallBack ();
		}
	}

}
