/*
 * Fills a 10-row by 9-column match board with pieces, both at level start and as new pieces drop
 * in from the fill points above columns. Level start goes through initFillFlag and DoFillInit.
 * These pick each piece with CreateFillIndex, which redraws weighted random ids from
 * CreateElementIndex until CheckIndexCanUse finds no run of three in a row or column. During play,
 * DoFillLine chooses for each fill point a special fill type, a forced fruit drop (ids 8 and 26)
 * or a common id. It then hands off to CreateCandy, CreateSpecial or CreateTestElem. Each of these
 * registers the piece on the CRMgrGame board and places it 0.7 units above its seat.
 * DoFillButterFly spawns pieces from separate spawn points, and all methods share state through
 * the CRMgrGame and CRMrgGameTask singletons.
 */
using UnityEngine;
using System.Collections.Generic;
using BrUtils;
using DF;
using DG;
using DI;

public class CRGFillRand : GIFill
{
	/// <summary>
	/// Snapshot of the board used at level start, sized to match the 10x9 loops below: -2 means no
	/// seat, -1 means an empty seat, and any other value is the type index of the piece held there.
	/// </summary>
	public static int[,] fillFlag = new int[10, 9];
	/// <summary>
	/// Spawn points for the butterfly pieces; each is turned into a board cell with
	/// GUtils.CalcIndex.
	/// </summary>
	public Transform[] butterflyFrom;
    /// <summary>
    /// Butterfly prefabs, indexed by the same index passed as the piece type when cloning: 0 to 4
    /// at level start, and the value from CreateElementIndex when refilling.
    /// </summary>
    public GameObject[] butterflyP;	//瓢虫的父物体
	public int freshEleNum = 0;

	/// <summary>
	/// Scans the pieces stacked in a cell and returns the typeIndex of the first one that has a
	/// CRGElement; returns -1 for a null or empty list, or when no piece has one.
	/// </summary>
	public static int GetPosHaveFriutId(int row, int column)
	{
		List<GIElement> eList = CRMgrGame.Instance.elements[row][column];
		if (eList != null && eList.Count > 0)
		{
			for(int i = 0; i < eList.Count; i++)
			{
				CRGElement ge = eList[i].GetComponent<CRGElement>();
				if (ge != null)
				{
                    return ge.typeIndex;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Converts each fill transform's world position to its board cell and stores it as a Vector2
	/// with x = row and y = column, in the same order as fillFrom.
	/// </summary>
	public override void GetFillPosInfo()
	{
		int num = fillFrom.Length;
		fillPosInfo = new Vector2[num];
		for(int i = 0; i < num; i++)
		{
			Transform tran = fillFrom[i];
			Vector3 pos = tran.position;
			int row, column;
			GUtils.CalcIndex(ref pos, out row, out column);
			fillPosInfo[i] = new Vector2(row, column);
		}
    }

    /// <summary>
    /// Must run before any CheckIndexCanUse or CreateFillIndex call at level start, because
    /// DoFillInit reads fillFlag to find which seats still need a piece.
    /// </summary>
    public static void initFillFlag()
	{
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                Transform tran = CRMgrGame.Instance.seats[i][j];
                if (tran == null)
                {
                    fillFlag[i, j] = -2;
                }
                else
                {
                    int index = GetPosHaveFriutId(i, j);
                    fillFlag[i, j] = index;
				}
            }
		}
	}

	/// <summary>
	/// Returns false only when the cell holds a piece of the same type index, so callers treat
	/// false as "this neighbour extends the run". Cells outside the 10x9 board count as different.
	/// </summary>
	public static bool canAddElement(int index, int row, int column)
	{
        if (row < 0 || row > 9 || column < 0 || column > 8)
        {
			return true;
		}
		if (index == GetPosHaveFriutId(row, column))
		{
			return false;
		}
		return true;
	}

    /// <summary>
    /// Looks outward from the cell one layer at a time in all four directions, and stops a
    /// direction at the board edge or at the first cell of a different type. Example: placing 3 at
    /// (4,4) when (4,3) and (4,2) both hold 3 makes horNum 2, then 3, so the result is false. The
    /// neighbours are read from the live board through GetPosHaveFriutId, not from fillFlag.
    /// </summary>
    public static bool CheckIndexCanUse(int index, int row, int column)
    {
        //检查[row, column]位置添加index是否合法, 不出现同种颜色三连消
        bool continueCheck = true;
        int checkLayer = 0;
        bool canTop = true;
        bool canBottom = true;
        bool canLeft = true;
        bool canRight = true;
        int horNum = 1;
        int verNum = 1;
        // The loop ends only after all four directions have hit a different type or the edge; a
        // run of two on one side plus one on the other also reaches 3.
        while (continueCheck)
        {
            checkLayer++;
            int checkValue = 0;
            if (canTop)
            {
                checkValue = row - checkLayer;
                if (checkValue >= 0)
                {
                    if (canAddElement(index, checkValue, column))
                    {
                        canTop = false;
                    }
                    else
                    {
                        verNum++;
					}
                }
                else
                {
                    canTop = false;
                }
			}
            checkValue = 0;
            if (canBottom)
            {
                checkValue = row + checkLayer;
                if (checkValue < 10)
                {
                    if (canAddElement(index, checkValue, column))
                    {
                        canBottom = false;
                    }
                    else
                    {
                        verNum++;
					}
                }
                else
                {
                    canBottom = false;
                }
            }
            checkValue = 0;
            if (canLeft)
            {
                checkValue = column - checkLayer;
                if (checkValue >= 0)
                {
                    if (canAddElement(index, row, checkValue))
                    {
                        canLeft = false;
                    }
                    else
                    {
                        horNum++;
					}
                }
                else
                {
                    canLeft = false;
                }
            }
            checkValue = 0;
            if (canRight)
            {
                checkValue = column + checkLayer;
                if (checkValue < 9)
                {
                    if (canAddElement(index, row, checkValue))
                    {
                        canRight = false;
                    }
                    else
                    {
                        horNum++;
					}
                }
                else
                {
                    canRight = false;
                }
            }
            if (canTop == false && canBottom == false && canLeft == false && canRight == false)
            {
                continueCheck = false;
            }
        }
        // The placed piece counts as 1, so a count of 3 or more on either axis means a run of
        // three would form.
        if (horNum > 2 || verNum > 2)
        {
	        return false;
        }
        return true;
    }

	/// <summary>
	/// Picks a random piece id and returns it as a 0-based index. Level data ids are 1-based, hence
	/// the -1 on return. Returns 0 if no threshold is reached.
	/// </summary>
	public static int CreateElementIndex(bool isInit)
	{
		CRLevelData lData = CRMgrGame.Instance.lData;
		// The pool is createElementId followed by freshElementId, and fEleProbability weights that
		// combined order.
		int[] elementIds = new int[lData.freshElementId.Length + lData.createElementId.Length];
		float[] ratioArr = lData.fEleProbability;
		for (int i = 0; i < lData.createElementId.Length; i++)
		{
			elementIds[i] = lData.createElementId[i];
		}
		int eID_startIndex = lData.createElementId.Length;
		for (int i = 0; i < lData.freshElementId.Length; i++)
		{
			elementIds[i + eID_startIndex] = lData.freshElementId[i];
		}

		// At level start, or when the combined pool is empty, only createElementId is drawn from.
		// This uses that array itself and weights it with cEleProbability.
		if (isInit || elementIds.Length == 0)
		{
			elementIds = new int[lData.createElementId.Length];
			elementIds = lData.createElementId;
			ratioArr = lData.cEleProbability;
		}
		// With no weights, equal cumulative thresholds are built: for 4 ids the ratio is 25,
		// giving 25, 50, 75, 100.
		if (ratioArr.Length == 0)
		{
			ratioArr = new float[elementIds.Length];
			float ratio = 100f / elementIds.Length;
			for (int i = 0; i < elementIds.Length; i++)
			{
				ratioArr[i] = (i + 1) * ratio;
			}
		}
		else
		{
			// Turns per-id weights into running sums. Example: weights 20, 30, 50 become 20, 50,
			// 100, so 0-20 picks the first id, 21-50 the second and 51-99 the third.
			float[] tempRatioArr = new float[ratioArr.Length];

			for (int i = 0; i < ratioArr.Length; i++)
			{
				for (int j = i; j >= 0; j--)
				{
					tempRatioArr[i] += ratioArr[j];
				}
			}
			ratioArr = tempRatioArr;
		}
		// Integer Range excludes its upper bound, so rVal is 0 to 99 and is compared with <=
		// against the cumulative thresholds.
		int rVal = UnityEngine.Random.Range(0, 100);
		for (int i = 0; i < ratioArr.Length; i++)
		{
			if (rVal <= ratioArr[i])
			{
				return elementIds[i] - 1;
			}
		}

		return 0;
	}

    /// <summary>
    /// Keeps drawing level-start ids until one would not complete a run of three at this cell, then
    /// writes it into fillFlag. There is no retry limit, so the loop ends only when a drawn id
    /// passes the check.
    /// </summary>
    public static int CreateFillIndex(int row, int column)
    {
        int res = 0;
        bool beCreated = true;
        while (beCreated == true)
        {
            res = CreateElementIndex(true);
            if (CheckIndexCanUse(res, row, column) == false)
            {
                beCreated = true;
            }
            else
            {
                beCreated = false;
                fillFlag[row, column] = res;
            }
        }
        return res;
    }

	/// <summary>
	/// Fills every empty seat whose CRGSeatInfo has initDeposit set. Cells where
	/// GUtils.CanBornButterFly returns a transform get a butterfly with a random prefab from 0 to
	/// 4. All other cells get a non-matching generated piece. Seats that are missing or already
	/// hold a piece are left alone.
	/// </summary>
	public override void DoFillInit(GameObject parent)
	{
		initFillFlag();
		for (int i = 0; i < 10; i++)
		{
			for (int j = 0; j < 9; j++)
			{
				int fillFlagIndex = fillFlag[i,j];
				if (fillFlagIndex == -1)
				{
					bool cango = false;
					Transform posTrans = CRMgrGame.Instance.seats[i][j];
					if (posTrans != null)
					{
						cango = posTrans.GetComponent<CRGSeatInfo>().initDeposit;
                    }
                    if (cango == true)
                    {
                        Transform flyAbove = GUtils.CanBornButterFly(butterflyFrom, i, j);
                        if (flyAbove == null)
                        {
                            int index = CreateFillIndex(i, j);
                            // Indexes 0 to 5 are plain candies taken from the manager; any higher
                            // index is built by GUtils.CreateElement.
                            if (index < 6)
                            {
                                CreateCandy(parent, index, i, j, false);
                            }
                            else
                            {
                                GUtils.CreateElement(parent, index, i, j, false, false);
                            }
                        }
                        else
                        {
                            // Range(0, 5) on ints yields 0 to 4, so only the first five butterfly
                            // prefabs are used here.
                            int indexNum = UnityEngine.Random.Range(0, 5);
                            GameObject clone = GUtils.CreateElememtBasePerFabs(parent, butterflyP[indexNum], indexNum, i, j);
                            CRMgrGame.Instance.butterflyList.Add(clone.GetComponent<CRGButterfly>());
                        }
					}
				}
			}
		}
        
        // The frozen check runs only once the whole board has been filled.
        if (CRMgrGame.Instance.CheckFrozen(true))
        {
            CRMgrGame.Instance.BreakFrozenProcese(0);
        }
	}

	#region fill new element in board

	/// <summary>
	/// A cell can take a new piece unless its bottom piece is a CRGWoodIceSoil or any piece in it
	/// is marked transed; an empty list always needs filling.
	/// </summary>
	public bool NeedFill (List<GIElement> eList)
	{
		if (eList.Count > 0)
		{
			if (eList[0].GetComponent<CRGWoodIceSoil>() != null)
			{
				return false;
			}
			for (int i = 0; i < eList.Count; i++)
			{
				if (eList[i].transed)
				{
					return false;
				}
			}
		}
		return true;
	}

    /// <summary>
    /// Runs one fill step and returns true if at least one fill point needed a piece. While
    /// CRMgrGame.flowerBreakTrans is set, nothing is filled and false is returned.
    /// </summary>
    public override bool DoFillLine(GameObject parent)
    {
        if (CRMgrGame.Instance.flowerBreakTrans)
        {
            return false;
        }
        bool addElement = false;
        // When no special column is chosen, one is picked at random from the fill points that need
        // a piece. Each such point must also have a fillTypes entry, a non-zero fill type, and
        // curFillGap at least its fillGaps value.
        if (specialCol == -1)
        {
            List<int> dropIndexList = new List<int>();
            for (int j = 0; j < fillFrom.Length; j++)
            {
                Transform tran = fillFrom[j];
                Vector3 v = tran.position;
                int row, column;
                GUtils.CalcIndex(ref v, out row, out column);
                List<GIElement> eList = CRMgrGame.Instance.elements[row][column];

                bool seatCanDeposit = GUtils.GetSeatProperty(row, column).deposit;
                if (seatCanDeposit && eList != null)
                {
                    bool needAdd = NeedFill(eList);
                    if (needAdd && j < fillTypes.Length && (curFillGap >= fillGaps[j]) && (int)fillTypes[j] != 0)
                    {
                        dropIndexList.Add(j);
                    }
                }
			}
            if (dropIndexList.Count > 0)
            {
                specialCol = dropIndexList[UnityEngine.Random.Range(0, dropIndexList.Count)];
            }
        }
        
		//从每个生成位置生成一个替补块
		for (int j = 0; j < fillFrom.Length; j++)
		{
			bool canCreateButterFly = false;
			Transform tran = fillFrom[j];
			Vector3 v = tran.position;
			int row, column;
			GUtils.CalcIndex(ref v, out row, out column);
			List<GIElement> eList = CRMgrGame.Instance.elements[row][column];
			bool seatCanDeposit = GUtils.GetSeatProperty(row, column).deposit;
            if (seatCanDeposit && eList != null)
			{
				bool needAdd = NeedFill(eList);
				if (needAdd)
				{
					addElement = true;
					FillType fType = FillType.Common;

					{
						// Only the chosen special column may produce a special piece, and only
						// when a Random.value roll is at or below its fillRatios entry. specialCol
						// is cleared only when this roll fails, so a successful column stays
						// chosen on later calls.
						if (j == specialCol)
						{
                            if (j < fillRatios.Length && UnityEngine.Random.value <= fillRatios[j])
                            {
                                fType = fillTypes[j];
                                needResetGap = true;
                                // isPreBomb stops two bomb fills in a row: a second bomb becomes
                                // Common and clears the flag, so the next bomb roll can succeed
                                // again.
                                if (isPreBomb && IsFillBomb(fType))
                                {
                                    fType = FillType.Common;
                                    isPreBomb = false;
                                }
                                if (IsFillBomb(fType))
                                {
                                    isPreBomb = true;
                                }
                                // Once GameState is 2 or higher, the special roll still resets the
                                // gap but the piece is made Common.
                                if (CRMgrGame.Instance.GameState >= 2)
                                {
                                    fType = FillType.Common;
                                }
                            }
                            else
							{
								fType = FillType.Common;
								isPreBomb = false;
								specialCol = -1;
							}
						}
					}

					//定义要生成的块， 要么是特殊元素， 要么是普通元素
					if (fType == FillType.Common)
					{
						int ID = 0;
						CRLevelData lData = CRMgrGame.Instance.lData;
                        // The common id comes from the level file's sequence for the current move
                        // count if one is readable, else from the manager's dynamic target ratios,
                        // else from the weighted pool. The file ids are 1-based, hence the -1.
                        if (lData.CanReadFile())
						{
							int moveCount = CRMrgGameTask.Instance.moveCount;
							ID = lData.GetElemID(moveCount) - 1;
						}
						else if (CRMgrGame.Instance.targetRatio.Length > 0)
						{
							ID = CRMgrGame.Instance.GetDynamicElemID();
						}
						else
						{
                            ID = CreateElementIndex(false);
                        }
                                                
						//如果游戏结束， 走最后阶段生成就讯速消除的随机块
                        if (CRMgrGame.Instance.GameState > 2 && CRMgrGame.Instance.GameState < 100)
						{
							ID = UnityEngine.Random.Range(0, 6);
						}

						//规则生成食材块
						int dropCount = CRMgrGame.Instance.curAppleNum + CRMgrGame.Instance.curPearNum;
						bool canDropApple = CRMgrGame.Instance.totalAppleNum < lData.totalApples && dropCount < lData.maxDrop;
						bool canDropPear = CRMgrGame.Instance.totalPearNum < lData.totalPears && dropCount < lData.maxDrop;
						
                        if (canDropApple || canDropPear)
						{
							// fillDropIndex is only compared and reset here. A drop happens when
							// it has reached dropGap, and it is zeroed whenever no fruit may drop
							// at all.
							if (CRMgrGame.Instance.fillDropIndex >= lData.dropGap)
							{
								CRMgrGame.Instance.fillDropIndex = 0;
								if (canDropApple && canDropPear)
								{
									ID = UnityEngine.Random.value > 0.5f ? 8 : 26;
								}
								else if (canDropApple)
								{
									ID = 8;
								}
								else if (canDropPear)
								{
									ID = 26;
								}
								// ID 8 is counted as an apple and ID 26 as a pear, both in the
								// level total and in the current on-board count.
								if (ID == 8)
								{
									CRMgrGame.Instance.totalAppleNum++;
									CRMgrGame.Instance.curAppleNum++;
								}
								else if (ID == 26)
								{
									CRMgrGame.Instance.totalPearNum++;
									CRMgrGame.Instance.curPearNum++;
								}
							}
						}
						else
						{
							CRMgrGame.Instance.fillDropIndex = 0;
						}

						//根据ID生成块
						if (ID < 6)
						{
							CreateCandy(parent, ID, row, column, true);
						}
						else if (ID == 8 || ID == 26)
						{
							GUtils.CreateElement(parent, ID, row, column, true, canCreateButterFly);
						}
						else
						{
							CreateTestElem(parent, ID, row, column);
						}
					}
					else
					{
						CreateSpecial(parent, fType, row, column);
					}
				}
			}
		}
		return addElement;
	}

	#endregion

	/// <summary>
	/// Takes a candy from the manager, places it on its seat, initialises its type and registers it
	/// on the board. A filled candy is then raised 0.7 units above its seat, has its renderer
	/// hidden and gets the "Mask" layer. An initial candy gets "Default" instead.
	/// </summary>
	public static void CreateCandy(GameObject parent, int index, int row, int column, bool isFill)
	{
		Vector3 posV = CRMgrGame.Instance.seats[row][column].position;
		GameObject elementGO = CRMgrGame.Instance.GetCandy(index);
		elementGO.transform.position = posV;
		elementGO.transform.parent = parent.transform;
		GIElement g_tData = elementGO.GetComponent<GIElement>();
		g_tData.gElement.InitElement(index);
		CRMgrGame.Instance.AddGElement(row, column, g_tData);
		
        if (isFill)
        {
			posV = posV + new Vector3(0, 0.7f, 0);
            elementGO.transform.position = posV;
            // A Unity object converts to bool as true only when the component exists, so candies
            // without a Renderer skip the hide.
            if ((bool)elementGO.GetComponent<Renderer>())
            {
                elementGO.GetComponent<Renderer>().enabled = false;
            }
            GUtils.SetCandyMask(elementGO, "Mask");
			
			//设置软妹币数量
			BrPlayModel playModel = BridgeMgr.Instance.UIBridgeImp.GetCurrentPlayModel();
            // Only the TimeScore and DropCollect play models attach a number to the new candy.
            // Every other model leaves it untouched.
            if (playModel == BrPlayModel.TimeScore || playModel == BrPlayModel.DropCollect)
			{
				// num1 is the quota left for this fill round and num2 is the room left on the
				// board. Example: curTotalNum 50 with curLimitPct 0.4 and curFillNum 12 gives num1
				// = 8. boardLimitNum 6 with boardElemNum 3 gives num2 = 3, so num = 3.
				int num1 = Mathf.FloorToInt(CRMrgGameTask.Instance.curTotalNum * CRMgrGame.Instance.lData.curLimitPct - CRMrgGameTask.Instance.curFillNum);
				int num2 = CRMgrGame.Instance.lData.boardLimitNum - CRMrgGameTask.Instance.boardElemNum;
				float num = Mathf.Min(num1, num2);
				int rsValue = 0;
				if (playModel == BrPlayModel.TimeScore)
				{
					//逻辑取消剩余数量为0的时候掉钱
                    if(CRMrgGameTask.Instance.curRemainNum <= 0)
                    {
                        rsValue = 0;
                    }
					
					else if (CRMrgGameTask.Instance.gotCtrlNum >= 6)
					{
						rsValue = 0;
					}
					else if (CRMrgGameTask.Instance.boardElemNum <= 0 && CRMrgGameTask.Instance.classicMoves >= 4)
					{
						if (UnityEngine.Random.value < 0.5f && num1 >= 2)
						{
							rsValue = 2;
						}
					}
					else if (UnityEngine.Random.value <= CRMgrGame.Instance.lData.elemNumRatio && CRMrgGameTask.Instance.canClassic)
					{
						CRMrgGameTask.Instance.canClassic = false;
						if (num >= 4)
						{
							rsValue = (UnityEngine.Random.value < 0.5f ? 2 : 4);
						}
						else if (num >= 2)
						{
							rsValue = 2;
						}
					}
				}
				else if (playModel == BrPlayModel.DropCollect)
				{
                    
                    // DropCollect follows the same ladder with lower caps: it stops at a
                    // totleCount of 0 or a gotCtrlNum of 4, and the high value is 3 instead of 4.
                    if(CRMrgGameTask.Instance.totleCount <= 0)
                    {
                        rsValue = 0;
                    }
					else if (CRMrgGameTask.Instance.gotCtrlNum >= 4)
					{
						rsValue = 0;
					}
					else if (CRMrgGameTask.Instance.boardElemNum <= 0 && CRMrgGameTask.Instance.classicMoves >= 4)
					{
						if (UnityEngine.Random.value < 0.5f && num1 >= 2)
						{
							rsValue = 2;
						}
					}
					else if (UnityEngine.Random.value <= CRMgrGame.Instance.lData.elemNumRatio && CRMrgGameTask.Instance.canClassic)
					{
						CRMrgGameTask.Instance.canClassic = false;
						if (num >= 3)
						{
							rsValue = (UnityEngine.Random.value < 0.5f ? 2 : 3);
						}
						else if (num >= 2)
						{
							rsValue = 2;
						}
					}
				}
				// Any non-zero number restarts the classicMoves count. The three counters below
				// are increased by rsValue even when it is 0, which leaves them unchanged.
				if (rsValue > 0)
				{
					CRMrgGameTask.Instance.classicMoves = 0;
				}
				g_tData.gElement.SetElemNum(rsValue);
				CRMrgGameTask.Instance.curFillNum += rsValue;
				CRMrgGameTask.Instance.boardElemNum += rsValue;
				CRMrgGameTask.Instance.gotCtrlNum += rsValue;
			}
        }
        else
        {
            GUtils.SetCandyMask(elementGO, "Default");
        }
    }

    #region create special

    /// <summary>
    /// Builds the piece for a special fill type, either from a loaded prefab or from the bomb pool,
    /// and registers it at the cell. A fill type with no branch here creates and registers nothing.
    /// </summary>
    public static void CreateSpecial(GameObject parent, FillType fillType, int row, int column)
    {
		Vector3 posV = CRMgrGame.Instance.seats[row][column].position;
        GameObject go = null;
        if (fillType == FillType.BlackBean)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/bean/blackBean", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType == FillType.WhiteBean)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/bean/whiteBean1", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType == FillType.WhiteBean2)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/bean/whiteBean2", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType == FillType.WhiteBean3)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/bean/whiteBean3", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType == FillType.FullEgg)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/egg/egg3", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType == FillType.HalfEgg)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/egg/egg2", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType >= FillType.WoodBox && fillType <= FillType.WoodBoxP2)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/woodBox", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
            CRGZhenzi m_tData = go.GetComponent<CRGZhenzi>();
            if (fillType == FillType.WoodBox)
            {
                m_tData.wbType = WoodBoxType.Random;
            }
            else if (fillType == FillType.WoodBoxH)
            {
                m_tData.wbType = WoodBoxType.BombH;
            }
            else if (fillType == FillType.WoodBoxV)
            {
                m_tData.wbType = WoodBoxType.BombV;
            }
            else if (fillType == FillType.WoodBoxA)
            {
                m_tData.wbType = WoodBoxType.BombArea;
            }
            else if (fillType == FillType.WoodBoxP)
            {
                m_tData.wbType = WoodBoxType.BombPlane;
            }
            else if (fillType == FillType.WoodBoxP2)
            {
                m_tData.wbType = WoodBoxType.BombPlane2;
            }
        }
        else if (fillType == FillType.Plane1)
        {
            CreateBomb(ref go, parent, BombType.Plane, 1);
        }
        else if (fillType == FillType.Plane2)
        {
            CreateBomb(ref go, parent, BombType.Plane, 2);
        }
        else if (fillType == FillType.BombH)
        {
            CreateBomb(ref go, parent, BombType.Hor);
        }
        else if (fillType == FillType.BombV)
        {
            CreateBomb(ref go, parent, BombType.Ver);
        }
        else if (fillType == FillType.BombArea)
        {
            CreateBomb(ref go, parent, BombType.Area);
        }
        else if (fillType == FillType.BombHV)
        {
            // BombHV picks Hor or Ver with equal chance, and BombHVA adds Area as a third equal
            // choice.
            BombType[] btA = new BombType[] { BombType.Hor, BombType.Ver };
            CreateBomb(ref go, parent, btA[UnityEngine.Random.Range(0, btA.Length)]);
        }
        else if (fillType == FillType.BombHVA)
        {
            BombType[] btA = new BombType[] { BombType.Hor, BombType.Ver, BombType.Area };
            CreateBomb(ref go, parent, btA[UnityEngine.Random.Range(0, btA.Length)]);
        }
        else if (fillType == FillType.Nut1)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/nut/nut1", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType == FillType.Nut2)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/nut/nut2", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType == FillType.Nut3)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/nut/nut3", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (fillType == FillType.ColorCandy)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/tangdou/colorCandy", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        // Pooled bombs only get their parent in CreateBomb, so every created piece gets its seat
        // position, the 0.7 unit lift and the "Mask" layer here.
        if (go != null)
        {
            GIElement gData = go.GetComponent<GIElement>();
            CRMgrGame.Instance.AddGElement(row, column, gData);
			posV = posV + new Vector3(0, 0.7f, 0);
            go.transform.position = posV;
			GUtils.SetCandyMask(go, "Mask");
        }
    }

    /// <summary>
    /// Reuses a bomb from the manager's pool, whose slots are ordered by BombType value minus one,
    /// so the first BombType value maps to slot 0. It resets the bomb, sets planeNum for planes and
    /// gives it the colour from GUtils.GetTargetRandomIndex.
    /// </summary>
    private static void CreateBomb(ref GameObject elementGO, GameObject parent, BombType bt, int planeNum = 1)
    {
		elementGO = CRMgrGame.Instance.bombPools.GetObject((int)bt - 1);
		elementGO.transform.parent = parent.transform;
		CRGBombs cData = elementGO.GetComponent<CRGBombs>();
		cData.ReSetVarible ();
		GIElement g_ed = elementGO.GetComponent<GIElement>();
		if (bt == BombType.Plane)
		{
			g_ed.gElement.planeNum = planeNum;
		}
		int index = GUtils.GetTargetRandomIndex();
		g_ed.gElement.InitElement(index);
    }

    #endregion

    #region create test elementn

    /// <summary>
    /// Builds pieces for ids that are neither candies nor fruit. The +1 restores the 1-based id
    /// that the id sources reduced. Ids with no branch here create and register nothing.
    /// </summary>
    public static void CreateTestElem(GameObject parent, int index, int row, int column)
    {
        index += 1;
        Vector3 posV = CRMgrGame.Instance.seats[row][column].position;
        GameObject go = null;
        if (index == 100)
        {
            CreateBomb(ref go, parent, BombType.Rainbow);
        }
        else if (index >= 101 && index <= 106)
        {
            CreateBomb(ref go, parent, BombType.Hor);
            go.GetComponent<GIElement>().gElement.InitElement(index - 101);
        }
        else if (index >= 107 && index <= 112)
        {
            CreateBomb(ref go, parent, BombType.Ver);
            go.GetComponent<GIElement>().gElement.InitElement(index - 107);
        }
        else if (index >= 113 && index <= 118)
        {
            CreateBomb(ref go, parent, BombType.Area);
            go.GetComponent<GIElement>().gElement.InitElement(index - 113);
        }
        else if (index == 119)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/bean/blackBean", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (index == 120)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/bean/whiteBean1", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (index == 123)
        {
            go = CRMgrGame.Instance.GetCandy(6);
            go.GetComponent<CRGElement>().InitElement(6);
            go.transform.parent = parent.transform;
            go.transform.localScale = Vector3.one;
        }
        else if (index == 124)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/nut/nut1", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (index == 127)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/egg/egg2", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (index == 129)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/woodBox", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        else if (index == 130)
        {
            Object preObj = DG.ABMgr.Load("Prefabs/chocolate/wChocolate2", typeof(GameObject));
            go = (GameObject)GameObject.Instantiate(preObj, parent.transform);
        }
        if (go != null)
        {
            GIElement gData = go.GetComponent<GIElement>();
            CRMgrGame.Instance.AddGElement(row, column, gData);
			posV = posV + new Vector3(0, 0.7f, 0);
            go.transform.position = posV;
			GUtils.SetCandyMask(go, "Mask");
        }
    }
    #endregion

    #region fill butterfly

    /// <summary>
    /// Spawns new butterflies from the spawn points when the level still owes some. addBfNum is the
    /// level count minus getbFlyNum. Spawning needs addBfNum above the live count, the live count
    /// below the number of spawn points, and fillBFIndex at 2 or more. Example: 5 for the level, 2
    /// got, 1 live and 2 spawn points allow spawning. The method returns false whether or not
    /// anything spawned.
    /// </summary>
    public override bool DoFillButterFly(GameObject parent)
    {
        bool cango = false;
        if (butterflyFrom.Length > 0)
        {
            int levelBfNum = GUtils.GetLevelLadyBirdNum();
            int addBfNum = levelBfNum - CRMgrGame.Instance.getbFlyNum;
            int curBfNum = CRMgrGame.Instance.butterflyList.Count;
            int fillGap = butterflyFrom.Length;
            bool canCreatebF = (addBfNum > curBfNum && curBfNum < fillGap);
            if (canCreatebF && addBfNum > 0 && curBfNum < fillGap && CRMgrGame.Instance.fillBFIndex >= 2)
            {
                for (int j = 0; j < butterflyFrom.Length; j++)
                {
                    Transform tran = butterflyFrom[j];
                    Vector3 v = tran.position;
                    int row, column;
                    GUtils.CalcIndex(ref v, out row, out column);
                    bool canBorn = true;
                    List<GIElement> eList = CRMgrGame.Instance.elements[row][column];
                    if (eList.Count > 0)
                    {
                        // A spawn point holding an active bomb or a non-CRGElement piece ends the
                        // whole scan, so the spawn points after it are not tried in this call.
                        if (eList[0].IsActiveBomb() || eList[0].GetComponent<CRGElement>() == null)
                        {
                            canBorn = false;
                            break;
                        }
                    }
                    // A spawn point is skipped when a live butterfly already sits in its column.
                    for (int x = 0; x < curBfNum; x++)
                    {
                        Transform child = CRMgrGame.Instance.butterflyList[x].transform;
                        GIElement ge = child.GetComponent<GIElement>();
                        if (ge.column == column)
                        {
                            canBorn = false;
                            break;
                        }
                    }
                    if (canBorn == true)
                    {
                        if (eList.Count > 0)
                        {
                            // The piece already in the spawn cell is broken to make room for the
                            // butterfly.
                            eList[0].BrokeEffectProcess(eList[0]);
                        }
                        int ranIndex = CreateElementIndex(false);
                        GameObject clone = GUtils.CreateElememtBasePerFabs(parent, butterflyP[ranIndex], ranIndex, row, column);
                        CRGButterfly belm = clone.GetComponent<CRGButterfly>();
                        belm.isNewFly = true;
						belm.isRise = true;
						CRMgrGame.Instance.isResetButterflyRise = true;
                        CRMgrGame.Instance.butterflyList.Add(belm);
                        // The butterfly starts one scaled element size below its cell and moves up
                        // into it, over a time derived from that distance.
                        Vector3 fromV = clone.transform.position - new Vector3(0, GData.scaledElemSize, 0);
                        clone.transform.position = fromV;
                        float movetime = GUtils.GetmoveTime(fromV, CRMgrGame.Instance.seats[row][column].position);
                        clone.GetComponent<GIElement>().MoveToProcess(row, column, movetime, false);
                        addBfNum--;
                        // Stops as soon as the number still owed has been spawned.
                        if (addBfNum == 0)
                        {
                            break;
                        }
                    }
                }
                
                // Replacing a piece can complete a run, so the board is analysed for groups of 3
                // and vanishing starts if any were found.
                GMapAnalysis.Instance.DoAnalysis(3);
                List<List<GIElement>> vanList = GMapAnalysis.Instance.GetVanishElementByNum(3);
                if (vanList.Count > 0)
                {
                    CRMgrGame.Instance.BeginVanish();
                }
            }
        }
        else
        {
            return false;
        }
        return cango;
	}

    #endregion

    #region create mask block
	/// <summary>
	/// Places one mask block under the manager's maskLayer for each fill point, one scaled element
	/// size above it, keeping the prefab's own z.
	/// </summary>
	public override void CreateMaskBlockByFillPos ()
	{
		Transform tran = CRMgrGame.Instance.maskLayer;
		for(int i = 0; i < fillFrom.Length; i++)
		{
			Transform trans = fillFrom[i];
			Vector3 v = trans.position;
			Object preObj = DG.ABMgr.Load("Prefabs/gui/maskBlock", typeof(GameObject));
			GameObject candyBlock = (GameObject)GameObject.Instantiate(preObj, tran);
			Vector3 tempV = new Vector3(v.x, v.y + GData.scaledElemSize, candyBlock.transform.position.z);
			candyBlock.transform.position = tempV;
		}
	}
    #endregion
   
}
