    /// <summary>
    /// Immutable pair of a user id and a long score, each set once by the constructor.
    /// </summary>
    public class LevelRankData
    {
        public readonly string userId;
        public readonly long userScore;

        public LevelRankData(string Id, long Score)
        {
            userId = Id;
            userScore = Score;
        }
    }
