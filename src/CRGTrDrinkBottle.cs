/*
 * Removes a piece that GUtils.CanDrinkBottleAtOut finds at this exit and vanishes it from the
 * board. For a drink bottle it first lowers the manager's apple or pear count, or drops it from
 * the insect list. Any other piece starts the UI fly animation in BowtieFlyAnim. One static flag,
 * shared by all instances, limits the exit sound to one play per 0.2 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CRGTrDrinkBottle : GITransfer
{
	public int exitIndex = -1;
	
	/// <summary>
	/// Static, so every exit shares it: it stays false during the 0.2-second cooldown, and several
	/// exits firing in one frame play the sound once.
	/// </summary>
	public static bool canPlaySound = true;

	private void Start()
	{
		Transform trans = transform.Find ("sprite");
		if (trans != null) {
			trans.localScale = new Vector3 (0.9f, 0.9f, 1f);
		}
	}

	public override bool Transfer()
	{
		GIElement element;
		// The helper takes the transform by ref and returns the piece it found through element.
		Transform trans = transform;
		bool cands = GUtils.CanDrinkBottleAtOut (ref trans, out element);
		if (cands) {
			CRGDrinkBottle dirnk =  element.GetComponent<CRGDrinkBottle> ();
			if (dirnk != null) {
				// A bottle unhooks its transfer event and updates the manager's counters before it
				// is deleted; a non-bottle is treated as a task collectible.
				dirnk.DelTransferEvent ();
				if (dirnk.dType == DrinkType.Apple) {
					CRMgrGame.Instance.curAppleNum--;
				} else if (dirnk.dType == DrinkType.Pear) {
					CRMgrGame.Instance.curPearNum--;
				} else if (dirnk.dType == DrinkType.Insect) {
					CRMgrGame.Instance.insectList.Remove (dirnk);
				}

			} else {
				BowtieFlyAnim(element);
			}

			// The piece leaves the grid before the vanish call; the third vanish argument tells it
			// whether the piece was a bottle.
			element.DeleteElement ();

			GUtils.ElementDestoryByVanish (element,true,dirnk != null,0f);

			if (canPlaySound) {
				canPlaySound = false;
				// Invoke looks the method up by its string name, so renaming ResetPlaySound would
				// leave the flag stuck at false.
				Invoke ("ResetPlaySound", 0.2f);
				BridgeMgr.Instance.UIBridgeImp.PlaySound (CRMgrGame.Instance.gameSound [49], 1f);
			}
				
			return true;
		}
		return false;
	}

	private void ResetPlaySound(){
		canPlaySound = true;
	}

	/// <summary>
	/// Adds 16 to the piece's task id to get a level task id (task id 3 becomes 19) and looks for
	/// it among the level's four task slots. On a match, a pooled UI icon is placed at the piece's
	/// screen position and animated with that slot index. This happens in DropCollect mode, or in
	/// other modes while the slot's collected count is below its needed count.
	/// </summary>
	public static void BowtieFlyAnim(GIElement element){
		int taskid = element.GetTaskId () + 17 - 1;
		int taskIndex = -1;
		int taskNeedNum = 0;
		BrLevelData data = CRMgrGame.Instance.brLevelData;
		int[] taskIds  = new int[]{ data.taskId1,data.taskId2,data.taskId3,data.taskId4 };
		int[] taskNums = new int[]{ data.taskNeedNum1,data.taskNeedNum2,data.taskNeedNum3,data.taskNeedNum4 };
		// The loop has no break, so if two slots hold the same id, the later slot is used.
		for (int i = 0; i < 4; i++) {
			if (taskid == taskIds [i]) {
				taskIndex = i;
				taskNeedNum = taskNums [i];
			}
		}
		if (taskIndex >= 0) {
			BrPlayModel model = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel ();
			if ( model == BrPlayModel.DropCollect|| CRMrgGameTask.Instance.getTaskElementNum [taskIndex] < taskNeedNum ) {
				Vector3 pos = element.gameObject.transform.position;
				Vector2 itemPos = GUtils.GetUiPos (pos);
				GameObject go = CRMgrGame.Instance.collectPool.GetObject (0);
				go.transform.localScale = Vector3.one * CRMgrGame.Instance.mapScale;
				RectTransform rect = go.GetComponent<RectTransform> ();
				rect.SetParent (CRMrgGameTask.Instance.flyTrans,false);
				rect.anchoredPosition = itemPos;
				CRElememtUi ele = go.GetComponent<CRElememtUi> ();
				ele.elem = element;
				ele.InitUiElementPic (taskid,element.collectIndex);
				ele.UiElementDoAnimate (taskIndex, 1);
			}
		}
	}
}
