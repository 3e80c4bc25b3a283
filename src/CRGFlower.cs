/*
 * Grid obstacle that stores a hidden payload and releases it once enough hits have raised its
 * life. CanCreate compares life, and for some kinds the pending elemGOs count, against a threshold
 * set by spawnType; CreateElements then flies elements onto board cells, launches a bubble, line
 * bomb or strawberry, or drops one stored egg or candy at a time. Life rises through
 * FlowerLifeUpdate, reached from BrokeEffectProcess on a direct hit or from EggAreaNearBroken when
 * a neighbouring cell breaks. It rises at most once between two eventTransfer notifications,
 * because canChangeLife stays cleared until OnListenTransfer sets it again. Egg and candy kinds
 * cover several cells listed by eggArea; once their payload is empty they leave the grid and the
 * flower list, fly off along a Bezier path and are destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class CRGFlower:GIElement
{
	public SpawnType spawnType;
	/// <summary>
	/// Number of candies per entry. For BasicCandy, entry i uses the prefab for color i; for
	/// ColorCandy, every entry uses the one uncolored prefab. The grand total becomes initCandies.
	/// </summary>
	public int[] candyNums;
	/// <summary>
	/// GUtils.CalcIndex maps the world positions of these transforms to the grid cells a big-area
	/// flower covers.
	/// </summary>
	public Transform[] eggArea;
	[HideInInspector]
	public bool canChangeLife=true;
	/// <summary>
	/// Total candies created in SpawnInitElems; CanCreate compares the pending count plus life
	/// against this value plus one.
	/// </summary>
	private int initCandies;
	private Component spineComp;
	private int life=1;
	[HideInInspector]
	public List<GameObject> elemGOs=new List<GameObject>();
	/// <summary>
	/// -2 means no choice is pending. -1, set by a direct hit, lets GetCandyGO take a candy of any
	/// color. Any other value is the typeIndex of the broken neighbour, and the candy's colorIndex
	/// must match it.
	/// </summary>
	private int nearIndex=-2;
	

	/// <summary>
	/// Turns off the generic removal paths for this element. The Bubble kind keeps its skeleton on
	/// a child named spine; the Strawberry kind is shrunk to 0.9 and nudged down 0.03.
	/// </summary>
	void Awake () {
		base.Awake ();
		priority=40;
		vanished=false;
		transed=false;
		canDisBySpade=false;
		byHorVer=false;
		byArea=false;
		spineComp=gameObject.GetComponent("SkeletonAnimation");
		if(spawnType==SpawnType.Bubble){
			spineComp=transform.Find("spine").GetComponent("SkeletonAnimation");
		}else if(spawnType==SpawnType.Strawberry){
			transform.localScale=Vector3.one*0.9f;
			transform.localPosition-=new Vector3(0f,0.03f,0f);
		}
	}
	
	
	/// <summary>
	/// Sets the initial animation for life 1 using the spineComp found in Awake, then prepares the
	/// hidden payload.
	/// </summary>
	void Start () {
		base.Start ();
		SetLife(1,SetLifeType.Init);
		SpawnInitElems();
	}
	
	
	public bool IsBigArea(){
		return spawnType==SpawnType.Egg||spawnType==SpawnType.BasicCandy||spawnType==SpawnType.ColorCandy;
	}
	
	/// <summary>
	/// Subscribed only while enabled; OnDisable removes the handler again, checking first that the
	/// manager still exists.
	/// </summary>
	private void OnEnable(){
		AddTransferEvent();
	}
	
	private void OnDisable(){
		DelTransferEvent();
	}
	
	private void AddTransferEvent(){
		CRMgrGame.Instance.eventTransfer+=OnListenTransfer;
	}
	
	private void DelTransferEvent(){
		if(CRMgrGame.Instance!=null){
			CRMgrGame.Instance.eventTransfer-=OnListenTransfer;
		}
	}
	
	/// <summary>
	/// Makes life gain possible again and clears addedByBomb. For big areas the flag is cleared
	/// only when this flower is still found in one of its covered cells.
	/// </summary>
	public void OnListenTransfer(){
		canChangeLife=true;
		if(IsBigArea()){
			for (int i=0; i<eggArea.Length; i++) {
				Transform tran=eggArea[i];
				Vector3 pos=tran.position;
				int row,column;
				GUtils.CalcIndex(ref pos,out row,out column);
				List<GIElement> elements=CRMgrGame.Instance.elements[row][column];
				if(elements!=null){
					for(int m=elements.Count-1;m>=0;m--){
						if(elements[m]==this){
							elements[m].addedByBomb=false;
							break;
						}
					}
				}
			}
		}else{
			addedByBomb=false;
		}
	}
	
	/// <summary>
	/// Stores the new life and picks a skeleton animation by kind and reason. Leaf and Bomb only
	/// animate up to life 3, so the fourth step, which makes CanCreate true, plays nothing new. A
	/// Bomb increase to life 3 plays the transition named 2-3 and then loops 3.
	/// </summary>
	private void SetLife(int _life,SetLifeType lifeType){
		life = _life;
		if(spawnType==SpawnType.Leaf){
			if(life<=3){
				BridgeMgr.Instance.SpineBridgeImp.SA_ClearTracks(spineComp);
				BridgeMgr.Instance.SpineBridgeImp.SA_SetToSetupPose(spineComp);
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"hua"+life+"_chuxian", false);
				BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation(spineComp, 0,"hua"+life+"_daiji", true, 0f);
			}	
		}else if(spawnType==SpawnType.BlackBean){
			if(lifeType==SetLifeType.Init){
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"qiaokeli_daiji", true);
			}else if(lifeType==SetLifeType.Launch){
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"qiaokeli_doudong", false);
				BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "qiaokeli_daiji", true, 0f);
			}
		}else if(spawnType==SpawnType.WhiteBean){
			if(lifeType==SetLifeType.Init){
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"Bqiaokeli_daiji", true);
			}else if(lifeType==SetLifeType.Launch){
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"Bqiaokeli_doudong", false);
				BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "Bqiaokeli_daiji", true, 0f);
			}
		}else if(spawnType==SpawnType.Bomb){
			if(life<=3){
				BridgeMgr.Instance.SpineBridgeImp.SA_ClearTracks(spineComp);
				BridgeMgr.Instance.SpineBridgeImp.SA_SetToSetupPose(spineComp);
				if(lifeType==SetLifeType.Init){
					BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"1", true);
				}else if(lifeType==SetLifeType.Launch){
					BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"fashe", false);
					BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "3-1", false, 0f);
					BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "1", true, 0f);
				}else if(lifeType==SetLifeType.Increase){
					BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,(life-1)+"-"+life, false);
					BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, ""+life, true, 0f);
				}
			}
		}else if(spawnType==SpawnType.Egg){
			// After Init, CreateElements sets the Egg animations from the remaining egg count.
			if(lifeType==SetLifeType.Init){
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"daiji_4", true);
			}
		}else if(spawnType==SpawnType.BombH){
			BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"H_"+life, false);
		}else if(spawnType==SpawnType.BombV){
			BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"V_"+life, false);
		}else if(spawnType==SpawnType.Bubble){
			if(lifeType==SetLifeType.Launch){
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, "pp", false);
				BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "daiji", true, 0f);
				GetComponentInChildren<ParticleSystem>().Play();
			}
		}else if(spawnType==SpawnType.Strawberry){
			if(lifeType==SetLifeType.Launch){
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0, "doudong", false);
				BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "daiji", true, 0f);
			}
		}
	}
	
	/// <summary>
	/// The Egg kind gets four inactive eggs at the flower's position. Candy kinds get every candy
	/// from candyNums, laid out by RefreshCandy and then given sorting orders.
	/// </summary>
	private void SpawnInitElems(){
		Transform parent=CRMgrGame.Instance.elementLayer.transform;
		if(spawnType==SpawnType.Egg){
			for(int i=0;i<4;i++){
				Object egg3Ref=DG.ABMgr.Load("Prefabs/egg/egg3",typeof(GameObject));
				GameObject egg=(GameObject)Instantiate(egg3Ref,parent);
				elemGOs.Add(egg);
				egg.transform.position=transform.position;
				egg.GetComponent<CRGZhenzi>().spr.sortingOrder=149;
				egg.SetActive(false);
			}
		}else if(spawnType==SpawnType.BasicCandy||spawnType==SpawnType.ColorCandy){
			for(int i=0;i<candyNums.Length;i++){
				string colorStr=spawnType==SpawnType.BasicCandy?i.ToString():string.Empty;
				Object candyRef=DG.ABMgr.Load("Prefabs/candy/candy"+colorStr,typeof(GameObject));
				for(int j=0;j<candyNums[i];j++){
					GameObject candy=(GameObject)Instantiate(candyRef,parent);
					elemGOs.Add(candy);
					candy.transform.localScale=Vector3.one*0.7f;
					candy.transform.localEulerAngles=new Vector3(0f,0f,45f);
					initCandies++;
				}
			}
			RefreshCandy();
			// Sorting a copy keeps elemGOs in creation order while draw order is assigned. The
			// lowest candy (rightmost first on ties) gets 148 and each following one gets one
			// less, so lower candies draw in front.
			List<GameObject> tempGoList=new List<GameObject>(elemGOs);
			tempGoList.Sort(SortCandy);
			for (int i=0; i<tempGoList.Count; i++) {
				tempGoList[i].GetComponent<SpriteRenderer>().sortingOrder=149-i-1;
			}
		}
	}
	
	/// <summary>
	/// Places the pending candies around a point 0.08 above the flower, 0.35 apart. One to four and
	/// seven use fixed patterns, five, six, eight and nine use a row formula, and counts above nine
	/// are not moved.
	/// </summary>
	private void RefreshCandy(){
		Vector3 groundPos=(transform.position+new Vector3(0f,0.08f,0f));
		float Interval=0.35f;
		if(elemGOs.Count==1){
			elemGOs[0].transform.position=groundPos;
		}else if(elemGOs.Count==2){
			elemGOs[0].transform.position=groundPos+new Vector3(-Interval/2,0f,0f);
			elemGOs[1].transform.position=groundPos+new Vector3(Interval/2,0f,0f);
		}else if(elemGOs.Count==3){
			elemGOs[0].transform.position=groundPos+new Vector3(-Interval/2,-Interval/2,0f);
			elemGOs[1].transform.position=groundPos+new Vector3(Interval/2,-Interval/2,0f);
			elemGOs[2].transform.position=groundPos+new Vector3(0f,Interval/2,0f);
		}else if(elemGOs.Count==4){
			elemGOs[0].transform.position=groundPos+new Vector3(-Interval/2,-Interval/2,0f);
			elemGOs[1].transform.position=groundPos+new Vector3(Interval/2,-Interval/2,0f);
			elemGOs[2].transform.position=groundPos+new Vector3(-Interval/2,Interval/2,0f);
			elemGOs[3].transform.position=groundPos+new Vector3(Interval/2,Interval/2,0f);
		}else if(elemGOs.Count==7){
			elemGOs[0].transform.position=groundPos+new Vector3(-Interval/2,-Interval,0f);
			elemGOs[1].transform.position=groundPos+new Vector3(Interval/2,-Interval,0f);
			elemGOs[2].transform.position=groundPos+new Vector3(-Interval,0f,0f);
			elemGOs[3].transform.position=groundPos+new Vector3(0f,0f,0f);
			elemGOs[4].transform.position=groundPos+new Vector3(Interval,0f,0f);
			elemGOs[5].transform.position=groundPos+new Vector3(-Interval/2,Interval,0f);
			elemGOs[6].transform.position=groundPos+new Vector3(Interval/2,Interval,0f);
		}else{
			// Worked for five: i=0..2 sit at x -0.35, 0, 0.35 and y -0.175; i=3 sits at (0.175,
			// 0.175) and i=4 at (-0.175, 0.175). For eight, two rows of three sit at y -0.35 and
			// 0, and two more at y 0.35.
			for(int i=0;i<elemGOs.Count;i++){
				float _x=((float)(i%3)-1)*Interval;
				float _y=((float)(i/3)-1)*Interval;
				float _x1=((float)(i%2)-0.5f)*Interval;
				float _y1=((float)(i/3)-0.5f)*Interval;
				if(elemGOs.Count==5){
					if(i<3){
						elemGOs[i].transform.position=groundPos+new Vector3(_x,_y1,0f);
					}else{
						elemGOs[i].transform.position=groundPos+new Vector3(_x1,_y1,0f);
					}
				}else if(elemGOs.Count==6){
					elemGOs[i].transform.position=groundPos+new Vector3(_x,_y1,0f);
				}else if(elemGOs.Count==8){
					if(i<6){
						elemGOs[i].transform.position=groundPos+new Vector3(_x,_y,0f);
					}else{
						elemGOs[i].transform.position=groundPos+new Vector3(_x1,_y,0f);
					}
				}else if(elemGOs.Count==9){
					elemGOs[i].transform.position=groundPos+new Vector3(_x,_y,0f);
				}
			}
		}	
	}
	
	/// <summary>
	/// Orders by y ascending and, for equal y, by x descending.
	/// </summary>
	private int SortCandy(GameObject candy1,GameObject candy2){
		if(candy1.transform.position.y>candy2.transform.position.y){
			return 1;
		}else if(candy1.transform.position.y<candy2.transform.position.y){
			return -1;
		}else{
			if(candy1.transform.position.x>candy2.transform.position.x){
				return -1;
			}else if(candy1.transform.position.x<candy2.transform.position.x){
				return 1;
			}else{
				return 0;
			}
		}
	}
	
	/// <summary>
	/// Release thresholds. Leaf, Bomb and the line bombs need life 4, three gains after the initial
	/// 1. Egg: four eggs plus life 1 give 5, so one hit (life 2, sum 6) releases an egg; with three
	/// left the sum is 5 again and another hit is needed. Candy kinds work the same way against
	/// initCandies+1.
	/// </summary>
	public bool CanCreate(){
		if(spawnType==SpawnType.Leaf||spawnType==SpawnType.Bomb){
			return life>=4;
		}else if(spawnType==SpawnType.BlackBean||spawnType==SpawnType.WhiteBean){
			// Beans need one gain while none are stored; that gain creates them without resetting
			// life, which stays 2. One more gain, to 3, releases them.
			return (life>=2&&elemGOs.Count==0)||(life>=3&&elemGOs.Count>0);
		}else if(spawnType==SpawnType.Egg){
			return elemGOs.Count>0&&(elemGOs.Count+life)>5;
		}else if(spawnType==SpawnType.BombH||spawnType==SpawnType.BombV){
			return life>=4;
		}else if(spawnType==SpawnType.BasicCandy||spawnType==SpawnType.ColorCandy){
			return elemGOs.Count>0&&(elemGOs.Count+life)>(initCandies+1);
		}else if(spawnType==SpawnType.Bubble){
			return life>=2;
		}else if(spawnType==SpawnType.Strawberry){
			return life>=2;
		}
		return false;
	}
	
	/// <summary>
	/// Performs one release for the flower's kind. Kinds outside IsBigArea reset life to 1, through
	/// SpawnElement or a direct SetLife Launch; the first bean creation leaves life at 2. Egg and
	/// candy kinds keep life and shrink elemGOs instead.
	/// </summary>
	public void CreateElements(){
		if(spawnType==SpawnType.BlackBean||spawnType==SpawnType.WhiteBean){
			// The first release stores three inactive beans that scale in from zero over 0.75s.
			// The next release activates all of them and flies them out, with only the first
			// carrying isOnce.
			if(elemGOs.Count==0){
				for(int i=0;i<3;i++){
					GameObject bean=null;
					Transform parent=CRMgrGame.Instance.elementLayer.transform;
					if(spawnType==SpawnType.BlackBean){
						Object beanRef=DG.ABMgr.Load("Prefabs/bean/blackBean",typeof(GameObject));
						bean=(GameObject)Instantiate(beanRef,parent);
					}else if(spawnType==SpawnType.WhiteBean){
						Object beanRef=DG.ABMgr.Load("Prefabs/bean/whiteBean1",typeof(GameObject));
						bean=(GameObject)Instantiate(beanRef,parent);
					}
					bean.transform.position=transform.position+new Vector3(0f,0.1f,0f);
					bean.GetComponent<CRGZhenzi>().spr.sortingOrder=149;
					bean.SetActive(false);
					if(spawnType==SpawnType.BlackBean){
						BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"qiaokeli2_doudong", false);
						BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "qiaokeli2_daiji", true, 0f);
					}else if(spawnType==SpawnType.WhiteBean){
						BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"Bqiaokeli2_doudong", false);
						BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "Bqiaokeli2_daiji", true, 0f);
					}
					elemGOs.Add(bean);
					float time=0.75f;
					bean.transform.localScale=Vector3.zero;
					iTween.ScaleTo(bean,iTween.Hash("scale",Vector3.one,"time",time,"easeType","easeOutElastic","loopType","none"));
				}
			}else{
				for(int i=0;i<elemGOs.Count;i++){
					elemGOs[i].SetActive(true);
					elemGOs[i].transform.localScale=Vector3.one;
					SpawnElement(elemGOs[i],i==0);
				}
				elemGOs.Clear();
			}
		}else if(spawnType==SpawnType.Egg){
			if(elemGOs.Count>0){
				GameObject egg=elemGOs[0];
				egg.SetActive(true);
				SpawnElement(egg,true);
				elemGOs.Remove(egg);
			}
			// animNum is the number of eggs still stored and selects the matching shake and idle
			// animations.
			int animNum=elemGOs.Count;
			if(animNum>=0){
				BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"doudong_"+animNum, false);
				BridgeMgr.Instance.SpineBridgeImp.SA_AddAnimation (spineComp, 0, "daiji_"+animNum, true, 0f);
			}
			// With no eggs left, the flower unregisters from its cells and the flower list, flies
			// toward (-5, 5) and is destroyed after 2 seconds. From (0,0) the control points are
			// (-1.5,-2) and (-3.5,2.5).
			if(elemGOs.Count==0){
				DeleteEggArea();
				RemoveFromFlowerList();
				Vector3 startPos=transform.position;
				Vector3 endPos=new Vector3(-5f,5f,0f);
				Vector3 oneMidPos=new Vector3(startPos.x+((endPos.x-startPos.x)*0.3f),startPos.y-2f,0f);
				Vector3 twoMidPos=new Vector3(startPos.x+((endPos.x-startPos.x)*0.7f),startPos.y+((endPos.y-startPos.y)*0.50f),0f);
				List<Vector3> input=new List<Vector3>{startPos,oneMidPos,twoMidPos,endPos};
				GUtils.RunBezier(gameObject,input,1f,false);
				Destroy(gameObject,2f);
			}
		}else if(spawnType==SpawnType.Leaf||spawnType==SpawnType.Bomb){
			int elementCount=3;
			for(int i=0;i<elementCount;i++){
				SpawnElement(null,i==0);
			}
		}else if(spawnType==SpawnType.BombH||spawnType==SpawnType.BombV){
			// A line bomb is added on this element, and breakTransNum is held up for one second.
			BombType qBombType=spawnType==SpawnType.BombH?BombType.CRBombH:BombType.CRBombV;
			GIElement gQBomb=GUtils.AddBombAnimation(this,qBombType,-1);
			gQBomb.GetComponent<CRGBombs>().isbombing=true;
			SetLife(1,SetLifeType.Launch);
			CRMgrGame.Instance.breakTransNum++;
			CRMgrGame.Instance.DelayExecute(1f,CRMgrGame.Instance.SubBreakTransNum);
		}else if(spawnType==SpawnType.BasicCandy||spawnType==SpawnType.ColorCandy){
			if(elemGOs.Count>0){
				GameObject candy=GetCandyGO();
				// With no matching candy, the hit is undone by lowering life: N candies at life 2
				// fall back to life 1, so the CanCreate sum drops below the threshold again.
				if(candy!=null){
					elemGOs.Remove(candy);
					CRGCandy cCandy=candy.GetComponent<CRGCandy>();
					GUtils.ElementDestoryByVanish(cCandy,true,true,0f);
					BridgeMgr.Instance.SpineBridgeImp.SA_SetAnimation(spineComp, 0,"ct0", false);
				}else{
					life--;
				}
			}
			if(elemGOs.Count==0){
				DeleteEggArea();
				RemoveFromFlowerList();
				Vector3 startPos=transform.position;
				Vector3 endPos=new Vector3(-5f,5f,0f);
				Vector3 oneMidPos=new Vector3(startPos.x+((endPos.x-startPos.x)*0.3f),startPos.y-2f,0f);
				Vector3 twoMidPos=new Vector3(startPos.x+((endPos.x-startPos.x)*0.7f),startPos.y+((endPos.y-startPos.y)*0.50f),0f);
				List<Vector3> input=new List<Vector3>{startPos,oneMidPos,twoMidPos,endPos};
				GUtils.RunBezier(gameObject,input,1f,false);
				Destroy(gameObject,2f);
			}else{
				RefreshCandy();
			}
			// Reset so the next neighbour break must supply a fresh color.
			nearIndex=-2;
		}else if(spawnType==SpawnType.Bubble){
			List<int> rows=new List<int>();
			List<int> columns=new List<int>();
			// Candidate cells are collected over 10 rows by 9 columns and one is picked at random.
			// breakTransNum stays raised until 0.2s after the bubble's 0.5s delay.
			for (int i=0; i<10; i++) {
				for (int j=0; j<9; j++) {
					bool canBubble=GUtils.CanBubbleOnPos(i,j);
					if(canBubble){
						rows.Add(i);columns.Add(j);
					}
				}
			}
			if(rows.Count>0){
				int canBubbleIndex=Random.Range(0,rows.Count);
				int row=rows[canBubbleIndex];
				int column=columns[canBubbleIndex];
				float delayTime=0.5f;
				GUtils.SpawnBubble(transform.position,row,column,delayTime);
				CRMgrGame.Instance.breakTransNum++;
				CRMgrGame.Instance.DelayExecute(delayTime+0.2f,CRMgrGame.Instance.SubBreakTransNum);
			}
			SetLife(1,SetLifeType.Launch);
		}else if(spawnType==SpawnType.Strawberry){
			// A strawberry is created at the flower and passed straight to ElementDestoryByVanish.
			Object strawbeRef=DG.ABMgr.Load("Prefabs/strawberry",typeof(GameObject));
			GameObject strawbe=(GameObject)Instantiate(strawbeRef,CRMgrGame.Instance.elementLayer.transform);
			strawbe.transform.position=transform.position;
			CRGStrawberry cStrawbe=strawbe.GetComponent<CRGStrawberry>();
			GUtils.ElementDestoryByVanish(cStrawbe,true,true,0f);
			SetLife(1,SetLifeType.Launch);
		}
	}
	/// <summary>
	/// Picks a target cell: a random basic element, which is removed with a vanish animation, or a
	/// random empty cell when there is none. The payload flies there over 1s (0.5s for Bomb). It is
	/// registered in the target cell at once, while still in flight, and its draw order is restored
	/// when the flight ends.
	/// </summary>
	void SpawnElement(GameObject elementGO,bool isOnce){
		List<GIElement> basicList=GUtils.GetBasicElementList(false);
		float flyDelay=spawnType==SpawnType.Bomb?0.5f:1f;
		int genrow=0;
		int gencolumn=0;
		if(basicList.Count>0){
			int index=Random.Range(0,basicList.Count);
			genrow=basicList[index].row;
			gencolumn=basicList[index].column;
			List<GIElement> cRem=CRMgrGame.Instance.elements[genrow][gencolumn];
			GIElement elem=cRem[0];
			elem.DeleteElement();
			elem.animatorCtrl.PlayAnimation("vanish","animation/candy");
		}else{
			GUtils.GetRandomEmptyPos(ref genrow,ref gencolumn);
		}
		if(spawnType==SpawnType.Bomb){
			
		}else{
			if(elementGO==null){
				if(spawnType==SpawnType.Leaf){
					// Leaf payloads are new candies of index 6, drawn at order 149 during the
					// flight.
					int basicIndex=6;
					elementGO=CRMgrGame.Instance.GetCandy(basicIndex);
					elementGO.GetComponent<CRGElement>().InitElement(basicIndex);
					elementGO.GetComponent<CRGElement>().SetSortingOrder(149);
				}
				elementGO.transform.position=transform.position;
				elementGO.transform.parent=CRMgrGame.Instance.elementLayer.transform;
				elementGO.transform.localScale=Vector3.one;
			}
			Vector3 gotoPos=CRMgrGame.Instance.seats[genrow][gencolumn].position;
			GUtils.RunSlerp(elementGO,gotoPos,flyDelay,(spawnType==SpawnType.BlackBean||spawnType==SpawnType.WhiteBean));
			StartCoroutine(_SetSortingOrder(flyDelay,elementGO));
			GIElement gElement=elementGO.GetComponent<GIElement>();
			CRMgrGame.Instance.AddGElement(genrow,gencolumn,gElement);
		}
		
		// Only the first element of a release sets flowerBreakTrans, clears it 0.2s after landing,
		// and resets life for kinds outside IsBigArea.
		if(isOnce){
			CRMgrGame.Instance.flowerBreakTrans=true;
			Invoke("SpawnFinished",flyDelay+0.2f);
			if(!IsBigArea()){
				SetLife(1,SetLifeType.Launch);
			}
		}
	}
	
	/// <summary>
	/// After the flight, regular elements restore their own order, and other payloads that have a
	/// sprite drop it to 30.
	/// </summary>
	IEnumerator _SetSortingOrder(float delay,GameObject go){
		yield return new WaitForSeconds(delay);
		CRGElement gElem=go.GetComponent<CRGElement>();
		CRGZhenzi zhenzi=go.GetComponent<CRGZhenzi>();
		if(gElem!=null){
			gElem.ResetSortingOrder();
		}else if(zhenzi!=null&&zhenzi.spr!=null){
			zhenzi.spr.sortingOrder=30;
		}
	}
	
	void SpawnFinished(){
		CRMgrGame.Instance.flowerBreakTrans=false;
	}
	
	/// <summary>
	/// Life grows only in game states 1 and -2, only for this flower, and only once per transfer.
	/// </summary>
	private void FlowerLifeUpdate(GIElement element){
		if(CRMgrGame.Instance.GameState==1||CRMgrGame.Instance.GameState==-2)
		{
			if(element==this&&canChangeLife)
			{
				canChangeLife=false;
				SetLife(life+1,SetLifeType.Increase);
			}
		}
	}
	
	/// <summary>
	/// A direct hit sets nearIndex to -1, so a candy of any color qualifies.
	/// </summary>
	public override void BrokeEffectProcess (GIElement element, bool isEntire=false, bool isNear=false)
	{
		nearIndex=-1;
		FlowerLifeUpdate(element);
	}
	
	/// <summary>
	/// Registers this flower in every covered cell.
	/// </summary>
	public void SetEggArea(){
		for (int i=0; i<eggArea.Length; i++) {
			Transform tran=eggArea[i];
			Vector3 pos=tran.position;
			int row,column;
			GUtils.CalcIndex(ref pos,out row,out column);
			CRMgrGame.Instance.AddGElement(row,column,this);
		}
	}
	
	/// <summary>
	/// Removes the last occurrence of this flower from each covered cell's list.
	/// </summary>
	void DeleteEggArea(){
		for (int i=0; i<eggArea.Length; i++) {
			Transform tran=eggArea[i];
			Vector3 pos=tran.position;
			int row,column;
			GUtils.CalcIndex(ref pos,out row,out column);
			List<GIElement> elements=CRMgrGame.Instance.elements[row][column];
			if(elements!=null){
				for(int m=elements.Count-1;m>=0;m--){
					if(elements[m]==this){
						elements.RemoveAt(m);
						break;
					}
				}
			}
		}
	}
	
	private void RemoveFromFlowerList(){
		for (int i=CRMgrGame.Instance.flowerList.Count-1; i>=0; i--) {
			CRGFlower flower=CRMgrGame.Instance.flowerList[i];
			if(flower!=null&&this==flower){
				CRMgrGame.Instance.flowerList.Remove(this);
				break;
			}
		}
	}
	
	/// <summary>
	/// A break counts when its cell is orthogonally next to any covered cell and no wall lies
	/// between them; for example, a break at (3,4) touches a covered cell at (3,5). Candy kinds
	/// gain life only when a stored candy matches the neighbour's typeIndex. The first qualifying
	/// cell ends the search.
	/// </summary>
	public void EggAreaNearBroken(GIElement elem){
		for (int i=0; i<eggArea.Length; i++) {
			Transform tran=eggArea[i];
			Vector3 pos=tran.position;
			int row,column;
			GUtils.CalcIndex(ref pos,out row,out column);
			if((Mathf.Abs(row-elem.row)==1&&column==elem.column)||(Mathf.Abs(column-elem.column)==1&&row==elem.row)){
				GSeatPass sPass;
				CRGWall wall=GUtils.GetWallInPath(elem.row,elem.column,row,column,out sPass);
				if(wall==null){
					if(spawnType==SpawnType.BasicCandy||spawnType==SpawnType.ColorCandy){
						nearIndex=elem.gElement.typeIndex;
						GameObject candy=GetCandyGO();
						if(candy!=null){
							FlowerLifeUpdate(this);
							break;
						}
					}else{
						FlowerLifeUpdate(this);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// BasicCandy searches from the end for a candy whose colorIndex equals nearIndex, or takes any
	/// candy when nearIndex is -1. ColorCandy takes the last candy. Null means no match.
	/// </summary>
	private GameObject GetCandyGO(){
		GameObject candy=null;
		if(spawnType==SpawnType.BasicCandy){
			for(int i=elemGOs.Count-1;i>=0;i--){
				if(nearIndex==elemGOs[i].GetComponent<CRGCandy>().colorIndex||nearIndex==-1){
					candy=elemGOs[i];
					break;
				}
			}
		}else if(spawnType==SpawnType.ColorCandy){
			candy=elemGOs[elemGOs.Count-1];
		}
		return candy;
	}
	

}
