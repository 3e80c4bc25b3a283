/// <summary>
/// Potion record with an id, name, icon, animation name and price.
/// </summary>
public class PotionModel
{
    public int id;

    public string name = string.Empty;

    public string icon = string.Empty;

    public string animationName = string.Empty;

    public int price = 0;
}
