/// <summary>
/// A pet item category with the level that unlocks it.
/// </summary>
public class GameCategoryLock
{
    public int categoryId;
    public int lockLevel;
}
