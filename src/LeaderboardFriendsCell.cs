/*
 * Fills a friends-ranking row through the base cell. It puts the account's name and picture on the
 * player's own row, shows the score as a level label, and highlights that row.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardFriendsCell : LeaderboardCell {

    public Image highlight;

    public void SetData(ref SaRank rank, int max)
    {
        bool self = SaFBData.Current.Account.uid.Equals(rank.uid);
        if (self)
        {
            rank.name = SaFBData.Current.Account.name;
            rank.picture = SaFBData.Current.Account.picture;
        }
        base.SetData(ref rank, max);
        valueText.text = string.Format("LV.{0}", rank.score);
        highlight.enabled = self;
    }
}
