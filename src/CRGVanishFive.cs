/// <summary>
/// 检测和销毁五连及以上的种子
/// </summary>
public class CRGVanishFive : GIVanish
{
    /// <summary>
    /// Delegates to the inherited CheckVanishByNum with a count of 5 and returns its result.
    /// </summary>
    public override bool Vanish()
    {
        return CheckVanishByNum(5);
    }
}
