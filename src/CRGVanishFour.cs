/// <summary>
/// 检测和销毁四连及以上的种子
/// </summary>
public class CRGVanishFour : GIVanish
{
    /// <summary>
    /// Delegates to the inherited CheckVanishByNum with a count of 4 and returns its result.
    /// </summary>
    public override bool Vanish()
    {
        return CheckVanishByNum(4);
    }
}
