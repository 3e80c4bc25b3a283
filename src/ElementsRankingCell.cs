/*
 * Fills one leaderboard row from a SaRank: the rank number (or ">max" when the rank is not
 * positive), the name with a fallback, the avatar, a badge for ranks 1–3, the score, a highlight
 * on the player's own row, and a preview of the reward for that rank.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine.Unity;
using UnityEngine.UI;

public class ElementsRankingCell : UITableViewCell
{
	public Text			rankText;
	public Text			nameText;
	public UIWebImage	avatar;
	public Image		badge;	
	public Image		highlight;
	public Text			valueText;
	public Image 		daoju;
	public RectTransform reward;
	public SkeletonGraphic	jinbi;

	void Start()
	{
		
	}

	public void SetData(ref SaRank rank, int max)
	{		
		if(rank.rank>0)
		{
			rankText.text = rank.rank.ToString();
		}
		else
		{
			rankText.text = string.Format(">{0}",max);
		}
		
		if(null!=rank.name && rank.name.Length>0)
		{
			nameText.text = rank.name;
		}
		else
		{
			nameText.text = "player";
		}
		
		// A remote picture is assigned only when its URL differs from the current one, so a reused
		// cell keeps an image it has already loaded. Built-in or null pictures use a local avatar
		// and clear the URL.
		if(null!=rank.picture && !AvatarRes.Current.IsAvatar(rank.picture))
		{
			if(!rank.picture.Equals(avatar.URL))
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
		
		if(rank.rank>=1 && rank.rank<=3)
		{
			rankText.gameObject.SetActive(false);
			badge.gameObject.SetActive(true);
			// Ranks 1–3 map to badges[0] through badges[2] and replace the number.
			badge.sprite = LeaderboardRes.Current.badges[rank.rank-1];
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
	
	/// <summary>
	/// Every reward slot is hidden before this rank's bonus is shown. The coin animation index is
	/// capped at 5: rank 4 plays "_4", and rank 9 plays "_5".
	/// </summary>
	private void InitProp(int rank)
	{
		for(int i = 0 ; i != reward.childCount ; i ++)
		{
			reward.GetChild(i).gameObject.SetActive(false);
		}
		List<int> items, nums;
		SaGameConfig.GetElementsLeaderBonus(rank, out items, out nums);
		if(null==items)
		{
			return;
		}
		for(int i=0;i!=items.Count;i++)
		{
			BrPropId item = (BrPropId)items[i];
			if(BrPropId.Coins == item)
			{
				jinbi.gameObject.SetActive(true);
				int index = rank > 5 ? 5 : rank;
				jinbi.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, string.Format("animation_xxjm_jiangli_{0}",index), true);
				jinbi.transform.Find("Text").GetComponent<Text>().text = nums[i].ToString();
			}
			else
			{
				daoju.gameObject.SetActive(true);
               	daoju.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(item);
				daoju.transform.Find("Text").GetComponent<Text>().text = "x" + nums[i].ToString();
			}
		}
	}

}
