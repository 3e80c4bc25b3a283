/*
 * Grows a fill bar on this Image, shows the progress as a percentage in the parent's "Text" child,
 * and stores the button and selection states in child objects. Each frame while isUp is set, the
 * fill and up grow by 0.01 and num by one. Growth stops when the fill passes 0.98 or when up
 * exceeds amount. The getters read back the same objects the setters write.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameCategoryButton : MonoBehaviour
{
    public float amount;
    public float up;
    public bool isUp;
    public int num;
    public bool isSound;
    public int times;
    public bool isGo;
    public bool isGo2 = false;
    void Start()
    {
        // Only Start sets this true here, so the grow sound plays once during a fill.
        isSound = true;
    }

    void Update()
    {
        if (isUp == true)
        {
            up += 0.01f;
            num++;
            // For example, with times 40 the text stays at 40% while the fill keeps growing.
            if (times < num)
                num = times;
            transform.parent.Find("Text").GetComponent<Text>().text = "" + num + "%";
            if (isSound == true)
            {
                
                SaUIMgr.Current.PlayGameSound("grow", 1f);
                isSound = false;
            }
            transform.GetComponent<Image>().fillAmount += 0.01f;
            // The 0.01 float steps may never land exactly on 1, so the fill is snapped to full
            // here.
            if (transform.GetComponent<Image>().fillAmount > 0.98f)
            {
                transform.GetComponent<Image>().fillAmount = 1f;
                transform.parent.Find("Text").GetComponent<Text>().text = "" + 100 + "%";
                isGo = true;
                isUp = false;
                
            }
            else
            {
                // For example, starting from up 0 with amount 0.3, this stops after about 31
                // frames.
                if (up > amount)
                {
                    isUp = false;
                }
            }
        }
    }

    public void SetButtonState(ButtonType bType)
    {
        if (bType == ButtonType.Disablied)
        {
            transform.GetComponent<Button>().interactable = false;
            transform.Find("GoldSide").gameObject.SetActive(false);
        }
        else if (bType == ButtonType.Activate)
        {
            transform.GetComponent<Button>().interactable = true;
            transform.Find("GoldSide").gameObject.SetActive(true);
        }
        else
        {
            transform.GetComponent<Button>().interactable = true;
            transform.Find("GoldSide").gameObject.SetActive(false);
        }
    }

    public ButtonType GetButtonState()
    {
        // A button that is not interactable but still shows GoldSide falls through to Perfect.
        if (transform.GetComponent<Button>().interactable == false && transform.Find("GoldSide").gameObject.activeSelf == false)
        {
            return ButtonType.Disablied;
        }
        else if (transform.GetComponent<Button>().interactable == true && transform.Find("GoldSide").gameObject.activeSelf == true)
        {
            return ButtonType.Activate;
        }
        return ButtonType.Perfect;
    }

    public void SetSelect(IsSelect SelectType)
    {
        if (SelectType == IsSelect.Select)
            transform.Find("Side").gameObject.SetActive(true);
        else
            transform.Find("Side").gameObject.SetActive(false);
    }

    public IsSelect GetSelect()
    {
        if (transform.Find("Side").gameObject.activeSelf)
            return IsSelect.Select;
        return IsSelect.NotSelect;
    }

}
