/// <summary>
/// 检测和销毁七连及以上的种子
/// </summary>
public class CRGVanishSeven : GIVanish
{
    /// <summary>
    /// Delegates to the inherited CheckVanishByNum with a count of 7 and returns its result.
    /// </summary>
    public override bool Vanish()
    {
        return CheckVanishByNum(7);
    }
}
