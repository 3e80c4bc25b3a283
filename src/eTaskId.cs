/// <summary>
/// Ids of the basic (1000s) and event (2000s) tasks that are named through this enum.
/// </summary>
public enum eTaskId
{
    FacebookLogin = 1004,
    IAPSale = 1005,
    IAPShop = 1007,
    FacebookInvite = 2001,
}
