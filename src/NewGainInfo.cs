/// <summary>
/// Data record for a reward notice: id, reward type, title, instruction and button text, plus
/// integer isShare, isUpdate and hasLight fields.
/// </summary>
public class NewGainInfo
{
    public int id;

    //哪种礼物，获得奖励得类型，例如猫党长的礼物类型为cat
    public string type = string.Empty;

    //标题
    public string title = string.Empty;

    //描述
    public string instruction = string.Empty;

    public string button = string.Empty;

    public int isShare;

    public int isUpdate;

    public int hasLight;
}
