/*
 * Result dialog comparing the player's rank with a friend's. intRankingInfo fills in name, avatar
 * URL, rank and score for both, then calls SendCrossFriend with the friend's uid and the player's
 * score cast to int. shareCallBack reuses the stored self entry, so intRankingInfo must run before
 * it. Closing plays the background exit animation, whose finish callback is close.
 */
using UnityEngine;
using DG;
using DGCommon;
using UnityEngine.UI;
using I2.Loc;


public class overRankingPanel : SaDialog
{

    public Text selfnames;
    public UIWebImage selfavatars;
    public int selfrankIndex;
    public Text selfrankNumText;
    public Text selLvNumText;
    public Text friendNames;
    public UIWebImage friendAvatars;
    public int friendRankIndex;
    public Text friendRankNumText;
    public Text friendLvNumText;
    public GameObject middleBg;
    public GameObject shareButton;


    public VoidCallBack closeCall;
    private SaRank selfRankIn;

    protected  void Start()
	{
        base.Start();
        SaUIMgr.Current.PlayPoPSound();
        //FB share
        if(!SaShare.IsOn())
        {
            // The share button is hidden when sharing is off; shareCallBack checks again, so a
            // call from elsewhere also does nothing.
            shareButton.SetActive(false);
        }
	}

    public void intRankingInfo(SaRank selfRankInfo, SaRank friendRankInfo)
    {
        // Kept so shareCallBack can send the player's score later.
        selfRankIn = selfRankInfo;

        selfnames.text = selfRankInfo.name;
        selfavatars.URL = selfRankInfo.picture;
        selfrankNumText.text = selfRankInfo.rank.ToString();
        selLvNumText.text = selfRankInfo.score.ToString();

        friendNames.text = friendRankInfo.name;
        friendAvatars.URL = friendRankInfo.picture;
        friendRankNumText.text= friendRankInfo.rank.ToString();
        friendLvNumText.text = friendRankInfo.score.ToString();

        SaFBData.Current.SendCrossFriend(friendRankInfo.uid, (int) selfRankInfo.score);
    }


    public void closeCallBack()
    {
        SaUIMgr.Current.PlayCloseSound();
        BgAnimation bganimation = (BgAnimation)this.middleBg.GetComponent("BgAnimation");
        bganimation.finishCall = close;
        // Sets animation type 0 before the exit starts; close runs the optional closeCall and
        // destroys the dialog when the animation finishes.
        bganimation.enterAnimationType = 0;
        bganimation.PalyEixtAnimation();
    }

    public void shareCallBack()
    {
        if(!SaShare.IsOn())
        {
            return;
        }
        SaUIMgr.Current.PlayButtonSound();
        // Shares using the friend's name as shown on screen and the stored self score cast to int.
        SaShare.CrossFriend(friendNames.text, (int)selfRankIn.score);

    }

    void close()
    {
        if (closeCall != null)
        {
            closeCall();
        }
        GameObject.Destroy(this.gameObject);
    }
}
