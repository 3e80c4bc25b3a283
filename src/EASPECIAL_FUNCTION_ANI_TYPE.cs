/// <summary>
/// Feature ids of the "feature" rows in NewGainData. The other features pass their ids as plain
/// ints (2 daily bonus, 17 infinite lives, 18 donuts, 23 seven-day chest, 24 card days...).
/// </summary>
public enum EASPECIAL_FUNCTION_ANI_TYPE
{
    STAR_TOURNAMENT = 22,
}
