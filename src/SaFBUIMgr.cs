using Ixberex;
using UnityEngine;

/// <summary>
/// Facebook social dialogs: life requests and gifts go out as Facebook game requests to friends
/// who play (asking the player to log in first), and the mailbox is the map's mail panel.
/// </summary>
public class SaFBUIMgr
{
    static SaFBUIMgr sCurrent = null;

    public static SaFBUIMgr Current
    {
        get
        {
            if (sCurrent == null)
            {
                sCurrent = new SaFBUIMgr();
            }
            return sCurrent;
        }
    }

    /// <summary>
    /// Asks friends for a life; the friends asked are remembered in the account.
    /// </summary>
    public void ShowFBSendReqDialog()
    {
        SendLifeRequest(LocalizationTextHelper.GetLocalTextByKey(eLocalTextKey.MAIL_BOX_ASK_ONE_LIFE), SaFBData.Current.AddReqs);
    }

    /// <summary>
    /// Sends friends a life; the friends served are remembered in the account.
    /// </summary>
    public void ShowFBSendGiveDialog()
    {
        SendLifeRequest(LocalizationTextHelper.GetLocalTextByKey(eLocalTextKey.MAIL_BOX_SEND_U_ONE_LIFE), SaFBData.Current.AddGives);
    }

    /// <summary>
    /// Opens the mail panel (prefab "MailBoxPanel" of the public UI bundle); with loginFirst a
    /// player who is not logged in is sent to the Facebook login instead.
    /// </summary>
    public void ShowMailBox(bool loginFirst = true)
    {
        if (loginFirst && !SaFBData.Current.IsLogin())
        {
            SaUIMgr.Current.Login();
            return;
        }
        GameObject prefab = SaResourcesLoader.GetInstance().LoadAsset<GameObject>(SaConst.kAssetBundlePublicUI, "MailBoxPanel");
        DG.UIDialog.NewInstance(prefab);
    }

    void SendLifeRequest(string message, SaFBData.OnFBGameRequest sent)
    {
        if (!SaFBData.Current.IsLogin())
        {
            SaUIMgr.Current.Login();
            return;
        }
        SaFBData.OnFBGameRequest onSent = null;
        onSent = (string[] users) =>
        {
            SaFBData.Current.eventGameRequest -= onSent;
            if (users != null)
            {
                sent(users);
            }
        };
        SaFBData.Current.eventGameRequest += onSent;
        SaFBData.Current.SendRequest(I2.Loc.ScriptLocalization.Get("Lives"), message, null, SaGameRequestFilter.SaGameRequestFilterAppUsers);
    }
}
