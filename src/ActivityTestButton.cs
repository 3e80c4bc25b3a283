using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
/// <summary>
/// Activity test button.
/// </summary>
public class ActivityTestButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Button>().onClick.AddListener(onClick);
	}

	void onClick () {
		// The listener is added in code, so the Button needs no Inspector binding.
		SaUIMgr.Current.showActivityTestPanel ();
	}

}
