/*
 * Fills one score-ranking row with name, avatar, rank and score. The player's own row gets its own
 * background and colours, and ranks 1 to 3 show a badge instead of the rank box. LevelScoreRanking
 * uses it both for table cells and for its floating player row.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingCell : UITableViewCell
{

    public Text names;
    public UIWebImage avatars;
    public Text scoreNum;
    public int rankIndex;
    public Text rankNumText;


    public GameObject rankInfoBg;
    public GameObject rankIcon;
    public bool robotRangking = false;
    public Sprite[] bgSprite;
    public GameObject cellbg;
    void Start()
    {
        

    }
    public void SetData(ref SaRank friends)
    {
        names.text = friends.name;
        rankIndex = friends.rank;
        string picture = friends.picture;
        // Remote pictures (not built-in avatar ids) load by URL with the placeholder shown
        // meanwhile. The URL is reset only when it changes, so a reused cell does not reload the
        // same image. Built-in ids and null use a local avatar texture and clear the URL.
        if (picture != null && !AvatarRes.Current.IsAvatar(picture))
        {
            if (!picture.Equals(avatars.URL))
            {
                avatars.placeHolder = AvatarRes.Current.placeHolder;
                avatars.image.texture = avatars.placeHolder;
                avatars.URL = picture;
            }
        }
        else
        {
            avatars.placeHolder = AvatarRes.Current.GetAvatar(picture);
            avatars.image.texture = avatars.placeHolder;
            avatars.URL = null;
        }
        // The own row is matched by the local UserId when logged out and by uid when logged in,
        // the same rule LevelScoreRanking uses for selfIndex. bgSprite[1] marks the player and
        // bgSprite[0] the others.
        if (!SaFBData.Current.IsLogin())
        {
            if (SaFBData.Current.Account.UserId.Equals(friends.uid))
            {
                cellbg.GetComponent<Image>().sprite = bgSprite[1];
                names.GetComponent<Outline>().effectColor = new Color32(0, 60, 180, 255);
                scoreNum.GetComponent<Text>().color = new Color32(0, 25, 255, 255);
            }
            else
            {
                cellbg.GetComponent<Image>().sprite = bgSprite[0];
                names.GetComponent<Outline>().effectColor = new Color32(95, 40, 26, 255);
                scoreNum.GetComponent<Text>().color = new Color32(59, 0, 0, 255);
            }
        }
        else
        {
            if (SaFBData.Current.Account.uid.Equals(friends.uid))
            {
                cellbg.GetComponent<Image>().sprite = bgSprite[1];
                names.GetComponent<Outline>().effectColor = new Color32(0, 60, 180, 255);
                scoreNum.GetComponent<Text>().color = new Color32(0, 25, 255, 255);
            }
            else
            {
                cellbg.GetComponent<Image>().sprite = bgSprite[0];
                names.GetComponent<Outline>().effectColor = new Color32(95, 40, 26, 255);
                scoreNum.GetComponent<Text>().color = new Color32(59, 0, 0, 255);
            }
        }

        rankNumText.text = friends.rank.ToString();
        scoreNum.text = friends.score.ToString();


        // Ranks 1 to 3 pick badges[rank - 1], so rank 3 uses badges[2].
        if (friends.rank <= 3 && friends.rank >= 1)
        {
            rankInfoBg.SetActive(false);
            rankIcon.SetActive(true);
            rankIcon.GetComponent<Image>().sprite = LeaderboardRes.Current.badges[friends.rank - 1];
        }
        else
        {
            rankInfoBg.SetActive(true);
            rankIcon.SetActive(false);
        }
    }
}
