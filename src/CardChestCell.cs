/*
 * One face-down reward card in a pick-a-card chest. SetData fills in the prize, OpenCard flips the
 * card and notifies its owner, and OtheAni dims and turns over the cards that were not picked.
 */
using DG.Tweening;
using Ixberex;
using UnityEngine;
using UnityEngine.UI;

public class CardChestCell : MonoBehaviour
{
    public EventDelegate GetReward;
    public EventDelegate_1 clickNow;

    public GameObject BgAnima;
    public Image BgImage;

    public Sprite[] BgSprite;

    public GameObject TextImage;

    public Text LevText;

    public GameObject BackPanel;
    public GameObject FrontPanel;

    public Image awardImage;
    public Text awardText;

    public GameObject BlackImage;
    public int nIndex;
    /// <summary>
    /// A tap does anything only when IsCanOpen is set. IsTurn records that this card was flipped,
    /// so OtheAni leaves it alone.
    /// </summary>
    public bool IsCanOpen = false;
    bool IsTurn = false;
    BrProp award;

    public void ShowLevText()
    {
        // Shows the task's card level minus one.
        LevText.text = "LV." + (UITaskCardDaysChest.Current.GetCardlevel() - 1);
    }
    public void SetData(BrProp BrProp)
    {
        award = BrProp;
        awardImage.sprite = GetStageData.GetToolSpriteByPropId(BrProp.propId);
        // Timed props show minutes, e.g. 30min; other props show a count, e.g. x3.
        if (BrPropIdExt.IsInfinity(BrProp.propId))
        {
            awardText.text = BrProp.propNum + "min";
        }
        else
        {
            awardText.text = "x" + BrProp.propNum;
        }
    }

    /// <summary>
    /// clickNow receives this card's index, prize text and object before the flip. GetReward fires
    /// as soon as the flip animation starts, not when it ends.
    /// </summary>
    public void OpenCard()
    {
        if (!IsCanOpen)
        {
            return;
        }
        if (clickNow != null)
        {
            clickNow(nIndex, awardText, gameObject);
        }
        StartAni();
    }
    void StartAni()
    {
        IsTurn = true;
        Animator ani = BgAnima.GetComponent<Animator>();
        ani.Play("OpenCardTurn");
        if (GetReward != null)
        {
            GetReward();
        }
    }
    public void OtheAni()
    {
        if(IsTurn)
        {
            return;
        }
        ShowBlack();
        // An unpicked card darkens at once and turns over one second later.
        Invoke("OtheAniTurn", 1f);
    }
    void OtheAniTurn()
    {
        Animator ani = BgAnima.GetComponent<Animator>();
        ani.Play("CardOverTurn");
    }
    void ShowBlack()
    {
        BlackImage.SetActive(true);
    }
    public delegate void EventDelegate();
    public delegate void EventDelegate_1(int nClickNum, Text NumText, GameObject Cell);
}
