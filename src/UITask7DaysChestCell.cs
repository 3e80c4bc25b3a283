/*
 * Drives one cell in a chest-reward row, which shows either a box (when isTrueBox is set) or a
 * connector dot between boxes. The public level fields (nNowLevel, maxStageLevel, nEndLevel,
 * nMinOpenLevel) must be filled in before SetData, because every display method compares them. The
 * comparisons choose which state image, button sprite and marker are visible. OpenBox hands the
 * click to whatever GetReward delegate the owner assigned, and ShowTips formats a localized hint
 * with this cell's level.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TinyTeam.UI;

public class BoxActivityCellData
{
	public int index;
	public int level;
	public int maxLevel;
}

public class BoxActivityCell : MonoBehaviour
{
	public delegate void EventDelegate ();
	public EventDelegate GetReward;
	public GameObject[] stateImage;
	public GameObject lockImage;
	public GameObject nowState;
	public GameObject nextState;
	public Text levelText;
	public Text serialText;
	public Image anniu;
	public Sprite[] anniuImg;
	public Image stateanniu;
	public Sprite[] stateanniuImg;
	public GameObject signImage;
	public int nNowLevel = 0;				
	public int maxStageLevel = 0;   		
	public bool isPlaySignAnimation = false;		
	public bool isTrueBox = false;		
	public int nEndLevel = 0;											
	public UITask7DaysChest.BoxState BoxState;	
	public bool IsRewardBox = false; 
	public int nMinOpenLevel = 0;
	public bool cellEndBox = false;
	public int serialNum = 0;
	public GameObject tipsText;

	/// <summary>
	/// Box cells read data.state and data.needOpenLevel. Dot cells ignore data and are hidden once
	/// nNowLevel is past nEndLevel.
	/// </summary>
	public void SetData(UITask7DaysChest.UITask7DaysBoxInfo data = null)
	{
		if (isTrueBox)
		{
			nowState.SetActive(true);
			nextState.SetActive(false);
			ShowBoxState(data.state);
			ShowBoxLevel(data.needOpenLevel, data.state);
		}
		else
		{
			nowState.SetActive(false);
			if (nNowLevel > nEndLevel)
			{
				nextState.SetActive(false);
			}
			else
			{
				nextState.SetActive(true);
			}
			ShowDianState();
		}

		ShowSignImage();
	}

	public void ShowBoxState(UITask7DaysChest.BoxState nState)
	{
		// A box above the player's highest reached stage cannot be opened even if the data says it
		// can. For example, with maxStageLevel 10 and nNowLevel 12, CanOpen becomes CanNotOpen,
		// and the adjusted value is what BoxState stores.
		if (maxStageLevel < nNowLevel && nState == UITask7DaysChest.BoxState.CanOpen)
		{
			nState = UITask7DaysChest.BoxState.CanNotOpen;
		}

		BoxState = nState;

		HideBoxImage();
		if (nState == UITask7DaysChest.BoxState.Open)
		{
			stateImage[0].SetActive(true);
			anniu.sprite = anniuImg[0];		
		}
		else if (nState == UITask7DaysChest.BoxState.CanOpen)
		{
			// Only the box at nMinOpenLevel gets the animated image at index 3, looping its jump
			// animation. Other openable boxes use the static image at index 1.
			if(nNowLevel == nMinOpenLevel)
			{
				stateImage[3].SetActive(true);
				Spine.AnimationState anim = stateImage[3].GetComponent<SkeletonGraphic>().AnimationState;
				anim.ClearTracks();
				anim.SetAnimation(0, "animation_jump", true);
			}
			else
			{
				stateImage[1].SetActive(true);
			}
			anniu.sprite = anniuImg[0];						
		}
		else if (nState == UITask7DaysChest.BoxState.CanNotOpen)
		{
			stateImage[2].SetActive(true);
			lockImage.SetActive(false);
			anniu.sprite = anniuImg[1];						
		}
		else
		{
			stateImage[2].SetActive(true);
			lockImage.SetActive(true);
			anniu.sprite = anniuImg[2];		
		}	
	}
	private void ShowDianState()
	{
		// The dot turns to its second sprite only for levels the player has not reached yet.
		if (maxStageLevel < nNowLevel)
		{
			stateanniu.sprite = stateanniuImg[1];
		}
		else
		{
			stateanniu.sprite = stateanniuImg[0];		
		}
	}

	/// <summary>
	/// 显示符号
	/// </summary>
	private void ShowSignImage()
	{
		signImage.SetActive(false);
		// The marker appears only on the cell whose level equals the player's highest stage, and
		// not beyond nEndLevel.
		if ((maxStageLevel == nNowLevel) && (nNowLevel <= nEndLevel))
		{
			signImage.SetActive(true);
		}
		else
		{
			signImage.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// 播放符号动画
	/// </summary>
	public void PlaySignAnimation(int StartPos = 0, int EndPos = 75)
	{
		if (isPlaySignAnimation)
		{
			// A negative start position makes the marker visible before the tween. Otherwise the
			// visibility set by ShowSignImage is left as it is.
			if (StartPos < 0)
			{
				signImage.SetActive(true);
			}
			
			signImage.GetComponent<RectTransform>().anchoredPosition = new Vector3(StartPos, -45, 0);
			signImage.GetComponent<ItweenUI>().PostionXChange(StartPos, EndPos, "easeOutBack", 0.3f, 0,"time");
		}
	}

	private void ShowBoxLevel(int nLevel, UITask7DaysChest.BoxState nState)
	{
		serialText.text = string.Empty + serialNum;
		// Locked boxes keep their serial number but show no level.
		if (nState == UITask7DaysChest.BoxState.Lock)
		{
			levelText.text = string.Empty;
		}
		else
		{
			levelText.text = string.Empty + nLevel;
		}
		
	}

	private void HideBoxImage()
	{
		// Hides stateImage entries 0 up to BoxState.End minus one, so the array needs at least
		// that many entries.
		for (int i = 0; i != (int)UITask7DaysChest.BoxState.End; i++)
		{
			stateImage[i].SetActive(false);
		}
	}
	
	public void OpenBox()
	{
		// With no delegate assigned, clicking does nothing.
		if (GetReward != null)
		{
			GetReward();	
		}
	}

	public void ShowTips()
	{
		string tip = string.Format(I2.Loc.ScriptLocalization.Get("Unlock At Level 51"), nNowLevel);
		tipsText.GetComponent<UnlockItemTips>().ShowTips(tip);
	}
}
