/// <summary>
/// The module services over the game's own data: coins through UIUserDatasMgr, lives through
/// SaGameData and SaRecovery, sounds through SaSFX, messages as a native alert.
/// </summary>
public class SaModuleImp : SaIModule
{
    static SaModuleImp sImp = null;

    public static SaModuleImp Imp
    {
        get
        {
            if (sImp == null)
            {
                sImp = new SaModuleImp();
            }
            return sImp;
        }
    }

    public int GetCoins()
    {
        return UIUserDatasMgr.GetInstance().Coins;
    }

    public void SetCoins(int coins)
    {
        UIUserDatasMgr.SetCoin(coins);
    }

    public int GetHearts()
    {
        return SaGameData.ShareInstance.Hearts;
    }

    public void SetHearts(int hearts)
    {
        UIUserDatasMgr.SetHeart(hearts);
    }

    public int GetMaxHearts()
    {
        return SaRecovery.Current.maxTimes;
    }

    /// <summary>
    /// Lives can be refilled up to the same maximum every day.
    /// </summary>
    public int GetMaxHeartsToday()
    {
        return SaRecovery.Current.maxTimes;
    }

    public void ShowMessageBox(string message)
    {
        DDJni.ShowSystemAlert(string.Empty, message, I2.Loc.ScriptLocalization.Get("OK"));
    }

    public void PlaySoundClick()
    {
        SaSFX.Current.PlayButtonSound();
    }

    public void PlaySoundClose()
    {
        SaSFX.Current.PlayButtonClose();
    }

    public void PlaySoundCheck()
    {
        SaSFX.Current.PlaySealSound();
    }
}
