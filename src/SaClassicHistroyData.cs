/// <summary>
/// A finished classic leaderboard period: the player's rank and score in it.
/// </summary>
public class SaClassicHistroyData
{
    public SaClassicModel model;
    public int period;
    public int rank;
    public int score;
}
