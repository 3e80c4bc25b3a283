using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rating and feedback dialog (SaUIMgr.ShowFeedBack): the player picks 1 to 5 stars and may write a text;
/// Submit hands both to feedBackCall. cancelCall runs when the dialog closes, submitted or not.
/// </summary>
public class FeedBackPanel : SaDialog
{
    public Toggle[] stars;
    public InputField feedback;

    public CanCelFeedBackCallFun cancelCall;
    public FeedBackCallFun feedBackCall;

    int starNum;

    protected override void Start()
    {
        base.Start();
        SaUIMgr.Current.PlayPoPSound();
    }

    public void OnStar(int num)
    {
        SaUIMgr.Current.PlayButtonSound();
        starNum = num;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetIsOnWithoutNotify(i < num);
        }
    }

    public void Submit()
    {
        if (starNum == 0)
        {
            return;
        }
        SaUIMgr.Current.PlayButtonSound();
        if (feedBackCall != null)
        {
            feedBackCall(starNum, feedback.text);
        }
        Close();
    }

    public void OnClose()
    {
        SaUIMgr.Current.PlayCloseSound();
        Close();
    }

    void Close()
    {
        if (cancelCall != null)
        {
            cancelCall();
        }
        Destroy(gameObject);
    }
}
