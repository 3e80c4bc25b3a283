using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Score bar of the task panel (on CRMrgGameTask.taskbg). The bar is CRMrgGameTask.starBg with
/// children "progress" (a filled Image) and "star1".."star3"; the score label is scoreTextObj.
/// GameScoreProcess shows CRMgrGame.gameScore and sets CRMgrGame.starNum from the star scores of
/// the level.
/// </summary>
public class CRScoreProcess : MonoBehaviour
{
    private Image progress;
    private GameObject[] stars = new GameObject[3];

    public void InitScoreProcess()
    {
        Transform starBg = CRMrgGameTask.Instance.starBg.transform;
        Transform p = starBg.Find("progress");
        progress = p != null ? p.GetComponent<Image>() : null;
        if (progress != null)
        {
            progress.fillAmount = 0f;
        }
        for (int i = 0; i < 3; i++)
        {
            Transform s = starBg.Find("star" + (i + 1));
            stars[i] = s != null ? s.gameObject : null;
            if (stars[i] != null)
            {
                stars[i].SetActive(false);
            }
        }
        GameScoreProcess();
    }

    public void GameScoreProcess()
    {
        CRMgrGame game = CRMgrGame.Instance;
        BrLevelData data = game.brLevelData;
        int score = game.gameScore;
        GameObject scoreTextObj = CRMrgGameTask.Instance.scoreTextObj;
        if (scoreTextObj != null && scoreTextObj.GetComponent<Text>() != null)
        {
            scoreTextObj.GetComponent<Text>().text = score.ToString();
        }
        if (progress != null && game.levelMaxScore > 0)
        {
            progress.fillAmount = Mathf.Clamp01((float)score / game.levelMaxScore);
        }
        int[] need = { data.oneStarScore, data.twoStarScore, data.threeStarScore };
        int starNum = 0;
        for (int i = 0; i < 3; i++)
        {
            if (score >= need[i])
            {
                starNum = i + 1;
                if (stars[i] != null)
                {
                    stars[i].SetActive(true);
                }
            }
        }
        game.starNum = starNum;
    }
}
