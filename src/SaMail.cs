using LitJson;

/// <summary>
/// One mail from the game server: a heart request or gift from a friend, or a system reward.
/// </summary>
public class SaMail
{
    public string id;
    public SaMailType type;
    public SaMailSystemType systemType;
    public string from;
    public SaMailAttachmentType attachmentType;
    public int attachmentNum;

    public void SetJsonData(JsonData data)
    {
        id = JsonHelper.GetString(data, "id");
        type = (SaMailType)JsonHelper.GetInt(data, "type");
        systemType = (SaMailSystemType)JsonHelper.GetInt(data, "system_type");
        from = JsonHelper.GetString(data, "from");
        attachmentType = (SaMailAttachmentType)JsonHelper.GetInt(data, "attachment_type");
        attachmentNum = JsonHelper.GetInt(data, "attachment_num");
    }
}
