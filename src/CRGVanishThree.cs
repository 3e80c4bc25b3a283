/// <summary>
/// 检测和销毁三连及以上的种子
/// </summary>
public class CRGVanishThree : GIVanish
{
    /// <summary>
    /// Delegates to the inherited CheckVanishByNum with a count of 3 and returns its result.
    /// </summary>
    public override bool Vanish()
    {
        return CheckVanishByNum(3);
    }
}
