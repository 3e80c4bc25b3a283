/*
 * A map button that plays a click sound and opens the Facebook invite tip panel with no close
 * callback; Start attaches the listener to the Button on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//FacebookInvite button in mapScene
public class UITaskFacebookInviteButton : MonoBehaviour
{
    public GameObject coinImage;
    public GameObject coinsLabel;
    public GameObject friendsLabel;
    public GameObject iconAnimation;
	void Start () 
	{
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(OnClick);
	}
	
	void OnDestroy () 
	{
	}

	public void OnClick()
	{
        SaUIMgr.Current.PlayButtonSound();
        SaUIMgr.Current.ShowFbInviteFriendsTipPanel(null);
	}
}
