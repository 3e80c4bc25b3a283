/// <summary>
/// Record of a flower purchase with tool number.
/// </summary>
public class CostStar
{
    //购买类型 有goodtask或是dailytask
    public string type = string.Empty;

    //购买工具编号,引导使用
    public int tool_NO;
    //消费花朵多少
    public int cost;
}
