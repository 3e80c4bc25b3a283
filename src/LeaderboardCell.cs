/*
 * Fills a leaderboard table cell's rank, name, avatar, top-three badge and score from one SaRank.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCell : UITableViewCell
{
    public Text rankText;
    public Text nameText;
    public UIWebImage avatar;
    public Image badge;
	public Text valueText;

    public void SetData(ref SaRank rank,int max)
    {
        // A rank of 0 or below shows as ">max", e.g. ">300" with max 300.
        if (rank.rank > 0)
        {
            this.rankText.text = rank.rank.ToString();
        }
        else
        {
            this.rankText.text =string.Format(">{0}",max) ;
        }

        if (rank.name != null && rank.name.Length > 0)
        {
            this.nameText.text = rank.name;
        }
        else
        {
            // An empty or null name shows "player".
            this.nameText.text = "player";
        }

        // A picture that isn't a built-in avatar is loaded from its URL behind a placeholder,
        // restarting only when the URL differs, so a reused cell with the same picture keeps its
        // image.
        if (rank.picture != null && !AvatarRes.Current.IsAvatar(rank.picture))
        {
            if (!rank.picture.Equals(this.avatar.URL))
            {
                this.avatar.placeHolder = AvatarRes.Current.placeHolder;
                this.avatar.image.texture = this.avatar.placeHolder;
                this.avatar.URL = rank.picture;
            }
        }
        else
        {
            // Built-in or null pictures use the local avatar texture, and clearing URL stops any
            // remote load.
            this.avatar.placeHolder = AvatarRes.Current.GetAvatar(rank.picture);
            this.avatar.image.texture = this.avatar.placeHolder;
            this.avatar.URL = null;
        }

        // Ranks 1 to 3 map to badges[0] to badges[2].
        if (rank.rank >= 1 && rank.rank <= 3)
        {
            this.badge.gameObject.SetActive(true);
            this.badge.sprite = LeaderboardRes.Current.badges[rank.rank - 1];
        }
        else
        {
            this.badge.gameObject.SetActive(false);
        }
        this.valueText.text = rank.score.ToString();
    }
}
