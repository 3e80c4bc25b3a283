/*
 * Pops up an announcement for a new prop or feature. Start fills the texts, reparents an optional
 * item and fades the backdrop in; 0.2 seconds later ShowAni plays the light animation and scales
 * the content up. OnClickCall tells the level map to show its UI, then either flies the item to
 * endObj's position or just waits 0.3 seconds; both paths run buttonOnClick and destroy the panel.
 * A checked, visible share toggle also triggers a share for two specific titles.
 */
using UnityEngine;
using Spine.Unity;
using Ixberex;
using UnityEngine.UI;
using DG;
using DG.Tweening;
public class ShowNewElementPanel : MonoBehaviour
{
	[HideInInspector]
	public ButtonOnClickCallBack buttonOnClick;
	public GameObject title;
	public GameObject button;
	public GameObject help;
	public GameObject light;
   
	[HideInInspector]
	public int isUpdate;
	public GameObject toggle;
	[HideInInspector]
	public string type;
	/// <summary>
	/// 1 makes the share toggle visible, unless sharing is switched off.
	/// </summary>
	[HideInInspector]
	public int isShare;
	/// <summary>
	/// 1 plays the light animation; any other value hides the light.
	/// </summary>
	public int hasLight;
	[HideInInspector]
	public Transform endObj;
	/// <summary>
	/// World position the item flies to; taken from endObj in ShowAni when endObj is set.
	/// </summary>
	[HideInInspector]
	public Vector3 endpos;
	[HideInInspector]
	public GameObject getItem;
	[HideInInspector]
	public string titleText = string.Empty;
	[HideInInspector]
	public string buttonText = string.Empty;
	[HideInInspector]
	public string helpText = string.Empty;
	public GameObject titleTextObj;
	public GameObject buttonTextObj;

	private GameObject beamObj;
	private TaskMapPanel panel;
   
	void Start()
	{
		SaSFX.Current.ShowPanelSound();

        // title
        titleTextObj.GetComponent<UnityEngine.UI.Text>().text = titleText;
		// button
		buttonTextObj.GetComponent<UnityEngine.UI.Text>().text = buttonText;
		//help
		helpText = helpText.Replace("\\n", "\n");
		help.GetComponent<UnityEngine.UI.Text>().text = helpText;
		if (getItem != null)
		{
			FeatureShowAni fa = getItem.GetComponent<FeatureShowAni>();
			// Reparents without keeping world position, so the item keeps its local transform
			// under the panel.
			getItem.transform.SetParent(this.transform, false);
			if (fa.type == 0)
				getItem.transform.localPosition = new Vector3(0, 20, 0);
		}

		ItweenUI itweenUI = transform.GetComponent<ItweenUI>();
		// Fades the backdrop from 0 to about half opacity over 0.3 seconds.
		itweenUI.FadeInOrOut(0f, 0.5058824f, "easeInSine", 0.3f, 0f);
		if (isShare == 1)
		{
			toggle.SetActive(true);
		}
		// Runs after the isShare check, so with sharing off the toggle stays hidden even when
		// isShare is 1.
		if (!SaShare.IsOn())
		{
			toggle.SetActive(false);
		}

		Invoke("ShowAni", 0.2f);
	}

	private void ShowAni()
	{
		if (endObj != null)
		{		
			// Read here, so later movement of endObj does not change the fly target.
			endpos = endObj.transform.position;
		}
		TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.CLOSE_UI);
		if (hasLight == 1)
		{
			Spine.AnimationState state = light.GetComponent<SkeletonGraphic>().AnimationState;
			state.ClearTracks();
			// "prop" and "feature" each play an intro once and then loop an idle animation; other
			// types leave the cleared tracks empty.
			if (type == "prop")
			{
				state.SetAnimation(0, "animation_balloon_in", false);                  
                state.AddAnimation(0, "animation_balloon", true, 0f);
			}			
			else if (type == "feature")
			{
				state.SetAnimation(0, "animation_jingui_in", false);						
                state.AddAnimation(0, "animation_jingui", true, 0f);
            }
			light.GetComponent<SkeletonGraphic>().timeScale = 1f;
		}
		else
		{
			light.SetActive(false);
		}
		if (toggle.activeSelf)
		{
			Toggle toggleComponent = toggle.GetComponent<Toggle>();
			// Starts from the stored share preference and writes changes back through
			// OnToggleValueChanged.
			toggleComponent.isOn = SaShare.IsCheck(SaShare.Id.Others);
			toggleComponent.onValueChanged.AddListener(OnToggleValueChanged);
		}

		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.4f, "onupdate", "StartAniChange", "onupdatetarget", this.gameObject));
	}

	/// <summary>
	/// Starts the ani change.
	/// </summary>
	/// <param name="t">T.</param>
	private void StartAniChange(float t)
	{
		title.transform.localScale = new Vector3(t, t, t);
		help.transform.localScale = new Vector3(t, t, t);
		button.transform.localScale = new Vector3(t, t, t);
	}

	private void OnToggleValueChanged(bool value)
	{
		SaShare.SetCheck(SaShare.Id.Others, value);
	}

	/// <summary>
	/// Raises the click call event.
	/// </summary>
	public void OnClickCall()
	{
		SaSFX.Current.PlayButtonSound();
		if (getItem != null && endObj != null)
		{
			TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
			Invoke("ShowGetItemFlyToPanel", 0.3f);
		}			
        else
        {
            TSingleton<EventSystem>.S.Send<eUILevelMapMessage>(eUILevelMapMessage.SHOW_UI);
			Invoke("WaitCallBack", 0.3f);
		}
			
		//点击跟随分享
		if (toggle.activeSelf && toggle.GetComponent<Toggle>().isOn)
		{
			// The share kind is chosen by comparing titleText, as passed in, with fixed titles.
			if (titleText== "New Chapter")
			{
				SaShare.PassChapter(UIUserDatasMgr.GetMaxStage());
			}
			else if (titleText == "Star Tournament")
			{
				SaRank[] ranks = SaFBData.Current.GetFriendLeaderboardCache();
				if (ranks != null)
				{
					// rank stays -1 if the player's uid is not in the cached friend leaderboard,
					// and the last match wins on duplicates. A null cache shares nothing.
					int rank = -1;
					for (int i = 0; i < ranks.Length; i++)
					{
						SaRank r = ranks[i];
						if (SaFBData.Current.Account.uid.Equals(ranks[i].uid))
						{
							rank = ranks[i].rank;
						}
					}
					SaShare.LeaderboardCrown(rank, UIUserDatasMgr.GetMaxStage());
				}
			}
		}
	}

	private void WaitCallBack()
	{
		if (buttonOnClick != null)
		{
			buttonOnClick();
		}
		Destroy(this.gameObject);
	}

	private void ShowGetItemFlyToPanel()
	{
		light.SetActive(false);
		// Shrinks the content and fades the backdrop alpha from 1 to 0 over 0.4 seconds, then
		// starts GetItemFly.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.4f, "onupdate", "ClosePanelAni", "onupdatetarget", this.gameObject, "oncomplete", "GetItemFly"));
	}

	private void ClosePanelAni(float t)
	{		
		title.transform.localScale = new Vector3(t, t, t);
		help.transform.localScale = new Vector3(t, t, t);
		button.transform.localScale = new Vector3(t, t, t);
		Color imgColor = transform.GetComponent<Image>().color;
		transform.GetComponent<Image>().color = new Color(imgColor.r, imgColor.g, imgColor.b, t);
	}

	private void GetItemFly()
	{
		// The item moves in world space over 0.4 seconds while shrinking over 0.6. FlyOver and
		// WaitOver each add 0.5 seconds, so the callback comes about one second after the flight
		// starts.
		iTween.MoveTo(getItem.gameObject, iTween.Hash("x", endpos.x, "y", endpos.y, "z", endpos.z, "easeType", "linear", "time", 0.4f));
		iTween.ScaleTo(getItem.gameObject, iTween.Hash("x", 0, "y", 0, "easeType", "linear", "time", 0.6f));

		Invoke("FlyOver", 0.5f);
	}

	private void FlyOver()
	{
        Invoke("WaitOver", 0.5f);
	}

	private void WaitOver()
	{
		if (buttonOnClick != null)
		{
			buttonOnClick();
		}
		Destroy(this.gameObject);
		Destroy(getItem.gameObject);
	}
}
