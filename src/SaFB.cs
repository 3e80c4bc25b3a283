/*
 * Shared constants for the social account layer, plus SaRanking, a three-number record that
 * round-trips through LitJson.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class SaFBConst
{
	/// <summary>
	/// 3*86400 seconds, that is three days.
	/// </summary>
	public const int friendsExpiredSecs= 3*86400;

	public const string kFBData= "SaFBData1";

	public const string appstoreId= "YOUR_APPSTORE_ID";
	public const string androidPackage= "YOUR_ANDROID_PACKAGE";

	public const string firLinkUrl= "https://petcarematch3game.lanmeto.com/op/reward_referral?invitedby={0}";
	public const string firLinkDomain= "babypetmatch3games.page.link";
}

public struct SaRanking
{
	public int stage;
	public int chapter;
	public int friend;

	public JsonData toJson ()
	{
		return new JsonData() {
			["stage"]= stage,
			["chapter"]= chapter,
			["friend"]= friend
		};
	}

	public void SetJson (JsonData data)
	{
		// Reads back the three keys that toJson writes.
		stage= JsonHelper.GetInt(data, "stage");
		chapter= JsonHelper.GetInt(data, "chapter");
		friend= JsonHelper.GetInt(data, "friend");
	}
}
