/// <summary>
/// A sale offer from the activity server: discount in percent, price index and contents.
/// </summary>
public class SaOnSale
{
    public int off;
    public int priceIndex;
    public BrProp[] props;
}
