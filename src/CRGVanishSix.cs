/// <summary>
/// 检测和销毁六连及以上的种子
/// </summary>
public class CRGVanishSix : GIVanish
{
    /// <summary>
    /// Delegates to the inherited CheckVanishByNum with a count of 6 and returns its result.
    /// </summary>
    public override bool Vanish()
    {
        return CheckVanishByNum(6);
    }
}
