/*
 * Moves everything on a river one step along the ordered waterTrans cells, with the last cell
 * feeding the first. It acts only in game states 1 and -3, after vanishing, and once per arming;
 * ResetTransfer re-arms it. Before the river has started, any locked piece on the board holds it
 * back. Walls stay in their cells, and every other element in a cell's list shifts to the next
 * cell. Each cell's leaf and the cell's moving pieces are animated there, or snapped on long
 * jumps.
 */
using UnityEngine;
using System.Collections.Generic;

public class CRGTrRiver : GITransfer
{
	public Transform[] waterTrans = null;
	public Transform[] leafsTrans = null;
	[HideInInspector]
	public bool riverTrans = false;

	/// <summary>
	/// Scans every seated cell and returns false as soon as any element, moving or not, carries
	/// isLock or isLogicLock.
	/// </summary>
	public bool canRiverTrans()
	{		
		for (int row = 10 - 1; row >= 0; row--) {
			for (int column = 0; column < 9; column++) {
				Transform trans = CRMgrGame.Instance.seats [row] [column];
				if (trans != null) {
					List<GIElement> curTransElements = CRMgrGame.Instance.elements [row] [column];
					for(int i =0; i < curTransElements.Count;i++){
						if (curTransElements [i].isLock || curTransElements [i].isLogicLock) {
							return false;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// True when the first and last water cells are orthogonally adjacent, such as (2,3) and (2,4).
	/// The wrap from the last cell to the first is then a one-cell step that can be animated.
	/// </summary>
	public bool IsRing()
	{
		if (waterTrans.Length > 0) {
			Vector3 pos1 = waterTrans [0].position;
			int row1, col1;
			GUtils.CalcIndex (ref pos1, out row1, out col1);
			Vector3 pos2 = waterTrans [waterTrans.Length - 1].position;
			int row2, col2;
			GUtils.CalcIndex (ref pos2, out row2, out col2);
			if ((row1 == row2 && (Mathf.Abs (col2 - col1) == 1)) || ((col2 == col1) && Mathf.Abs (row2 - row1) == 1)) {
				return true;
			}
		}
		return false;
	}

	public override bool Transfer()
	{
		bool IsTransed = false;

		if (CRMgrGame.Instance.GameState != 1 
			&& CRMgrGame.Instance.GameState != -3)
		{
			return false;
		}

		// riverTrans stays true after a shift, so the river moves only once until ResetTransfer.
		// Once startRiver is set, locked pieces no longer hold it back.
		if (CRMgrGame.Instance.isElementVanished && !riverTrans)
		{
			if (!canRiverTrans ()) {
				if (!CRMgrGame.Instance.startRiver) {
					return false;
				}
			} else if(!CRMgrGame.Instance.startRiver){
				CRMgrGame.Instance.startRiver = true;
			}

			riverTrans = true;

			bool isRing = IsRing ();

			// elementsArray[i] holds the leaf whose row and column match water cell i. It is
			// filled before any list changes, and cells without a leaf stay null.
			GIElement[] elementsArray = new GIElement[waterTrans.Length];
			for (int i = 0, len = waterTrans.Length; i < len; i++)
			{
				Vector3 pos = waterTrans[i].position;
				int row, col;
				GUtils.CalcIndex(ref pos, out row, out col);

				for (int j = 0; j < leafsTrans.Length; j++)
				{
					GIElement element = leafsTrans[j].GetComponent<GIElement>();
					int eleRow = element.row;
					int eleCol = element.column;
					if (row == eleRow && eleCol == col)
					{
						elementsArray[i] = element;
					}
				}
			}
				
			List<GIElement> nextElements = new List<GIElement> ();
			for (int i = 0, len = waterTrans.Length; i < len; i++)
			{
				Vector3 pos = waterTrans[i].position;
				int row, col;
				GUtils.CalcIndex(ref pos, out row, out col);

				int nextIndex = i + 1;
				if (nextIndex == waterTrans.Length)
				{
					nextIndex = 0;
				}

				Vector3 posNext = waterTrans[nextIndex].position;
				int nextRow, nextCol;
				GUtils.CalcIndex(ref posNext, out nextRow, out nextCol);

				List <GIElement> tElements = CRMgrGame.Instance.elements [row] [col];
				List <GIElement> nElements = CRMgrGame.Instance.elements [nextRow] [nextCol];

				// Each cell's list is replaced before the loop reaches that cell, so the list it
				// held before the step is carried forward in nextElements. Cell 0 is read directly
				// because it is replaced last. With cells A, B, C: A's pieces go to B, B's old
				// list to C, then C's old list to A.
				if (i == 0) {
					SetElementsExceptWall (nextRow,nextCol,tElements);
				} else {
					SetElementsExceptWall (nextRow,nextCol,nextElements);
				}

				List <GIElement> thisList = CRMgrGame.Instance.elements [nextRow] [nextCol];
				// Every element now listed at the next cell, walls included, gets setPoInfo with
				// that cell's row and column.
				for (int k = 0; k < thisList.Count; k++) {
					thisList [k].setPoInfo (nextRow, nextCol);
				}

				//将不是墙的元素从当前表移到下一个位置表中。
				nextElements = nElements;
				if (elementsArray [i] != null)
				{
					GIElement element = elementsArray [i];
					List<GIElement> curTransElements = GUtils.getTransedElements (nextRow, nextCol);

					// The move time is derived from the distance between the two seats.
					float time = GUtils.GetmoveTime (CRMgrGame.Instance.seats [nextRow] [nextCol].position, CRMgrGame.Instance.seats [row] [col].position);

					//执行动画
					int distanceCount  = Mathf.Abs (nextRow - row) + Mathf.Abs (nextCol - col);
					// A wrap on a path that is not a ring, or a jump of 3 or more cells in row
					// plus column distance, is snapped instead of animated. For example, (2,3) to
					// (2,6) is 3 and snaps.
					if ((nextIndex == 0 && !isRing) || distanceCount >= 3) {
						element.transform.position = CRMgrGame.Instance.seats [nextRow] [nextCol].position;
					} else {
						element.MoveToProcess (nextRow, nextCol, time, true);
					}
							
					if ((nextIndex == 0 && !isRing) || distanceCount >= 3) {
						for (int k = 0; k < curTransElements.Count; k++) {
							GIElement element2 = curTransElements [k];
							element2.transform.position = CRMgrGame.Instance.seats [nextRow] [nextCol].position;
						}
					} else {
						for (int k = 0; k < curTransElements.Count; k++) {
							GIElement element2 = curTransElements [k];
							// The leaf heads its cell's moving pieces (GUtils.getTransedElements); a second move of it
							// would stop its first, whose end the board waits for.
							if (element2 == element) continue;
							element2.MoveToProcess (nextRow, nextCol, time, true);
						}
					}
					IsTransed = true;
				}
			}
		}
		return IsTransed;
	}

	//替换当前传送带的所有元素为传入的列表信息.
	private void SetElementsExceptWall(int row, int col, List <GIElement> newList)
	{
		// Rebuilds the cell's list as its existing walls followed by every non-wall in newList.
		// Walls therefore never travel, and walls in newList are dropped.
		List <GIElement> curTransElements = CRMgrGame.Instance.elements [row] [col];
		CRMgrGame.Instance.elements [row] [col] = new List<GIElement> ();
		for (int k = 0; k < curTransElements.Count; k++) {
			GIElement element = curTransElements [k];
			if (element.GetComponent<CRGWall> () != null) {
				CRMgrGame.Instance.AddGElement (row, col, element);
			}
		}

		for (int k = 0; k < newList.Count; k++) {
			GIElement element = newList [k];
			if (element.GetComponent<CRGWall> () == null) {
				CRMgrGame.Instance.AddGElement (row, col, element);
			}
		}

	}

	/// <summary>
	/// Clears the once-per-arming flag so the next Transfer call can shift the river again.
	/// </summary>
	public override void ResetTransfer()
	{
		riverTrans = false;
	}
}
