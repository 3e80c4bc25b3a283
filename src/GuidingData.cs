/// <summary>
/// Two-string record, a type and a title, both defaulting to string.Empty.
/// </summary>
public class GuidingData
{
    //引导的方式，描述型或是点击显示型
    public string type = string.Empty;

    public string title = string.Empty;
}
