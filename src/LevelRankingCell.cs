/*
 * Table cell for one ranking entry with name, avatar URL and score. It switches between a plain
 * rank number and the top-three block with its icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelRankingCell : UITableViewCell
{

    public Text names;
    public UIWebImage avatars;
    public ArtText LevelNum;
    public int rankIndex;
    public ArtText rankNumText;

    public GameObject rankInfoTop3;//前三名部分
    public ArtText rankTop3NumText;
    public Sprite[] rankIconSprite;

    bool bFromUser = true;

    void Start()
    {
       

    }
    public void SetData(SaRank friends)
    {
        
        names.text = friends.name;
        avatars.URL = friends.picture;
        LevelNum.text = friends.score.ToString();

        // Ranks 1 to 3 index rankIconSprite at rank minus 1, so rank 2 uses element 1. The plain
        // number is blanked so only the top-three block shows.
        if (friends.rank >= 1 && friends.rank <= 3)
        {
            rankNumText.text = string.Empty;
            rankInfoTop3.SetActive(true);
            rankTop3NumText.text = friends.rank.ToString();
            rankInfoTop3.transform.Find("rankIcon").GetComponent<Image>().sprite = rankIconSprite[friends.rank - 1];
        }
        else
        {
            rankInfoTop3.SetActive(false);
            rankNumText.text = friends.rank.ToString();
        }
    }
}
