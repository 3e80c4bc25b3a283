/*
 * Fills one stars-leaderboard row from a SaRank entry: rank text or a top-three badge, name,
 * avatar, score, a highlight on the signed-in account's row, and the reward icons SaGameConfig
 * lists for that rank. SetData sets the row fields, then calls InitProp for the rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Ixberex;
using Spine.Unity;

using ObviLia.Network.API.ILProtocol;
using ObviLia.Account;

using FenvoVan;
using FenvoVan.ConfigHub;

public class StarsRankingCell : UITableViewCell
{
    public Text rankText;

    public Text nameText;

    public UIWebImage avatar;
    public Image badge;
    public Image highlight;

    public Text valueText;

    public Image chuzi;
    public RectTransform reward;

    public SkeletonGraphic jinbi;
    
    void Start()
    {

    }

    /// <summary>
    /// A rank of zero or below has no position to print, so max is shown as a bound: rank 0 with
    /// max 100 reads "&gt;100".
    /// </summary>
    public void SetData(ref SaRank rank, int max)
    {
        if (rank.rank > 0)
        {
            rankText.text = rank.rank.ToString();
        }
        else
        {
            rankText.text = String.Format(">{0}", max);
        }

        if( rank.name != null && rank.name.Length > 0 )
        {
            nameText.text = rank.name;
        }

        else
        {
            nameText.text = "player";
        }

        // A picture that is not a built-in avatar is loaded as a web URL, and the texture is reset
        // only when it differs from avatar.URL. Otherwise the built-in avatar becomes the
        // placeholder and the URL is cleared.
        if (rank.picture != null && !AvatarRes.Current.IsAvatar(rank.picture))
        {
            if (!rank.picture.Equals(avatar.URL))
            {
                avatar.placeHolder = AvatarRes.Current.placeHolder;
                avatar.image.texture = avatar.placeHolder;
                avatar.URL = rank.picture;
            }
        }

        else
        {
            avatar.placeHolder = AvatarRes.Current.GetAvatar(rank.picture);
            avatar.image.texture = avatar.placeHolder;
            avatar.URL = null;
        }

        // Ranks 1 to 3 show badges[rank - 1] instead of the number, so badges must hold at least
        // three sprites.
        if (rank.rank >= 1 && rank.rank <= 3)
        {
            rankText.gameObject.SetActive(false);
            badge.gameObject.SetActive(true);
            badge.sprite = LeaderboardRes.Current.badges[rank.rank - 1];
        }

        else
        {
            rankText.gameObject.SetActive(true);
            badge.gameObject.SetActive(false);
        }

        valueText.text = rank.score.ToString();

        highlight.enabled = SaFBData.Current.Account.UserId.Equals(rank.uid);

        InitProp(rank.rank);
    }

    private void InitProp( int rank)
    {
        // Hides every reward child first, so icons from a previously shown rank stay hidden when
        // the config returns fewer entries or null ids.
        for (int i = 0; i != reward.childCount; ++i)
        {
            reward.GetChild(i).gameObject.SetActive(false);
        }
        List<int> ids, nums;
        SaGameConfig.GetStarsLeaderBonus(rank, out ids, out nums);
        if (ids == null)
        {
            return;
        }
        for (int i = 0; i != ids.Count; ++i)
        {
            var id = (BrPropId)ids[i];
            if (id == BrPropId.Coins)
            {

                jinbi.gameObject.SetActive(true);
				// The animation suffix is capped at 5: rank 2 plays the _2 animation, rank 7 plays
				// _5.
				int t = rank > 5 ? 5 : rank;
				jinbi.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, string.Format("animation_xxjm_jiangli_{0}", t), true);
                jinbi.transform.Find("Text").GetComponent<Text>().text = nums[i].ToString();
            }
            else
            {
                // Every non-coin prop uses the single chuzi icon, so with several the last one in
                // ids is shown.
                chuzi.gameObject.SetActive(true);
                chuzi.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(id);
                chuzi.transform.Find("Text").GetComponent<Text>().text = "x"+nums[i].ToString();
            }
        }
    }
}
