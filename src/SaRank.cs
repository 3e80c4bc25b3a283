using LitJson;

/// <summary>
/// One leaderboard row. rank is 1-based.
/// </summary>
public class SaRank
{
    public int rank;
    public string uid;
    public string name;
    public string picture;
    public long score;

    /// <summary>
    /// Reads a server leaderboard: an array of objects holding scoreKey, uidKey, "name", "picture"
    /// and optionally "rank". Rows without a rank are numbered by their position. A non-array
    /// result gives null.
    /// </summary>
    public static SaRank[] ParseRank(JsonData data, string scoreKey, string uidKey)
    {
        if (null == data || !data.IsArray)
        {
            return null;
        }
        SaRank[] ranks = new SaRank[data.Count];
        for (int i = 0; i < data.Count; i++)
        {
            JsonData row = data[i];
            SaRank rank = new SaRank();
            rank.rank = JsonHelper.GetInt(row, "rank", i + 1);
            rank.uid = JsonHelper.GetString(row, uidKey);
            rank.name = JsonHelper.GetString(row, "name");
            rank.picture = JsonHelper.GetString(row, "picture");
            rank.score = (long)JsonHelper.GetDouble(row, scoreKey);
            ranks[i] = rank;
        }
        return ranks;
    }
}
