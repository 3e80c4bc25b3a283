/*
 * Drives one reward slot of the donut collection panel. SetDate fills the chest-count and
 * donut-requirement labels, stores the chest count and slot index, then swaps sprites and toggles
 * the rope, broken-rope and glow objects for one of three states. Pressing the chest asks SaUIMgr
 * to open the award box panel at this slot's position with the stored values.
 */
using UnityEngine;
using UnityEngine.UI;
public class BoxAndDonut : MonoBehaviour {
	public int boxCount = 0;
	public int buttonId = 0;
	public Sprite[] boxSprite;
	public Sprite[] donutSprite;
	public GameObject box;
	public Text boxText;
	public GameObject donut;
	public Text donutText;
	public GameObject rope;
	public GameObject breakRope;
	public GameObject Light;
	// Use this for initialization
	void Start () {
		
	}
	/// <summary>
	/// The int type is cast straight to BoxAndDonutType; a value matching none of the three checked
	/// members leaves the visuals as they were.
	/// </summary>
	public void SetDate(int boxNum, int needDonut,int id,int type)
	{
		boxText.text = "x" + boxNum;
		donutText.text = "x" + needDonut;
		boxCount = boxNum;
		buttonId = id;
		SetBoxAniDonutState((BoxAndDonutType)type);
	}
	public void SetBoxAniDonutState(BoxAndDonutType type)
	{
		if( type == BoxAndDonutType.NoCanGet)
		{
			box.GetComponent<Image>().sprite = boxSprite[1];
			box.GetComponent<Button>().interactable = false;
			donut.GetComponent<Image>().sprite = donutSprite[1];
			rope.SetActive(true);
			breakRope.SetActive(false);
			Light.SetActive(false);
		}else
			if(type == BoxAndDonutType.CanGet)
			{
				box.GetComponent<Image>().sprite = boxSprite[1];
				donut.GetComponent<Image>().sprite = donutSprite[0];
				rope.SetActive(false);
				Light.SetActive(true);
				breakRope.SetActive(true);
			}else
				if(type == BoxAndDonutType.HaveGet)
				{
				box.GetComponent<Image>().sprite = boxSprite[0];
				donut.GetComponent<Image>().sprite = donutSprite[0];
				box.GetComponent<Button>().enabled = false;
				rope.SetActive(false);
				breakRope.SetActive(true);
				Light.SetActive(false);
				}
	}
	public void ButtonCallBack()
	{
		SaUIMgr.Current.showAwadBoxPanel(transform.position,boxCount,buttonId);
	}
	private void BoxNoCanGetToCan()
	{
	}
                
	private void BoxCanGetToHave()
	{
	}
	// Update is called once per frame
	void Update () {
	}
}
