/*
 * Fills a chapter-ranking row through the base cell, putting the account's name and picture on the
 * player's own row and lighting its highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCrownCell : LeaderboardCell {

    public Image highlight;

    public void SetData(ref SaRank rank, int max)
    {
        bool self = SaFBData.Current.Account.UserId.Equals(rank.uid);
        if (self)
        {
            rank.name = SaFBData.Current.Account.name;
            rank.picture = SaFBData.Current.Account.picture;
        }
        base.SetData(ref rank, max);
        highlight.enabled = self;
    }
}
