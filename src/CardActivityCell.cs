/*
 * Drives one cell of a card-style chest progress strip. A cell is either a card, which shows a
 * reward state, a level and a serial number, or a connector between cards, which only shows
 * whether its level has been reached. SetData picks the path from isTrueCard and the level fields
 * set beforehand. ShowCardState swaps the state images and button sprite, and award details come
 * from UITaskCardDaysChest.Current by cardIndex. Tapping forwards to the GetReward delegate, and
 * ShowTips shows a localized lock hint.
 */
using UnityEngine.UI;
using UnityEngine;

public class CardActivityCellData
{
    public int index;
    public int level;
    public int maxLevel;

    public CardActivityCellData() { }
}

public class CardActivityCell : MonoBehaviour 
{
    public delegate void EventDelegate();
    public EventDelegate GetReward;

    public GameObject[] stateImage;
    public GameObject nowState;
    public GameObject nextState;

    public Text levelText;
    public Text serialText;
    public Image anniu;
    public Sprite[] anniuImg;

    public Image stateanniu;
    public Sprite[] stateanniuImg;



    public GameObject signImage;
    public Image awardImage;
    public Text awardText;

    /// <summary>
    /// Level this cell stands for; compared with maxStageLevel to decide whether it is reached, and
    /// passed into the lock tip.
    /// </summary>
    public int nNowLevel;
    public int maxStageLevel = 0;
    public bool isPlaySignAnimation = false;
    public bool isTrueCard = false;      //判断是不是方框
    public int nEndLevel = 0;            //方框的终点等级
    public bool IsRewardCard = false;    //是否有奖励方框
    public int nMinOpenLevel = 0;        //有奖励方框的等级

    public int cardIndex = -1;
    public bool cellEndCard = false;     //是不是最后方框

    public int serialNum = 0;
    public GameObject tipsText;

    public void SetData(UITaskCardDaysChest.UITaskCardDaysCardInfo data = null)
    {
        // Card cells need a non-null data argument, because its state and needOpenLevel are read;
        // connector cells do not read it.
        if(isTrueCard)
        {
            nowState.SetActive(true);
            nextState.SetActive(false);
            ShowCardState(data.state,true);
            ShowCardLevel(data.state, data.needOpenLevel);
        }
        else
        {
            nowState.SetActive(false);
            // A connector past the strip's end level hides its next-state marker, e.g. nEndLevel
            // 30 and nNowLevel 31 hides it.
            if(nNowLevel>nEndLevel)
            {
                nextState.SetActive(false);
            }
            else
            {
                nextState.SetActive(true);
            }
            ShowDianState();
        }
        ShowSignImage();
    }

    public void ShowCardState(UITaskCardDaysChest.CardState nState,bool isShow = false)
    {
        // A card whose level the player has not reached cannot be openable: with maxStageLevel 10
        // and nNowLevel 12, CanOpen is shown as CanNotOpen.
        if(maxStageLevel < nNowLevel)
        {
            if(nState == UITaskCardDaysChest.CardState.CanOpen)
            {
                nState = UITaskCardDaysChest.CardState.CanNotOpen;
            }
        }
        // Clears all three state images first so at most one is switched on below; states not
        // handled below leave all of them hidden and the button sprite unchanged.
        HideCardImage();
        if (nState == UITaskCardDaysChest.CardState.Open)
        {
            anniu.sprite = anniuImg[0];
            if (isShow)
            {
                stateImage[0].SetActive(true);
                BrProp stageCoin = UITaskCardDaysChest.Current.GetCardAwadByCardId(cardIndex);
                // A prop id of -1 marks a card with no award; both award widgets are hidden and
                // the method returns before any text is set.
                if (stageCoin.propId==(BrPropId)(-1))
                {
                    awardImage.gameObject.SetActive(false);
                    awardText.gameObject.SetActive(false);
                    return;
                }
                awardImage.sprite = GetStageData.GetToolSpriteByPropId(stageCoin.propId);
                // Props flagged as infinite show their amount as minutes, e.g. 15min, and others
                // show it as a count, e.g. x3.
                if (stageCoin.propId.IsInfinity())
                {
                    awardText.text = stageCoin.propNum + "min";
                }
                else
                {
                    awardText.text = "x" + stageCoin.propNum;
                }
            }
            else
            {
                stateImage[1].SetActive(true);
            }
        }else if(nState == UITaskCardDaysChest.CardState.CanOpen)
        {
            stateImage[1].SetActive(true);
            anniu.sprite = anniuImg[0];
        }
        else if(nState == UITaskCardDaysChest.CardState.CanNotOpen)
        {
            stateImage[2].SetActive(true);
            anniu.sprite = anniuImg[1];
        }
    }

    private void ShowDianState()
    {
        if (maxStageLevel < nNowLevel)
        {
            // Sprite index 1 marks a connector the player has not reached yet; index 0 marks one
            // already reached.
            stateanniu.sprite = stateanniuImg[1];
        }
        else
        {
            stateanniu.sprite = stateanniuImg[0];
        }
    }

    private void ShowSignImage()
    {
        signImage.SetActive(false);
        
    }

    public void PlaySignAnimation(int StartPos = 0, int EndPos = 75)
    {
        if (isPlaySignAnimation)
        {
            // The sign is only made visible when the tween starts from a negative X; otherwise its
            // current visibility is kept.
            if (StartPos < 0)
            {
                signImage.SetActive(true);
            }
            signImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(StartPos, -45, 0);
            signImage.GetComponent<ItweenUI>().PostionXChange(StartPos, EndPos,"easeOutBack",0.3f);
        }
    }

    private void ShowCardLevel(UITaskCardDaysChest.CardState nState, int nLevel)
    {
        serialText.text = "" + serialNum;
        if (nState == UITaskCardDaysChest.CardState.Lock)
        {
            levelText.text = "";
        }
        else
        {
            levelText.text = "" + nLevel;
        }
    }

    private void HideCardImage()
    {
        // Assumes stateImage holds at least three entries.
        for (int i = 0; i != 3; i++)
        {
            stateImage[i].SetActive(false);
        }
    }
    public void OpenCard()
    {
        if (GetReward != null)
        {
            GetReward();
        }
    }

    public void ShowTips()
    {
        // The localized text is used as a format string with nNowLevel as its first argument.
        string locked = string.Format(I2.Loc.ScriptLocalization.Get("Unlock At Level 51"), nNowLevel);
        tipsText.GetComponent<UnlockItemTips>().ShowTips(locked);
    }

}
