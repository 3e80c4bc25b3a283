using UnityEngine;

/// <summary>
/// A cutter that charges by collecting pieces and, once full, sweeps its row or column and then
/// destroys itself.
/// </summary>
public class CRGTrGrassCutter : GITransfer
{
	public Sprite[] eleSprite;
	
	public GSeatPass dir= GSeatPass.Up;
	public int colorIndex;
	public int needEle;
	public GameObject gressBar;

	[HideInInspector]
	public int getElemNum;

	[HideInInspector]
	private Vector3 movePos= Vector3.zero;

	[HideInInspector]
	public int row;

	[HideInInspector]
	public int column;

	private void Start()
	{
		Vector3 pos = transform.position;
		// The grid cell is taken from the level position (a cell with no seat beside the board), as
		// the fist glove does, and the pieces of its colour broken from now on charge it.
		GUtils.CalcIndex(ref pos, out row, out column);
		CRMgrGame.Instance.cutters.Add(this);

		setGrassCutterPic ();
		SetCutterProgress ();
	}

	public void SetCutterProgress()
	{
		// Fill ratio of the bar; for example 3 of 5 pieces gives 0.6. A needEle of zero divides by
		// zero.
		float percent = getElemNum * 1f / needEle;
		gressBar.transform.localScale = new Vector3 (percent, percent, 0);
	}

	public void  SetProgress(float time)
	{
		 getElemNum++;
		// The count goes up at once but the bar catches up only after the delay, so it fills as
		// the piece arrives.
		Invoke ("SetCutterProgress",time);
	}
		
	private void setGrassCutterPic()
	{
		SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();
		// Sprite order is Up 0, Down 1, Left 2, Right 3; any other direction uses the Up sprite.
		int index = 0;
		if(dir == GSeatPass.Down)
		{
			index = 1;
		}
		else if (dir == GSeatPass.Left)
		{
			index = 2;
		}
		else if (dir == GSeatPass.Right)
		{
			index = 3;
		}
		renderer.sprite = eleSprite[index];
	}

	private float GetGrassCutCanMoveTime()
	{
		bool IsContinue = true;
		float time = 0f;
		Vector3 pos = transform.position;

		// Clears the cutter's own seat at time zero before it starts stepping.
		GUtils.RemovePosElement (row,column,time);

		bool isHasNext = false;
		while (IsContinue) 
		{
			// The bounds check is skipped on the first step, so the cutter always moves at least
			// one cell, even off the board.
			if (isHasNext) {
				if (row < 0 || row >= 10 || column < 0 || column >= 9 || CRMgrGame.Instance.seats [row] [column] == null) {
					IsContinue = false;
				}
			}

			if (IsContinue) {

				// Each cell takes 0.15 seconds; clearing four cells gives 0.6 seconds, which also
				// times both the removal and the move.
				time += 0.15f;

				if (dir == GSeatPass.Up) {
					row--;
					movePos = new Vector3 (pos.x, pos.y + GData.scaledElemSize, pos.z);
				} else if (dir == GSeatPass.Down) {
					row++;
					movePos = new Vector3 (pos.x, pos.y - GData.scaledElemSize, pos.z);
				} else if (dir == GSeatPass.Left) {
					column--;
					movePos = new Vector3 (pos.x - GData.scaledElemSize, pos.y, pos.z);
				} else if (dir == GSeatPass.Right) {
					column++;
					movePos = new Vector3 (pos.x + GData.scaledElemSize, pos.y, pos.z);
				}
				GUtils.RemovePosElement (row,column,time);
				isHasNext = true;
				pos = movePos;

			}
		}
		return time;
	}

	public override bool Transfer()
	{
		// Fires only when fully charged, and only once, because it is taken out of the cutter list
		// and its count is reset.
		if(getElemNum >= needEle)
		{
			float time = GetGrassCutCanMoveTime();
		
			GAniMoveToPos moveCell=new GAniMoveToPos(movePos,gameObject,time,"linear");
			CRMgrGame.Instance.AddAnimate(moveCell);

			for(int i=0;i<CRMgrGame.Instance.cutters.Count;i++)
			{
				if(CRMgrGame.Instance.cutters[i] == this)
				{
					CRMgrGame.Instance.cutters.RemoveAt(i);
					break;
				}
			}

			// Left in the transfer list until its destruction (GITransfer.OnDisable), as this runs
			// inside CRMgrGame.DoTransfer's loop over that list.

			getElemNum = 0;

			 // Destroys the object 20 percent after the move time so the sweep animation can
			 // finish.
			 Invoke("DestoryTrans",time*1.2f);

			return true;
		}
		return false;
	}
		

	public void DestoryTrans()
	{
		Destroy (gameObject);
	}
}
