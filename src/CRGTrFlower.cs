/*
 * Walks the manager's flower list from last to first, lets each flower that can create elements do
 * so, and returns true if any did.
 */
using UnityEngine;

public class CRGTrFlower : GITransfer
{
	public override bool Transfer()
	{
		bool isTransed = false;
		if(CRMgrGame.Instance.flowerList.Count>0)
		{
			for(int i=CRMgrGame.Instance.flowerList.Count-1;i>=0;i--)
			{
				CRGFlower flower=CRMgrGame.Instance.flowerList[i];
				if(flower.CanCreate())
				{
					flower.CreateElements();
					isTransed=true;
				}
			}
		}
		return isTransed;
	}
}
