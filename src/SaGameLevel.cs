using LitJson;

/// <summary>
/// Result of one level: best stars and score, and whether it was won at the first try. Stored as
/// JSON {level, star, score, first_win} in the account's levels and sent to the game server.
/// </summary>
public class SaGameLevel
{
    public int level;
    public int star;
    public int score;
    public bool firstWin;

    public SaGameLevel()
    {
    }

    public SaGameLevel(int level, int star, int score, bool firstWin)
    {
        this.level = level;
        this.star = star;
        this.score = score;
        this.firstWin = firstWin;
    }

    public static SaGameLevel Build(JsonData data)
    {
        SaGameLevel gl = new SaGameLevel();
        gl.level = JsonHelper.GetInt(data, "level");
        gl.star = JsonHelper.GetInt(data, "star");
        gl.score = JsonHelper.GetInt(data, "score");
        gl.firstWin = JsonHelper.GetBool(data, "first_win");
        return gl;
    }

    public JsonData ToJsonData()
    {
        JsonData data = new JsonData();
        data["level"] = level;
        data["star"] = star;
        data["score"] = score;
        data["first_win"] = firstWin;
        return data;
    }
}
