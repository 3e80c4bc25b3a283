/*
 * Defines the donut collection task (id 202) and its chest rewards. Milestone targets come from
 * SaGameConfig. Each milestone's chest is a list of pools read from config and cached in
 * bonusData, and opening a chest draws one weighted item from every pool. Per-milestone collected
 * flags and chest indices live in PlayerPrefs under keys built from the task id.
 */
using UnityEngine;
using System.Collections.Generic;
using DG;

public class UITaskCollectDonuts : UITaskCollection
{
	public UITaskCollectDonuts()
	{
		taskId = 202;
		taskName = "CollectDonuts";
		collectedItem = UITaskItem.Donuts;
	}

	public static UITaskCollectDonuts Current
	{
		get
		{
			// Returns null when the manager has no task 202 or that task is not this type.
			return UITasksMgr.GetInstance().GetTaskById(202) as UITaskCollectDonuts;
		}
	}
	public override void SetTestConfig()
	{
		this.SetConfig(36);
	}

	public override void ShowStartNotificationUI (UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowStartNotificationUI (finishedCallback);
		// Makes the task button appear and fills its counter from the current collected count.
		UITasksMgr.GetInstance().TaskButtonAppear(taskId);
		NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 18);
		currentTaskButton.GetComponent<UITaskCollectDonutsButton>().InitButtonText();
	}
	private void ShowTaskPanel()
	{
		EnterTask();
		SaUIMgr.Current.showCollectionDonutsPanel(new PanelCloseCallBack(ShowStartNotificationUICallback));
	}
	private void ShowStartNotificationUICallback()
	{
		showStartNotificationUICallback();
	}

	public override void ShowAppLaunchNotificationUI (UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowAppLaunchNotificationUI (finishedCallback);
		UITasksMgr.GetInstance().TaskButtonAppear(taskId);
		NewGainInfo newGainInfo = UIDatasMgr.GetInstance().GetNewGainInfoByTypeAniId("feature", 18);
		currentTaskButton.GetComponent<UITaskCollectDonutsButton>().InitButtonText();
	}
	private void ShowAppLaunchNotificationUICall()
	{
		EnterTask();
		SaUIMgr.Current.showCollectionDonutsPanel(new PanelCloseCallBack(ShowAppLaunchNotificationUIFinished));
	}
	private void ShowAppLaunchNotificationUIFinished()
	{
		showAppLaunchNotificationUICallback();
	}


	public override void ShowBackToMapProgressUIAfterNewLevel (UITask.TaskProcessFinishedCallback finishedCallback)
	{
		base.ShowBackToMapProgressUIAfterNewLevel (finishedCallback);
		if(UIUserDatasMgr.GetShowLevelUpProcess())
		{
		}else
		{
			finishedCallback();
		}

	}
	private void ShowBackToMapProgressUIFinished()
	{
	    showBackToMapProgressUIAfterNewLevelCallback();
	}

	public override void DoBackToMapInit ()
	{
		base.DoBackToMapInit();
		if(UIUserDatasMgr.GetShowLevelUpProcess() && GetItemsCollected() != 0)
		{
			UITaskCollectDonutsButton button = currentTaskButton.GetComponent<UITaskCollectDonutsButton>();
			// During the level-up process the button shows one donut fewer than collected.
			button.   SetButtonText(GetItemsCollected() - 1);
		}else
		if(GetTaskStep() != 0)
		{
			currentTaskButton.GetComponent<UITaskCollectDonutsButton>().InitButtonText();
		}
	}

	private Dictionary<int, List<ChestBonusPool>> bonusData;

	public class ChestBonus
	{
		public int bonusId;
		public int bonusNum;
		public int weight;
	}
	public class ChestBonusPool
	{
		public List<ChestBonus> bonusPool;
	}

	private int GetBonusIndex(int chestIndex)
	{
		// Returns -1 when no index has been stored for this chest.
		int bonusIndex = PlayerPrefs.GetInt("Task_" + taskId + "_Chest_" + chestIndex + "_BonusIndex", -1);
		return bonusIndex;
	}
	
	private void SetBonusIndex(int chestIndex, int bonusIndex)
	{
		PlayerPrefs.SetInt("Task_" + taskId + "_Chest_" + chestIndex + "_BonusIndex", bonusIndex);
	}

	private List<ChestBonusPool> GetBonusInfoOfIndex(int bonusIndex)
	{
		if(bonusData == null)
		{
			bonusData = new Dictionary<int, List<ChestBonusPool>>();
		}
		List<ChestBonusPool> bonusInfos = null;
		// Parsed pools are cached per index, so config is read once for each index.
		bonusData.TryGetValue(bonusIndex, out bonusInfos);
		if(bonusInfos == null)
		{
			//read data
			List<List<List<int>>> data = SaGameConfig.GetDonutsBonus(bonusIndex + 1);
			bonusInfos = new List<ChestBonusPool>();
			foreach(var tempBonus in data)
			{
				ChestBonusPool chestPool = new ChestBonusPool();
				chestPool.bonusPool = new List<ChestBonus>();
				foreach(var temp in tempBonus)
				{
					ChestBonus chest = new ChestBonus();
					chest.bonusId = temp[0];
					chest.bonusNum = temp[1];
					chest.weight= temp[2];
					chestPool.bonusPool.Add(chest);
				}
				bonusInfos.Add(chestPool);
			}
		}
		bonusData[bonusIndex] = bonusInfos;
		return bonusInfos;
	}

	public List<int> GetTargets()
	{
		return SaGameConfig.GetDonutsOpenNums();
	}

	public int GetBonusChests(int bonusIndex)
	{
		List<ChestBonusPool> bonusInfo = GetBonusInfoOfIndex(bonusIndex);
		// Number of pools, which equals the number of items OpenBonus returns for this chest.
		return bonusInfo.Count;
	}

	public List<BrProp> OpenBonus(int bonusIndex)
	{
		List<BrProp> bonus = new List<BrProp>();
		List<ChestBonusPool> bonusInfo = GetBonusInfoOfIndex(bonusIndex);

		foreach(var temp in bonusInfo)
		{
			List<int> packageWeight = new List<int>();
			for(int i = 0; i != temp.bonusPool.Count; i++)
			{
				int reIndex = temp.bonusPool[i].weight;
				// Each pool index is added weight times, so a uniform pick becomes weighted.
				// Weights 3 and 1 give [0,0,0,1] and a 3-in-4 chance for the first item.
				// Zero-weight items are never picked.
				for(int j = 0; j != reIndex; j++)
				{
					packageWeight.Add(i);
				}
			}
			// Random.Range with int arguments excludes the upper bound, so every slot is
			// reachable. If all weights in a pool are zero, the list is empty and this index
			// throws.
			int index = packageWeight[UnityEngine.Random.Range(0, packageWeight.Count)];
			ChestBonus bonusTemp = temp.bonusPool[index];
			BrProp brPorp = new BrProp
			{
				propId = (BrPropId)bonusTemp.bonusId,
				propNum = bonusTemp.bonusNum,
			};
			bonus.Add(brPorp);
		}
		return bonus;
	}

	public void SetBonusOfStepIsCollected(int step)
	{
		// Writes only 1; GetBonusOfStepIsCollected treats any other stored value, including the
		// missing default 0, as not collected.
		PlayerPrefs.SetInt("Task_" + taskId + "_BonusOfStep_" + step + "_IsCollected", 1);
		SaAppMgr.SavePrefs();
	}
	public bool GetBonusOfStepIsCollected(int step)
	{
		return PlayerPrefs.GetInt("Task_" + taskId + "_BonusOfStep_" + step + "_IsCollected", 0) == 1 ? true : false;
	}
	
}
