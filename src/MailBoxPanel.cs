using Ixberex;
using UnityEngine;

/// <summary>
/// The mailbox (prefab "MailBoxPanel", opened by SaFBUIMgr.ShowMailBox): one MailCell a mail read
/// from the game server. Taking a mail adds its lives or coins (a life counts as an accept) and
/// deletes it on the server; a friend's request for a life is answered by sending that friend one.
/// </summary>
public class MailBoxPanel : SaDialog
{
    public Transform content;
    public GameObject cellPrefab;

    protected override void Start()
    {
        base.Start();
        SaMailData.Instance.eventMail += OnMail;
        SaMailData.Instance.ReadMail();
    }

    protected override void OnDestroy()
    {
        SaMailData.Instance.eventMail -= OnMail;
        base.OnDestroy();
    }

    void OnMail(SaMail[] mails, bool success)
    {
        SaMailData.Instance.eventMail -= OnMail;
        if (null == mails)
        {
            return;
        }
        foreach (SaMail mail in mails)
        {
            GameObject cell = Instantiate(cellPrefab);
            cell.transform.SetParent(content, false);
            cell.GetComponent<MailCell>().SetData(this, mail);
        }
    }

    public void Take(MailCell cell)
    {
        SaUIMgr.Current.PlayButtonSound();
        SaMail mail = cell.mail;
        if (mail.type == SaMailType.SaMailTypeHeartReq)
        {
            SaAccount friend = new SaAccount();
            friend.uid = mail.from;
            SaFBData.Current.SendRequest(I2.Loc.ScriptLocalization.Get("Lives"),
                LocalizationTextHelper.GetLocalTextByKey(eLocalTextKey.MAIL_BOX_SEND_U_ONE_LIFE), new SaAccount[] { friend });
        }
        else if (mail.attachmentType == SaMailAttachmentType.SaMailAttachmentTypeHeart)
        {
            UIUserDatasMgr.SetHeart(SaGameData.ShareInstance.Hearts + mail.attachmentNum, false);
            SaFBData.Current.Account.AddAccepts(mail.attachmentNum);
        }
        else if (mail.attachmentType == SaMailAttachmentType.SaMailAttachmentTypeCoin)
        {
            UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins + mail.attachmentNum, true, true);
        }
        SaMailData.Instance.DeleteMail(mail.id);
        Destroy(cell.gameObject);
    }

    public void OnClose()
    {
        SaUIMgr.Current.PlayCloseSound();
        Dismiss(string.Empty);
    }
}
