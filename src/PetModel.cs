/// <summary>
/// Data record for a pet: kind, name, sex, birth and address, plus asset names for its normal,
/// disabled and pressed icons, table, background, door and head skin.
/// </summary>
public class PetModel
{
    public int id;

    public string petKind = string.Empty;

    public string petIcon = string.Empty;

    public string disabledIcon = string.Empty;

    public string pressedIcon = string.Empty;

    public string petName = string.Empty;

    public string petSex = string.Empty;

    public int petBirth = 0;

    public string petAddress = string.Empty;

    public string table = string.Empty;

    public string bg = string.Empty;

    public string door = string.Empty;

    public string headSkin = string.Empty;
}
