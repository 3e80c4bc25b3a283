/*
 * One game-category button that shows an unlocked or locked icon, a tool-count badge and a
 * progress percentage. Callers set isUnlock, unlockLevel and toolNum before SetData, which loads
 * the icons and then applies the lock state. Clicks on an unlocked icon report the category id;
 * clicks on the locked background show a tip with the unlock level. NumUpAni animates a 25-point
 * progress step and fires upOver once when the text tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class GameCategory : MonoBehaviour
{
    public delegate void CellClicked(int index);
    public delegate void UpOver();
    public UpOver upOver;
    public Button gameCategoryButton;
    public int index;
    public string gameCategoryName = string.Empty;
    public float amount;
    public GameObject ButtonBackground;
    public GameObject amountNun;
    public CellClicked cellClicked;
    public bool isUnlock;

    /// <summary>
    /// Level put into the locked tip's format string.
    /// </summary>
    public int unlockLevel;
    public GameObject redBg;
    public Text toolNumText;
    [HideInInspector]
    public int toolNum;

    public GameObject tipsText;
    // Use this for initialization
    void Start()
    {



    }

    public void SetData(GameCategoryModel gameCategory)
    {
        // Both sprites load from the same resource folder: icon for the unlocked button,
        // disabledIcon for the locked background.
        gameCategoryButton.GetComponent<Image>().sprite = PetGameLogic.LoadSpriteResrouce("Images/PetCare/GameCategories/", gameCategory.icon);
        ButtonBackground.GetComponent<Image>().sprite = PetGameLogic.LoadSpriteResrouce("Images/PetCare/GameCategories/", gameCategory.disabledIcon);
        gameCategoryName = gameCategory.name;
        // index holds the category id, which OnClick later reports.
        index = gameCategory.id;

        //refresh tool
        toolNumText.text = toolNum.ToString();
        // The badge shows only for a nonzero tool count.
        redBg.SetActive(toolNum != 0 ? true : false);
        
        RefreshButtonState();
    }

    public void OnClick()
    {
        // Locked categories neither play the sound nor report a click.
        if (!isUnlock)
            return;

        SaSFX.Current.PlayButtonSound();
        if (cellClicked != null)
            cellClicked(index);
    }

    public void OnClickIcon()
    {
        if (!isUnlock)
        {
            // The background is disabled while the tip is shown so repeated taps don't restart it;
            // hideCallBack re-enables it.
            ButtonBackground.GetComponent<Button>().interactable = false;
            // unlockLevel fills the localized format string.
            tipsText.GetComponent<UnlockItemTips>().ShowTips(string.Format(ScriptLocalization.Get("Unlock At Level 51")
                , unlockLevel));
            tipsText.GetComponent<UnlockItemTips>().hideCallBack = () =>
            {
                ButtonBackground.GetComponent<Button>().interactable = true;
            };
        }

        
    }

    public void RefreshButtonState()
    {
        // Unlocked shows only the category button; locked shows only the clickable background that
        // opens the tip.
        if (isUnlock)
        {
            ButtonBackground.GetComponent<Button>().interactable = false;
            ButtonBackground.gameObject.SetActive(false);
            gameCategoryButton.gameObject.SetActive(true);
        }
        else
        {
            ButtonBackground.gameObject.SetActive(true);
            ButtonBackground.GetComponent<Button>().interactable = true;
            gameCategoryButton.gameObject.SetActive(false);
        }
    }

    public void SetSelect(bool IsShowSelect)
    {
        // A selected category disables its own button and shows the Side frame, so it can't be
        // clicked again while selected.
        if (IsShowSelect)
        {
            gameCategoryButton.GetComponent<Button>().interactable = false;
            gameCategoryButton.transform.Find("Side").gameObject.SetActive(true);
        }
        else
        {
            gameCategoryButton.GetComponent<Button>().interactable = true;

            gameCategoryButton.transform.Find("Side").gameObject.SetActive(false);
        }
    }

    public void NumUpAni(int pre)
    {
            ItweenUI itawenUI = amountNun.GetComponent<ItweenUI>();
            itawenUI.textEnd = "%";
            itawenUI.callBackNoKey = NumUpEnd;
            // The text counts from pre to pre + 25 with a "%" suffix over 1.2 s; for pre = 50 it
            // shows 50 to 75%.
            itawenUI.TextNumChange(pre, pre + 25, "easeInOutSine", 1.2f, 0f);

            ItweenUI barItawen = gameCategoryButton.GetComponent<ItweenUI>();
            float from = pre * 0.01f;
            // The bar fill uses the same step in 0–1 terms: pre = 50 goes from 0.5 to 0.75.
            barItawen.AmountChange(from, from + 0.25f, "easeInOutSine", 1.2f, 0);
    }

    void NumUpEnd()
    {
        if (upOver != null)
        {
            upOver();
            // Cleared after firing so a later tween end does not call it again.
            upOver = null;
        }
    }
}
