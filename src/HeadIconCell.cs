/*
 * One row of the avatar table. SetData shows a texture, SetSelected toggles the highlight border,
 * and Select plays a click sound and passes the cell's index to the ChooseHeadIconPanel clone,
 * found by name in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadIconCell : UITableViewCell
{
    public RawImage headIcon;
    public GameObject lightBorderObj;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(Texture texture)
    {
        headIcon.texture = texture;
    }

    public void Select()
    {

        SaSFX.Current.PlayButtonSound();
        ChooseHeadIconPanel parent = GameObject.Find("ChooseHeadIconPanel(Clone)").GetComponent<ChooseHeadIconPanel>();
        HeadIconCell cell = this.gameObject.GetComponent<HeadIconCell>();
        parent.Selected(cell.index);
    }

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            lightBorderObj.SetActive(true);
        }
        else
        {
            lightBorderObj.SetActive(false);
        }
    }
}
