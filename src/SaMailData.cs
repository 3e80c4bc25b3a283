using LitJson;

/// <summary>
/// The player's mailbox, read from the game server.
/// </summary>
public class SaMailData
{
    private static SaMailData instance = null;

    public static SaMailData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaMailData();
            }
            return instance;
        }
    }

    private SaMail[] mails = null;

    public SaMail[] Mails
    {
        get { return mails; }
    }

    public void ClearMail()
    {
        mails = null;
    }

    public void ReadMail()
    {
        SaIServer.Current.eventReadMail -= OnReadMail;
        SaIServer.Current.eventReadMail += OnReadMail;
        SaIServer.Current.ReadMail();
    }

    private void OnReadMail(JsonData result, string error, JsonData postData)
    {
        SaIServer.Current.eventReadMail -= OnReadMail;
        if (null == error && null != result && result.IsArray)
        {
            mails = new SaMail[result.Count];
            for (int i = 0; i < result.Count; i++)
            {
                mails[i] = new SaMail();
                mails[i].SetJsonData(result[i]);
            }
        }
    }
}
