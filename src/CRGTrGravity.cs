/*
 * Moves pieces down the 10-row by 9-column board, sliding them in from the upper-left or
 * upper-right when nothing can come straight down. Transfer scans every seat from the bottom row
 * up, and ColumnGravityTransfer does the same for one column. For an empty, depositable seat with
 * no passable door, they ask GetGravityTransPosOneByOne for a path of two grid points. The pieces
 * at the next-to-last point are re-registered at the last point, locked, and animated along the
 * path. JudgeCanTrans memoises its per-cell answers in the static judgeArray, which nothing here
 * resets.
 */
using UnityEngine;
using System.Collections.Generic;

public enum JudgeTransType
{
	None,
	Can,
	Not
}

public partial class CRGTrGravity : GITransfer
{
	/// <summary>
	/// Per-cell memo for JudgeCanTrans, indexed [row, column]; None means not yet computed. Once an
	/// entry is Can or Not, it is returned as is until the array is reset.
	/// </summary>
	public static JudgeTransType[,] judgeArray = new JudgeTransType[10, 9];

	/// <summary>
	/// Checks the cell one row below (nowRow + 1). It returns true only if that cell is a
	/// depositable seat with no passable door and no moving pieces, the boundary to the given cell
	/// passes in the Up direction, and the given cell's first moving piece is transferable and not
	/// logically locked. Only the lower row is bounds-checked, so callers pass an on-board column
	/// and row.
	/// </summary>
	public static bool CanUpRightOrLeftDown(int nowRow, int nowColumn)
	{
		int checkRow = nowRow + 1;
		int checkColumn = nowColumn;

		GSeatPass check2Dir = GSeatPass.Up;

		if (checkRow >= 0 && checkRow < 10) {
			Transform nextSeat = CRMgrGame.Instance.seats [checkRow] [checkColumn];
			Transform checkNowSeat = CRMgrGame.Instance.seats [nowRow] [nowColumn];
			if (nextSeat != null && checkNowSeat != null
			) {
				bool nextTileDepose = GUtils.GetSeatProperty (checkRow, checkColumn).deposit;
				bool isHasDoor = GUtils.IsHaveDoorAndFromCanPass(ref checkRow,ref checkColumn);
				if (nextTileDepose && !isHasDoor) {
					List<GIElement> list = GUtils.getTransedElements (checkRow, checkColumn);
					if (list.Count  == 0) {
						GSeatProperty proNext = GUtils.GetSeatProperty (checkRow,checkColumn);
						GSeatPass dirNext = proNext.SeatPass;
						GSeatProperty proNow = GUtils.GetSeatProperty(nowRow, nowColumn);
						GSeatPass dirNow = proNow.SeatPass;
						bool b2 = GUtils.canBlankThrough (dirNext, dirNow, check2Dir);
						if(b2){
							List<GIElement> nowList = GUtils.getTransedElements (nowRow, nowColumn);
							if (nowList.Count > 0 && nowList[0].transed && !nowList[0].isLogicLock) {
								return true;
							}
						}
					}
				}
			}	
		}
		return false;
	}

	/// <summary>
	///    <para>判断当前元素四周的空白格子</para>
	/// </summary>
	public static void GetCheckRowAndColumnLR(ref int baseRow,ref int baseColumn,ref int nRow, ref int nColumn,out int checkRow,out int checkColumn, out bool isEnd,out GSeatPass dir)
	{
		//左右
		checkRow = nRow;
		checkColumn = nColumn;
		isEnd = false;
		dir = GSeatPass.None;
		bool isContinue = true;

		// Looks for a diagonal source for column nColumn, trying rows from nRow down to baseRow.
		// At each row it tries the upper-left neighbour, then the upper-right one. For nRow 4,
		// nColumn 3, baseRow 6 it tries (3,2), (3,4), (4,2), (4,4), (5,2), (5,4). On success it
		// outputs that cell, isEnd true and the diagonal direction. Otherwise isEnd stays false,
		// dir is None and the outputs stay at nRow, nColumn.
		int chekRow = nRow;
		int chekColumn = nColumn;

		while (isContinue) {
			//至少要检测一行的左右上移时候，
			for (int i = 0; i < 2; i++) {
				int upRow = chekRow - 1;
				if(upRow < 0){
					// At the top row no cell lies above, so the search ends unfound.
					return;
				}

				bool CanPass = true;
				int columns;
				if (i == 0) {
					columns = chekColumn - 1;
					dir = GSeatPass.UpLeft;
				} else {
					columns = chekColumn + 1;
					dir = GSeatPass.UpRight;
				}
				if(columns >= 0 && columns < 9 ){
					// A neighbour whose piece CanUpRightOrLeftDown approves is skipped here, so it
					// is not taken as a diagonal source.
					CanPass = CanUpRightOrLeftDown(upRow, columns);
				}
				if (columns >= 0 && columns < 9 && !CanPass) {
					Transform nextSeat = CRMgrGame.Instance.seats [upRow] [columns];
					if (nextSeat != null) {
						GSeatProperty proNext = GUtils.GetSeatProperty (chekRow,chekColumn);
						GSeatPass dirNext = proNext.SeatPass;
						GSeatProperty proNow =GUtils.GetSeatProperty (upRow, columns);
						GSeatPass dirNow = proNow.SeatPass;
						//检测是否可以穿过对应方向的边
						bool b2 = GUtils.canBlankThroughXieXiang (dirNext, dirNow, dir);
						if(b2){
							List<GIElement> lists = GUtils.getTransedElements (upRow, columns);
							if (lists.Count > 0 && lists[0].transed && !lists[0].isLogicLock) {
								checkRow = upRow;
								checkColumn = columns;
								isEnd = true;
								break;
							}
						}
					}
				}
			}
			if (isEnd) {
				break;
			}else{
				dir = GSeatPass.None;
				chekRow++;
				if(chekRow > baseRow){
					isContinue=false;
				}
			}
			
		}
	
	}

	/// <summary>
	/// posInfo 记录物件转移的路线。
	/// 查找当前格子的上左上右
	/// 就算不会碰撞也查找元素进行一步一步的转移。
	/// 返回转移的路线和最后的目的点。
	/// </summary>
	/// 只能把物件下落到底部并且查找顺序一个一个下落的时候用到。
	//判断当前位置是否可以重力下落
	public static void GetGravityTransPosOneByOne(ref int baseRow,ref int baseColumn,out List<Vector2> posInfo)
	{
		// Builds the path that fills the empty cell (baseRow, baseColumn). The first choice comes
		// from GetMaxDisPoint. If that fails, the method looks for a diagonal source, but only
		// when the cell above cannot itself be refilled. The result has two points or none.
		posInfo = new List<Vector2>();

		int nRow = baseRow;
		int nColumn = baseColumn;

		Vector2 vt;
		bool upSuccess = false;
			
		GetMaxDisPoint (ref nRow,ref nColumn,out vt,out upSuccess);

		// vt holds a cell as (row, column) in x and y. The path is [vt, vt] when vt is fillable
		// and its piece is still more than half a cell off its seat vertically, so the piece is
		// re-seated in place. Otherwise it is [vt, one row below vt]. The path stays empty when vt
		// holds no moving piece.
		if (upSuccess) {
			int targetRow = (int)vt.x;
			int targetColumn = (int)vt.y;
			bool isFull = GUtils.IsCanFillInPos(targetRow,targetColumn);

			Vector3 basePos =CRMgrGame.Instance.seats [targetRow] [targetColumn].position;

			List<GIElement> lists = GUtils.getTransedElements (targetRow,targetColumn);
			if (lists.Count > 0 && lists[0] != null && lists[0].gameObject != null) {
				Vector3 upPos = lists [0].transform.position;
				if (isFull && Mathf.Abs (basePos.y - upPos.y) > GData.scaledElemSize * 0.5f) {
					posInfo.Add (vt);
					posInfo.Add (vt);
				} else {
					posInfo.Add (vt);
					posInfo.Add (new Vector2 (vt.x + 1, vt.y));//加多一个点为了动画使用和可碰撞体效果
				}
			}
		} else {
			int uRow = (int)vt.x;
			int uColumn = (int)vt.y;

			// With no cell from GetMaxDisPoint, it searches the column for the topmost fillable
			// row, and separately the topmost passable-door row, from which every cell down to
			// baseRow - 1 is empty or transferable. It uses the smaller of the two rows, or the
			// one found. If neither row exists, or both lie below baseRow, the base cell itself
			// becomes the diagonal search start.
			if (uRow == -1 && uColumn == -1) {
				int lowUpRow = -1;
				for (int m = 0; m < 10; m++) {
					if (GUtils.IsCanFillInPos (m, baseColumn)) {
						int forTotalCount=0;
						int forEmptyCount=0;
						for (int k = m; k < baseRow ; k++) {
							forTotalCount++;
							if(GUtils.IsEmptyOrCanTrans(k,baseColumn,true)){
								forEmptyCount++;
							}
						}
						if (forTotalCount == forEmptyCount) {
							lowUpRow = m;
							break;
						}
					}
				}

				int doorUpRow = -1;
				for (int m = 0; m < 10; m++) {
					if (GUtils.IsHaveDoorAndFromCanPass (ref m,ref baseColumn)) {
						int forTotalCount=0;
						int forEmptyCount=0;
						for (int k = m; k < baseRow ; k++) {
							forTotalCount++;
							if(GUtils.IsEmptyOrCanTrans(k,baseColumn,true)){
								forEmptyCount++;
							}
						}
						if (forTotalCount == forEmptyCount) {
							doorUpRow = m;
							break;
						}
					}
				}


				int checkDownRow=-1;
				if (lowUpRow != -1 && doorUpRow != -1) {
					checkDownRow = Mathf.Min (lowUpRow, doorUpRow);
				} else {
					checkDownRow = Mathf.Max (lowUpRow,doorUpRow);
				}

				if (checkDownRow == -1 || baseRow < checkDownRow) {
					uRow = baseRow;
					uColumn = baseColumn;
				}
			}

			// If the cell above can still be refilled, the diagonal search is cancelled and the
			// path stays empty.
			if (JudgeCanTrans (baseRow - 1, baseColumn)) {
				uRow = -1;
				uColumn = -1;
			}
			//只能转移一步的情况
			if (uRow != -1 && uColumn != -1) {
				
				int targetRow;
				int targetColumn;
				GSeatPass dirTemp;

				bool isDownLeftOrRight;
				GetCheckRowAndColumnLR (ref baseRow,ref baseColumn,ref uRow, ref uColumn,out targetRow,out targetColumn, out isDownLeftOrRight,out dirTemp);
				if (isDownLeftOrRight) {
					
					bool isFull = GUtils.IsCanFillInPos (targetRow,targetColumn);

					Vector3 basePos = CRMgrGame.Instance.seats [targetRow] [targetColumn].position;
					Vector3 upPos = CRMgrGame.Instance.elements [targetRow] [targetColumn] [0].transform.position;

					if (isFull && Mathf.Abs (basePos.y - upPos.y) > GData.scaledElemSize * 0.5f) {
						posInfo.Add (new Vector2 (targetRow, targetColumn));
						posInfo.Add (new Vector2 (targetRow, targetColumn));
					} else {
						// The second point is one row down and one column back toward the base
						// column. A source found UpLeft at (4,2) for base (5,3) gives the path
						// [(4,2), (5,3)].
						int plusRow = targetRow + 1;
						int plusColumn = dirTemp == GSeatPass.UpLeft ? targetColumn + 1 : targetColumn - 1;

						posInfo.Add (new Vector2 (targetRow, targetColumn));
						posInfo.Add (new Vector2 (plusRow, plusColumn));
						//这里加个没用的点是为了防止那个倒数第二个点的处理有排除东西
					}
				}
			}
		}
	}

	/// <summary>
	/// True when a cell can still receive a piece from above. The cell must be empty or
	/// transferable. It must also be fillable itself, have a passable door, or open to an above,
	/// upper-left or upper-right cell that is itself true, checked recursively. The recursion
	/// always moves up a row, so it ends at row 0. Off-board cells return false and are not cached.
	/// </summary>
	public static bool JudgeCanTrans(int nowRow, int nowColumn)
	{
		bool inBoard = nowRow >= 0 && nowRow < 10 && nowColumn >= 0 && nowColumn < 9;
		if (inBoard) {
			JudgeTransType cached = judgeArray [nowRow, nowColumn];
			if (cached == JudgeTransType.Can) {
				return true;
			}
			if (cached == JudgeTransType.Not) {
				return false;
			}

			if (GUtils.IsEmptyOrCanTrans (nowRow, nowColumn, true)) {
				if (GUtils.IsCanFillInPos (nowRow, nowColumn)) {
					judgeArray [nowRow, nowColumn] = JudgeTransType.Can;
					return true;
				}
				if (GUtils.IsHaveDoorAndFromCanPass (ref nowRow, ref nowColumn)) {
					judgeArray [nowRow, nowColumn] = JudgeTransType.Can;
					return true;
				}

				// k = 0, 1, 2 tries upper-left, straight up and upper-right in that order.
				// Straight up uses canBlankThrough; the diagonals use canBlankThroughXieXiang.
				for (int k = 0; k <= 2; k++) {
					int upRow = nowRow - 1;
					int upColumn = nowColumn;
					GSeatPass upDir = GSeatPass.Up;
					if (k == 0) {
						upColumn = nowColumn - 1;
						upDir = GSeatPass.UpLeft;
					} else if (k == 2) {
						upColumn = nowColumn + 1;
						upDir = GSeatPass.UpRight;
					}

					bool upInBoard = upRow >= 0 && upRow < 10 && upColumn >= 0 && upColumn < 9;
					if (upInBoard && GUtils.IsEmptyOrCanTrans (upRow, upColumn, false)) {
						GSeatPass dirNow = GUtils.GetSeatProperty (nowRow, nowColumn).SeatPass;
						GSeatPass dirUp = GUtils.GetSeatProperty (upRow, upColumn).SeatPass;
						bool canThrough;
						if (upDir == GSeatPass.Up) {
							canThrough = GUtils.canBlankThrough (dirNow, dirUp, upDir);
						} else {
							canThrough = GUtils.canBlankThroughXieXiang (dirNow, dirUp, upDir);
						}
						if (canThrough && JudgeCanTrans (upRow, upColumn)) {
							judgeArray [nowRow, nowColumn] = JudgeTransType.Can;
							return true;
						}
					}
				}
			}
		}

		// A cell that fails every test is cached as Not, so later calls return false without
		// rechecking.
		if (nowRow >= 0 && nowRow < 10 && nowColumn >= 0 && nowColumn < 9) {
			judgeArray [nowRow, nowColumn] = JudgeTransType.Not;
		}
		return false;
	}

	/// <summary>
	/// Columns the gravity transfer.
	/// 列中的物件转移。
	/// </summary>
	/// <param name="SColumn">S column.</param>
	public static void ColumnGravityTransfer(int SColumn)
	{
		// Runs the same per-cell step as Transfer but for one column only, without the row flags,
		// the door flag or a result. It does nothing unless isElementVanished is set.
		if (!CRMgrGame.Instance.isElementVanished) {
			return;
		}
		
		for (int i = 10 - 1; i >= 0; i--) {
			int j = SColumn;
			Transform trans = CRMgrGame.Instance.seats [i] [j];
			if (trans != null) {
				bool isFull = GUtils.IsCanFillInPos (i, j);

				List<Vector2> posInfo=new List<Vector2>();
				if (isFull) {
					List<GIElement> haveElements = GUtils.getTransedElements (i, j);
					if (haveElements.Count > 0 && !haveElements [0].isLogicLock) {
						// A piece more than 0.9 of a cell from its fillable seat counts as not yet
						// landed. It gets the path [cell, cell], so it is re-added to the same
						// cell and animated home.
						if (Mathf.Abs (haveElements [0].transform.position.y - trans.position.y) > GData.scaledElemSize * 0.9f) {
							Vector2 var = new Vector2 (i, j);
							posInfo.Add (var);
							posInfo.Add (var);
						}
					}
				} else {
					bool IsTrans = GUtils.GetSeatProperty (i, j).deposit;
					if (IsTrans && !GUtils.IsHaveDoorAndFromCanPass (ref i, ref j)) {
						List<GIElement> curTransElements = GUtils.getTransedElements (i, j);
						if (curTransElements.Count == 0) {
							GetGravityTransPosOneByOne (ref i,ref j, out posInfo);
						}
					}
				}

				// The next-to-last point names the cell whose pieces move, and the last point
				// names where they are registered. A path with fewer than two points moves
				// nothing.
				if (posInfo.Count > 1) {
					
					int aRow = (int)posInfo [posInfo.Count - 2].x;
					int aColumn = (int)posInfo [posInfo.Count - 2].y;

					int moveRow = (int)posInfo [posInfo.Count - 1].x;
					int moveColumn = (int)posInfo [posInfo.Count - 1].y;

					List<GIElement> lists = GUtils.getTransedElements (aRow, aColumn);
					if (lists.Count > 0 && !lists [0].isLogicLock) {
						for (int a = 0; a < lists.Count; a++) {
							GIElement element = lists [a];
							element.DeleteElement ();
							CRMgrGame.Instance.AddGElement (moveRow, moveColumn, element);
							// Setting isLogicLock stops later gravity checks from choosing these
							// pieces again. Either lock makes CRGTrRiver.canRiverTrans hold the
							// river back.
							element.isLock = true;
							element.isLogicLock = true;
							
							Renderer render = element.GetComponent<Renderer>();
							// A hidden renderer is shown again, except on pieces that have a milk
							// object.
							if (render &&element.milk == null && render.enabled == false) {
								render.enabled = true;
							}

							float time =0;
							element.EnterSpineAddToScene (element,time,posInfo,false);
						}
					}
				
				}
			}
		}
	}

	/// <summary>
	/// One gravity step over the whole board, from the bottom row up and left to right within a
	/// row. It returns true if any path was produced, and false without scanning while
	/// isElementVanished is unset.
	/// </summary>
	public override bool Transfer()
	{
		bool isTransed = false;

		// 开关为关闭标志，跳出
		if( !CRMgrGame.Instance.isElementVanished ){
			return false;
		}

		// Resetting each column's flag to 0 lets the i >= flag test below admit every row. A flag
		// raised to n makes the scan skip rows above n in that column.
		for (int i = 0; i < 9; i++)  //for every column
			GData.GravityColumnFlag [i] = 0;

		for (int i = 10 - 1; i >= 0; i--) {
			for (int j = 0; j < 9; j++) {
				if (i >= GData.GravityColumnFlag [j]) {
					Transform trans = CRMgrGame.Instance.seats [i] [j];
					if (trans != null) {

						bool isFull =GUtils.IsCanFillInPos(i,j);
						List<Vector2> posInfo=new List<Vector2>();
						if (isFull) {
							List<GIElement> lits =  GUtils.getTransedElements (i, j);
							if (lits.Count > 0 && !lits [0].isLogicLock) {
								if (Mathf.Abs (lits [0].transform.position.y - trans.position.y) > GData.scaledElemSize * 0.9f) {
									Vector2 var = new Vector2 (i, j);
									posInfo.Add (var);
									posInfo.Add (var);
								}
							}
						} else {

							bool IsTrans = GUtils.GetSeatProperty (i, j).deposit;
							if (IsTrans && !GUtils.IsHaveDoorAndFromCanPass (ref i, ref j)) {
								List<GIElement> curTransElements = GUtils.getTransedElements (i, j);
								if (curTransElements.Count == 0) {
									GetGravityTransPosOneByOne (ref i,ref j, out posInfo);
								}
							}
						}

						if (posInfo.Count > 1) {
							
							isTransed = true;

							int aRow = (int)posInfo [posInfo.Count - 2].x;
							int aColumn = (int)posInfo [posInfo.Count - 2].y;

							int moveRow = (int)posInfo [posInfo.Count - 1].x;
							int moveColumn = (int)posInfo [posInfo.Count - 1].y;


							List<GIElement> list = GUtils.getTransedElements (aRow, aColumn);
							// When the level has doors and the moving pieces leave a cell with a
							// passable door, the manager is flagged to run the transfer again.
							if ( CRMgrGame.Instance.doorLayer && CRMgrGame.Instance.doorLayer.childCount > 0) {
								bool isHave= GUtils.IsHaveDoorAndFromCanPass(ref aRow,ref aColumn);
								if (isHave) {
									CRMgrGame.Instance.inDoorTransNeedTransAgain = true;
								}
							}

							if (list.Count > 0 && !list [0].isLogicLock) {
								for (int a = 0; a < list.Count; a++) {
									GIElement element = list [a];
									element.DeleteElement ();
									CRMgrGame.Instance.AddGElement (moveRow, moveColumn, element);
									element.isLock = true;
									element.isLogicLock = true;
									Renderer render = element.GetComponent<Renderer>();
									if (render && element.milk == null && render.enabled == false) {
										render.enabled = true;
									}

									float time =0;
									//移动前
									element.EnterSpineAddToScene (element,time,posInfo,false);
								}
							}

						}
					}
				}
			}
		}
		return isTransed;
	}
}
