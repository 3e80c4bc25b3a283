/*
 * Fills one crown-ranking row with rank text, name, avatar, top-three badge and score.
 */
using UnityEngine;
using UnityEngine.UI;

public class levelCompleteCrownCell : UITableViewCell {

    public Text rankText;
    public Text nameText;
    public UIWebImage avatar;
    public Image badge;
    public Text valueText;

    public void SetData(ref SaRank rank, int max)
    {
        // A rank of zero or less is shown as max instead; rank 0 with max 120 reads NO.120.
        if (rank.rank > 0)
        {
            rankText.text = "NO." + rank.rank;
        }
        else
        {
            rankText.text = string.Format("NO.{0}", max);
        }
        // null or empty names fall back to "player".
        if (rank.name != null && rank.name.Length > 0)
        {
            nameText.text = rank.name;
        }
        else
        {
            nameText.text = "player";
        }

        // Remote pictures load by URL; built-in avatar ids and null use the local avatar texture.
        if (rank.picture != null && !AvatarRes.Current.IsAvatar(rank.picture))
        {
            avatar.URL = rank.picture;
        }
        else
        {
            avatar.placeHolder = AvatarRes.Current.GetAvatar(rank.picture);
            avatar.image.texture = avatar.placeHolder;
        }

        // The badge shows only for ranks 1 to 3, using badges[rank - 1]; the NO. text is still set
        // for those rows.
        if (rank.rank >= 1 && rank.rank <= 3)
        {
            badge.gameObject.SetActive(true);
            badge.sprite = LeaderboardRes.Current.badges[rank.rank - 1];
        }
        else
        {
            badge.gameObject.SetActive(false);
        }
        valueText.text = rank.score.ToString();
    }
}
