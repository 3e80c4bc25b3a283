/*
 * Backs one reward box: it is enabled only while its target level is ahead, forwards clicks with
 * its id to the owner, and tweens its bubble between closed and open over 0.3 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITaskInfLifeButton : MonoBehaviour
{
    public delegate void ButtonOnClickCallBack(int index);
	[HideInInspector]
	public int needlevel;
	[HideInInspector]
	public int id;
	public GameObject AwadSide;
	public ButtonOnClickCallBack callBack;


	void Start () {
		
	}
	public void SetState(int curlevel)
	{
		// A reached target disables the button: needlevel 55 with curlevel 55 makes it
		// non-interactable.
		if (curlevel >= this.needlevel) {

			transform.GetComponent<Button> ().interactable = false;
		} else {
			transform.GetComponent<Button> ().interactable = true;
		}
	}
	void Update () {
		
	}
	public void ButtonCallBack()
	{
		SaSFX.Current.PlayButtonSound ();
		if (this.callBack != null) {
			this.callBack (this.id);
		}
	}

	public void ShowAwadSide(float delay = 0f) {
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "onupdatetarget", this.gameObject, "onupdate", "ChangeAwadScale", "easeType", "linear", "time", 0.3f,"delay",delay));
	}
	void ChangeAwadScale( float t )
	{
		// Scale and alpha share one value, so a closed bubble is zero-sized and transparent; the
		// panel reads scale 1 or 0 to tell open from closed.
		AwadSide.transform.localScale = new Vector3 (t, t, t);

		Color tempColor = AwadSide.transform.GetComponent<Image> ().color;
		AwadSide.transform.GetComponent<Image> ().color = new Color(tempColor.r,tempColor.g,tempColor.b,t);
	}

	public void CloseAwadSide(float delay = 0f) {
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "onupdatetarget", this.gameObject, "onupdate", "ChangeAwadScale", "easeType", "linear", "time", 0.3f,"delay",delay));

	}

	public void StopAllAni()
	{
		iTween.Stop ();
	}
}
