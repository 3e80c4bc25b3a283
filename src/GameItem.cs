using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// One pet-care item button. A tap on an unlocked item passes its subIndexInCategory to
/// cellClicked; a locked one shows the unlock-level hint. During the guide a copy of the item
/// routes the tap to guidClicked instead.
/// </summary>
public class GameItem : MonoBehaviour
{
    public delegate void CellClicked(int index);
    public delegate void GuidClicked();

    public Image itemIcon;
    public GameObject lockObj;

    [HideInInspector]
    public GameItemModel gameItemModel;
    [HideInInspector]
    public int subIndexInCategory;
    [HideInInspector]
    public int unlockLevel;
    [HideInInspector]
    public GameObject tipsText;
    public CellClicked cellClicked;
    public GuidClicked guidClicked;

    private bool isUnlock;

    public void SetData(GameItemModel item)
    {
        gameItemModel = item;
        subIndexInCategory = item.subIndexInCategory;
        itemIcon.sprite = PetGameLogic.LoadSpriteResrouce("Images/PetCare/GameItems/", item.icon);
    }

    public void IsUnlock(bool unlock)
    {
        isUnlock = unlock;
        lockObj.SetActive(!unlock);
    }

    public void ButtonDown()
    {
        if (guidClicked != null)
        {
            guidClicked();
            return;
        }
        if (!isUnlock)
        {
            // The localized string is a format pattern filled with unlockLevel.
            tipsText.GetComponent<UnlockItemTips>().ShowTips(string.Format(ScriptLocalization.Get("Unlock At Level 51"), unlockLevel));
            return;
        }
        SaSFX.Current.PlayButtonSound();
        if (cellClicked != null)
        {
            cellClicked(subIndexInCategory);
        }
    }

    public void ItemScaleShow(float delay)
    {
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "delay", delay, "easeType", "easeOutBack"));
    }

    public void ItemScaleDisappear()
    {
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easeType", "easeInBack"));
    }
}
