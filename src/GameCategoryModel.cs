/// <summary>
/// Data record for a category: id, name, icon, disabled icon, animation name and background.
/// </summary>
public class GameCategoryModel
{
    public int id;

    public string name = string.Empty;

    public string icon = string.Empty;

    public string disabledIcon = string.Empty;

    public string aniName = string.Empty;

    public string bg = string.Empty;
}
