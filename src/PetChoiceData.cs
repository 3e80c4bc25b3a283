/// <summary>
/// Four-field record: an integer id plus pet, name and level strings.
/// </summary>
public class PetChoiceData
{
    public int id;
    public string pet = string.Empty;
    public string name = string.Empty;
    public string level = string.Empty;
}
