/*
 * Fills one leaderboard row from an SaRank entry: the rank number or a badge, the name, the
 * avatar, the score, a highlight for the signed-in user and a mode icon. It then shows an animated
 * reward amount when one is given. The mode's ClassicModelRes supplies the icon and decides which
 * configured maximum rank is shown for unranked players.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

using UnityEngine.UI;

public class ClassicRankCell : UITableViewCell
{
    public Text rankText;
    public Text nameText;
    public UIWebImage avatar;
    public Image badge;
    public Image icon;
    public Image highlight;
    public Text valueText;
	public Image daoju;
    public RectTransform reward;
    public SkeletonGraphic jinbi;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// A rank of 0 or below means unranked and shows the mode's configured maximum; for example, a
    /// maximum of 100 gives "&gt;100". Any mode other than Time uses the Drop maximum. num is the
    /// reward amount, and 0 means no reward.
    /// </summary>
    public void SetData(ref SaRank rank, ClassicModelRes mode, int num=0 )
    {
        if (rank.rank > 0) {
            rankText.text = rank.rank.ToString();
        } else {
            int maxRank = 0;
            if (mode.model == SaClassicModel.Time) {
                maxRank = SaGameConfig.GetClassicMaxRankOfTime ();
            } else {
                maxRank = SaGameConfig.GetClassicMaxRankOfDrop ();
            }
            rankText.text = string.Format (">{0}", maxRank);
        }
        if (rank.name != null && rank.name.Length > 0) {
            nameText.text = rank.name;
        } else {
            nameText.text = "player";
        }
        // A picture for which IsAvatar is false is assigned as the avatar URL, but only when it
        // differs from the current one; an equal URL leaves the cell's image untouched. Otherwise
        // the built-in avatar for the picture is shown and the URL is cleared.
        if (rank.picture != null && !AvatarRes.Current.IsAvatar(rank.picture)) {
            if (rank.picture.Equals(avatar.URL)) {
            } else {
                avatar.placeHolder = AvatarRes.Current.placeHolder;
                avatar.image.texture = avatar.placeHolder;
                avatar.URL = rank.picture;
            }
        } else {
            avatar.placeHolder = AvatarRes.Current.GetAvatar(rank.picture);
            avatar.image.texture = avatar.placeHolder;
            avatar.URL = null;
        }
        // Ranks 1 to 3 replace the number with badges[rank - 1].
        if (rank.rank >= 1 && rank.rank <= 3) {
            rankText.gameObject.SetActive(false);
            badge.gameObject.SetActive(true);
            badge.sprite = LeaderboardRes.Current.badges[rank.rank - 1];
        } else {
            rankText.gameObject.SetActive(true);
            badge.gameObject.SetActive(false);
        }
        valueText.text = rank.score.ToString();

        highlight.enabled = SaFBData.Current.Account.UserId.Equals(rank.uid);

        if (null != mode.tipsSpr) {
            icon.gameObject.SetActive(true);
            icon.sprite = mode.tipsSpr;
        } else {
            icon.gameObject.SetActive(false);
        }

        InitProp(rank.rank, num);
    }
    /// <summary>
    /// Hides every child of reward, then shows jinbi only for a ranked row with a nonzero amount.
    /// The animation suffix is capped at 5, so rank 8 uses suffix 5.
    /// </summary>
    private void InitProp(int rank, int num)
    {
        for (int i = 0; i != reward.childCount; ++i)
        {
            reward.GetChild(i).gameObject.SetActive(false);
        }

        if (0 != num && rank > 0)
        {
            jinbi.gameObject.SetActive(true);
            int id = rank > 5 ? 5 : rank;
            jinbi.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, string.Format( "animation_xxjm_jiangli_{0}", id).ToString(), true);
            jinbi.transform.Find("Text").GetComponent<Text>().text = num.ToString();
        }
    }

}
