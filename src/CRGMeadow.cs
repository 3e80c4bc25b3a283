/*
 * Layered grid element that loses one life per transfer when hit and swaps its sprite by life or
 * color index. It is destroyed at zero life or on an entire break, after which a Question meadow
 * adds a bomb. Its task id is 9 for Normal or 10 plus meadowIndex for Color.
 */
using UnityEngine;

public class CRGMeadow : GIElement {
	public MeadowType meadowType;
	public BombType qBombType;

	private bool canChangeLife=true;
	public int meadowIndex;
	public Sprite[] eleSprite;
	private SpriteRenderer spr;
	public int life;


	void Awake () {
		base.Awake ();
		vanished=true;
		transed = false;
		// Normal meadows score 50 per life change; every other type scores 100.
		singleScore=(meadowType==MeadowType.Normal)?50:100;
		spr = gameObject.GetComponent<SpriteRenderer>();
	}
	
	void Start () {
		base.Start ();
		AddTransferEvent();
		setElePic();
	}

	private void AddTransferEvent(){
		CRMgrGame.Instance.eventTransfer+=OnListenTransfer;
	}
	
	private void DelTransferEvent(){
		CRMgrGame.Instance.eventTransfer-=OnListenTransfer;
	}
	
	public void OnListenTransfer(){
		canChangeLife=true;
		addedByBomb=false;
	}
	
	private void setElePic()
	{
		if (eleSprite.Length>0)
		{
			if(meadowType==MeadowType.Normal)
			{
				// Normal sprites are indexed by life-1, clamped to the array; for example, life 3
				// with two sprites shows the second.
				spr.sprite = eleSprite[Mathf.Clamp(life-1,0,eleSprite.Length-1)];
			}
			else if(meadowType==MeadowType.Color){
				spr.sprite = eleSprite[Mathf.Clamp(meadowIndex,0,eleSprite.Length-1)];
			}
		}
	}

	private void MedowLifeUpdate(GIElement element,bool isEntire)
	{
		if(element == this)
		{
			// Life drops once per transfer, but an entire break or a plane-bomb vanish gets past
			// that limit.
			if(canChangeLife||isEntire||vanishByType==BombVanishType.Plane){
				canChangeLife=false;
				life--;
				GUtils.CreateLifeChangeScoreEffect(this);
				if(life<=0 || isEntire)
				{
					life=0;
					DelTransferEvent();
					DeleteElement();
					GUtils.ElementDestoryByVanish(this,true,true,0f);
					if(meadowType==MeadowType.Question){
						GUtils.AddQuestionBomb(this,qBombType,false);
					}
				}
				else
				{
					setElePic();
					if (life==2)
					{
						AddLifeChangeAnimation("ActionPrefab/E_nailao2", this);
					}else if (life==1){
						AddLifeChangeAnimation("ActionPrefab/E_nailao", this);
					}
				}
			}
		}
	}

	public override void BrokeEffectProcess(GIElement element, bool isEntire=false, bool isNear=false)
	{
		MedowLifeUpdate(element,isEntire);
	}

	public override int GetTaskId ()
	{
		if(meadowType==MeadowType.Normal){
			return 9;
		}else if(meadowType==MeadowType.Color){
			return 10 + meadowIndex;
		}
		return 0;
	}

	public override int GetTaskUiIconId ()
	{
		return GetTaskId ();
	}
}
