/// <summary>
/// Data record for an item, tied to a category through categoryId and categoryObj, with a cost that
/// defaults to 1.
/// </summary>
public class GameItemModel
{
    public int id;

    public string name = string.Empty;

    public string icon = string.Empty;

    public int categoryId;

    public int subIndexInCategory;

    public int petId;

    public int cost = 1;

    public string aniName = string.Empty;

    public string endAniName = string.Empty;

    public GameCategoryModel categoryObj;
}
