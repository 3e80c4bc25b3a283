/*
 * Fills one leaderboard row from an SaRank and the table's maximum rank. SetData writes the rank
 * label or badge, the name, the avatar, the score and the own-row highlight. It then hands the
 * rank to InitProp, which hides every child of reward and re-enables jinbi or daoju for each bonus
 * entry that SaGameConfig returns for that rank.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class BombsRankingCell : UITableViewCell
{

	public Text rankText;
	public Text nameText;
	public UIWebImage avatar;
	public Image badge;
	public Image highlight;
	public Text valueText;
	public Image daoju;
	public RectTransform reward;
    public SkeletonGraphic jinbi;

	void Start()
    {
	    
    }
	

	/// <summary>
	/// A rank of zero or below means the player is outside the listed range: rank 0 with max 100
	/// shows "&gt;100".
	/// </summary>
	public void SetData( ref SaRank rank, int max)
	{
		if( rank.rank>0)
		{
			rankText.text = rank.rank.ToString();
		}else
		{
			rankText.text = string.Format(">{0}", max);
		}


		if( rank.name!=null && rank.name.Length>0)
		{
			nameText.text = rank.name;
		}else
		{
			nameText.text = "player";
		}

		if( rank.picture!=null && !AvatarRes.Current.IsAvatar(rank.picture))
		{
			// The URL is reassigned only when it differs, so refreshing a row with the same
			// picture keeps the loaded texture instead of resetting it to the placeholder.
			if( !rank.picture.Equals( avatar.URL))
			{
				avatar.placeHolder = AvatarRes.Current.placeHolder;
				avatar.image.texture = avatar.placeHolder;
				avatar.URL = rank.picture;
			}
		}else
		{
			// Built-in avatar keys and a null picture both use a local texture from AvatarRes.
			// Clearing URL stops avatar from loading a remote image.
			avatar.placeHolder = AvatarRes.Current.GetAvatar( rank.picture);
			avatar.image.texture = avatar.placeHolder;
			avatar.URL = null;
		}
		
		if( rank.rank>=1 && rank.rank<=3)
		{
			rankText.gameObject.SetActive(false);
			badge.gameObject.SetActive(true);
			// badges is indexed from zero, so rank 2 uses badges[1] and the array needs at least
			// three entries.
			badge.sprite = LeaderboardRes.Current.badges[rank.rank - 1];
		}else
		{
			rankText.gameObject.SetActive(true);
			badge.gameObject.SetActive(false);
		}
		
		valueText.text = rank.score.ToString();
		
		highlight.enabled = SaFBData.Current.Account.UserId.Equals(rank.uid);

		InitProp( rank.rank);
	}

	void InitProp( int rank)
	{
        for (int i = 0; i != reward.childCount; i++)
        {
            reward.GetChild(i).gameObject.SetActive(false);
        }
		
		List<int> propIds;
		List<int> propCounts;
		
		SaGameConfig.GetBombsLeaderBonus( rank, out propIds, out propCounts);
		// When this rank has no bonus, every reward child stays hidden.
		if( propIds==null)
		{
			return;
		}

        // propCounts is read at the same index, so it must be at least as long as propIds.
        for (int i=0; i!= propIds.Count; i++)
        {
            BrPropId propId = (BrPropId)propIds[i];
            if ( propId == BrPropId.Coins)
            {
                jinbi.gameObject.SetActive(true);
                // The animation suffix is capped at 5: rank 2 plays suffix 2, and rank 9 plays
                // suffix 5.
                int rankImg = (rank > 5 ? 5 : rank);
                jinbi.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, string.Format("animation_xxjm_jiangli_{0}", rankImg), true);
                jinbi.transform.Find("Text").GetComponent<Text>().text = propCounts[i].ToString();
            }
            else
            {
                // Every non-coin entry writes to the same daoju, so when there are several, the
                // last one is what shows.
                daoju.gameObject.SetActive(true);
				daoju.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId((BrPropId)propIds[i]);
				daoju.transform.Find("Text").GetComponent<Text>().text = "x" + propCounts[i].ToString();
            }
        }
    }

	
}
