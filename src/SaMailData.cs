/*
 * Keeps the player's mail list. ReadMail asks SaIServer for the mail, and OnReadMail replaces the
 * array and raises eventMail. DeleteMail drops a mail from the local list at once and asks the
 * server to delete it; OnDeleteMail then raises eventMailDeleted. Each server call hooks its
 * handler just before the request, and the handler unhooks itself when the answer comes.
 */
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

    public event OnMail eventMail;
    public event OnMailDeleted eventMailDeleted;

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
        // Removing before adding leaves a single subscription when ReadMail is called again before
        // an answer arrives.
        SaIServer.Current.eventReadMail += OnReadMail;
        SaIServer.Current.ReadMail();
    }

    private void OnReadMail(JsonData result, string error, JsonData postData)
    {
        SaIServer.Current.eventReadMail -= OnReadMail;
        // Only a JSON array counts as success. On failure the earlier list, or null, is kept, and
        // eventMail still fires with success false.
        bool success = null == error && null != result && result.IsArray;
        if (success)
        {
            mails = new SaMail[result.Count];
            for (int i = 0; i < result.Count; i++)
            {
                mails[i] = new SaMail();
                mails[i].SetJsonData(result[i]);
            }
        }
        if (null != eventMail)
        {
            eventMail(mails, success);
        }
    }

    /// <summary>
    /// A mail taken (accepted) is deleted on the server and dropped from the list.
    /// </summary>
    public void DeleteMail(string id)
    {
        if (null != mails)
        {
            // The mail leaves the local list before the server answers, so it stays hidden even if
            // the delete fails, until the next read.
            mails = System.Array.FindAll(mails, m => m.id != id);
        }
        SaIServer.Current.eventDeleteMail -= OnDeleteMail;
        SaIServer.Current.eventDeleteMail += OnDeleteMail;
        SaIServer.Current.DeleteMail(id);
    }

    private void OnDeleteMail(JsonData result, string error, JsonData postData)
    {
        SaIServer.Current.eventDeleteMail -= OnDeleteMail;
        if (null != eventMailDeleted)
        {
            // Listeners get the request's postData rather than the id, and success means only that
            // no error came back.
            eventMailDeleted(postData, null == error);
        }
    }
}
