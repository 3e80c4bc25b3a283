/*
 * Shows one potion cell's count marker or selected mark. SetData stores the potion's id and name
 * and redraws the cell. A click either passes the id to cellClicked for video-ad cells or toggles
 * selection and redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class reward : MonoBehaviour
{
	public GameObject itemIcon;
	private int id;
    public string icon;
	public CellClicked cellClicked;
    private string potionName;
	public Sprite[] potionSprite;
    public GameObject numberInfo;
    public Text numberText;
    public GameObject selectedIcon;
    private bool bSelected = false;
    public bool videoAd;
	// Use this for initialization
	void Start ()
	{
	
	}

    public void SetData(PotionModel pot)
    {
        this.id = pot.id;
        this.potionName = pot.name;
        this.itemIcon.name = pot.name;
        this.updateinfo();
    }

    /// <summary>
    /// With stock the selection state is drawn; with none both markers are hidden whatever
    /// bSelected holds.
    /// </summary>
    private void updateinfo()
    {
        int tempCount = SaUiRewardMgr.Current.getCountByPropId((BrPropId)id);
        if (tempCount > 0)
        {
            setSelected(bSelected);
        }
        else
        {
            numberInfo.SetActive(false);
            selectedIcon.SetActive(false);
        }
    }
	
    private void setSelected(bool bSel)
    {
        bSelected = bSel;
        if (bSelected)
        {
            numberInfo.SetActive(false);
            selectedIcon.SetActive(true);
        }
        else
        {
            // Only the marker is shown; numberText is not updated here.
            numberInfo.SetActive(true);
            selectedIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the flag only; the display changes on the next updateinfo.
    /// </summary>
    public void setBSelected(bool bSel)
    {
        bSelected = bSel;
    }
    private bool getBSelected()
    {
        return bSelected;
    }


	public void OnClick ()
	{

        // Video-ad cells report the id and leave selection unchanged.
        if (videoAd && cellClicked != null)
        {
            cellClicked(id);
        }
        else
        {
            bSelected = !bSelected;
            updateinfo();
        }
	}
	public delegate void CellClicked (int index);
}
