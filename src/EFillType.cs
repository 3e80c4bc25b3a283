/// <summary>
/// Names for GIFill.fillTypes entries. A spawn seat whose fill type is None drops only plain
/// pieces (FillType value 0).
/// </summary>
public static class EFillType
{
    public const FillType None = FillType.Common;
}
