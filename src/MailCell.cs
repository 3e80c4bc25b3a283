using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One mail of the MailBoxPanel: who sent it, what it holds, and its take button.
/// </summary>
public class MailCell : MonoBehaviour
{
    public Text fromText;
    public Text giftText;

    public SaMail mail;
    MailBoxPanel panel;

    public void SetData(MailBoxPanel owner, SaMail data)
    {
        panel = owner;
        mail = data;
        fromText.text = data.from;
        giftText.text = data.type == SaMailType.SaMailTypeHeartReq ? I2.Loc.ScriptLocalization.Get("Lives") + "?" : "x" + data.attachmentNum;
    }

    public void OnTake()
    {
        panel.Take(this);
    }
}
