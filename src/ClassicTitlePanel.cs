using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Head of the classic lobby: the current mode's poster, title and tips, and the time left in the
/// chosen leaderboard period (or until the mode opens while it is locked, step 1).
/// </summary>
public class ClassicTitlePanel : MonoBehaviour
{
    public Image haibao;
    public Text titleText;
    public Image tipsImage;
    public Text tipsText;
    public Text timeText;

    [HideInInspector]
    public int classicStep;
    [HideInInspector]
    public SaClassicModel currentClassicMode;
    [HideInInspector]
    public SaRankPeriod currentRankPeriod;
    [HideInInspector]
    public ClassicModelRes modelRes;

    public void RefreshUI()
    {
        haibao.sprite = modelRes.haibao;
        titleText.text = ScriptLocalization.Get(modelRes.titleStr);
        tipsImage.sprite = modelRes.tipsSpr;
        tipsText.text = ScriptLocalization.Get(modelRes.tipsStr);
    }

    public void RefreshTime()
    {
        float seconds;
        if (currentClassicMode == SaClassicModel.Time)
        {
            seconds = classicStep == 1 ? UITaskClassicTime.Current.GetOpeningRemainTimes()
                : UITaskClassicTime.Current.GetBonusRemainTimes((int)currentRankPeriod - 1);
        }
        else
        {
            seconds = classicStep == 1 ? UITaskClassicCollectDrops.Current.GetOpeningRemainTimes()
                : UITaskClassicCollectDrops.Current.GetBonusRemainTimes((int)currentRankPeriod - 1);
        }
        timeText.text = ClassicRankPanel.FormatTime(seconds);
    }
}
