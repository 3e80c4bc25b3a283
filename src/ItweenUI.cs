/*
 * Reusable iTween animations for the UI object this component sits on. Each public method starts a
 * tween whose update handler writes position, scale, Image fill or alpha, Text, or the coin total
 * each frame, and most finite tweens end in ThisCallBack. Several animations chain stages and
 * carry state between them in fields such as aniTime, fromY and index: the breathe pulse loops,
 * the drop and the jump have a down and an up phase, and the star flight moves twice before
 * destroying itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;
/// 缓动动画工具
/// <summary>
/// 
/// 提供基础的UI Tween动画函数
/// 
/// </summary>
/// 


public class ItweenUI: MonoBehaviour{

	[HideInInspector]
	public string textStart=string.Empty;
	[HideInInspector]
	public string textEnd=string.Empty;
	[HideInInspector]
	public CallBackNoKey callBackNoKey;
	/// <summary>
	/// Length of each half of the breathe pulse, set by BreatheAction and read by ScaleToBig and
	/// ScaleToSmall.
	/// </summary>
	private float aniTime;

	public GameObject finger;
	public GameObject LightSpine;
	public GameObject bgLayer;
	/// <summary>
	/// Start and end local y of the jump; PlayerJumpAni sets 50 and 95 and PlayerJumpUp raises
	/// fromY by 30.
	/// </summary>
	private float fromY;
	private float toY;
	private Vector3 initPos;
	private int num;
	private int index;
	private float[] flyX;
	private float speed;
	private bool isBack;

	[HideInInspector]
	public delegate void CallBackNoKey();

	private enum PosNum{
		One = 1,
		Two,
		Three,
	}

	public void Start(){
	}
	# region 封装动画函数
	/// <summary>
	/// iTween calls handlers like this one by their string name, so renaming any handler means
	/// changing the string that names it.
	/// </summary>
	private void ThisCallBack(){
		if(callBackNoKey!=null)
			callBackNoKey();
	}
	/// <summary>
	/// Offsets for the left edge, centre and right edge of this object; a width of 200 gives {-100,
	/// 0, 100}.
	/// </summary>
	private float[] GetFlyPos(PosNum num){
		float width = transform.GetComponent<RectTransform> ().rect.width;
		if (flyX == null)
			flyX = new float[3];
		flyX [0] = -width * 0.5f;
		flyX [1] = 0.0f;
		flyX [2] = width * 0.5f;
		return flyX;
	}

	/// <summary>
	/// timeOrSpeed becomes the iTween key for changeTime, so passing "speed" makes changeTime a
	/// rate rather than a duration.
	/// </summary>
	public void PostionXChange(float from,float to,string easeType,float changeTime,float delay=0,string timeOrSpeed="time"){
		iTween.ValueTo(this.gameObject, iTween.Hash(
				"from",from,
				"to",to,
				"onupdatetarget", this.gameObject,
				"onupdate","PostionXMove",
				"easeType",easeType,
				 timeOrSpeed,changeTime,
				"delay",delay,
				"oncomplete","ThisCallBack"
			));
	}

	private void PostionXMove(float t){
		Vector3 initpos = this.transform.localPosition;
		this.transform.localPosition = new Vector3(t,initpos.y,initpos.z);
	}

	public void PostionYChange(float from,float to,string easeType,float changeTime,float delay=0,string timeOrSpeed="time"){
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",from,
			"to",to,
			"onupdatetarget", this.gameObject,
			"onupdate","PostionYMove",
			"easeType",easeType,
			 timeOrSpeed,changeTime,
			"delay",delay,
			"oncomplete","ThisCallBack"
			));
	}

	private void PostionYMove(float t){
		Vector3 initpos = this.transform.localPosition;
		this.transform.localPosition = new Vector3(initpos.x,t,initpos.z);
	}

	public void ScaleChange(float from,float to,string easeType,float changeTime,float delay=0){
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",from,
			"to",to,
			"onupdatetarget", this.gameObject,
			"onupdate","ObjScale",
			"easeType",easeType,
			"time",changeTime,
			"delay",delay,
			"oncomplete","ThisCallBack"
			));
	}

	private void ObjScale(float t){
		this.transform.localScale = new Vector3(t,t,t);
	}

	/// <summary>
	/// Starts a pulse between scale 1 and 1.1 that alternates without end; aniTimes of 0.5 gives
	/// one full cycle per second, and it runs until the object's tweens are stopped or it is
	/// destroyed.
	/// </summary>
	public void BreatheAction(float aniTimes){
		aniTime = aniTimes;
		ScaleToBig ();
	}
	private void ScaleToBig(){
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",1,
			"to",1.1f,
			"time",aniTime,
			"easeType","easeInOutSine",
			"onupdate","BreatheAni",
			"onupdatetarget",this.gameObject,
			"oncomplete","ScaleToSmall"
			));
	}

	private void BreatheAni(float t){
		this.transform.localScale = new Vector3 (t,t,1);
	}

	private void ScaleToSmall(){
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",1.1,
			"to",1f,
			"time",aniTime,
			"easeType","easeInOutSine",
			"onupdate","BreatheAni",
			"onupdatetarget",this.gameObject,
			"oncomplete","ScaleToBig"
			));
	}
	//单纯的数字大小变化
	public void TextNumChange(int from,int to,string easeType,float changeTime,float delay=0){
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",from,
			"to",to,
			"onupdatetarget", this.gameObject,
			"onupdate","TextNum",
			"easeType",easeType,
			"time",changeTime,
			"delay",delay,
			"oncomplete","ThisCallBack"
			));
	}
	/// <summary>
	/// Writes textStart, the value and textEnd into this object's Text; with textStart "x", value 5
	/// and textEnd "%" the label reads "x5%".
	/// </summary>
	private void TextNum(int t){
		this.transform.GetComponent<Text>().text = textStart+t+textEnd;
	}

	public void AmountChange(float from,float to,string easeType,float changeTime,float delay=0){
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",from,
			"to",to,
			"onupdatetarget", this.gameObject,
			"onupdate","AmountChangeNum",
			"easeType",easeType,
			"time",changeTime,
			"delay",delay,
			"oncomplete","ThisCallBack"
			));
	}
	/// <summary>
	/// Unity clamps fillAmount to 0..1, so tween values outside that range hold at the ends.
	/// </summary>
	private void AmountChangeNum(float t){
		this.transform.GetComponent<Image>().fillAmount =t ;
	}

	public void FadeInOrOut(float from,float to,string easeType,float changeTime,float delay = 0){
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",from,
			"to",to,
			"onupdatetarget", this.gameObject,
			"onupdate","AlphaChage",
			"easeType",easeType,
			"time",changeTime,
			"delay",delay,
			"oncomplete","ThisCallBack"
			));
	}

	/// <summary>
	/// Only alpha changes; the Image's current red, green and blue are kept each frame.
	/// </summary>
	private void AlphaChage(float t){
		Color color = this.transform.GetComponent<Image> ().color;
		this.transform.GetComponent<Image> ().color = new Color (color.r,color.g,color.b,t);
	}

	/// <summary>
	/// 金币加法动画效果
	/// </summary>
	/// <param name="oldCoin">Old coin.原金币数</param>
	/// <param name="resultNum">Result num.影响金币数</param>
	/// <param name="easeType">Ease type.缓动类型</param>
	/// <param name="upTime">Up time.动画时间</param>
	/// <param name="delay">Delay.延迟</param>
	public void CoinUp(int oldCoin ,int resultNum ,string easeType ,float upTime,float delay=0){
		
		// Tweens as floats from oldCoin to the sum, e.g. 100 and 25 runs from 100 to 125, sending
		// each rounded step to UIUserDatasMgr.SetCoin; there is no oncomplete, so callBackNoKey
		// does not fire.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",(float)oldCoin,
			"to",(float)(oldCoin+resultNum),
			"delay",delay,
			"time",upTime,
			"easeType",easeType,
			"onupdate","CoinUpNum",
			"onupdatetarget", this.gameObject
			));
	}

	private void CoinUp(int coin){
		UIUserDatasMgr.SetCoin(coin,true,true);
	}

	private void CoinUpNum(float coin){
		CoinUp(Mathf.RoundToInt(coin));
	}

	public void ScaleButtonAni(){
		ButtonAniScale ();
	}
	/// <summary>
	/// Squashes to x 1.2 and y 0.8333333, the reciprocal of 1.2, so x times y stays 1, then
	/// ButtonSceleReset springs back to 1 with an elastic ease.
	/// </summary>
	private void ButtonAniScale(){
		iTween.ScaleTo (this.gameObject,iTween.Hash(
			"x",1.2,
			"y",0.8333333f,
			"time",0.2f,
			"easeType","easeInBack",
			"oncomplete","ButtonSceleReset"
			));
	}
	private void ButtonSceleReset(){
		iTween.ScaleTo (this.gameObject,iTween.Hash(
			"x",1,
			"y",1,
			"time",0.6f,
			"easeType","easeOutElastic",
			"onupdate","ScaleReset",
			"onupdatetarget",this.gameObject,
			"oncomplete","startloop"
		));
	}

	public void PlayerMoveAni(float y){
		iTween.MoveTo (gameObject,iTween.Hash(
			"y",y,
			"time",0.6f,
			"easeType","easeOutElastic",
			"oncomplete","ThisCallBack"
			));
	}

	//过渡型的上下跳越
	public void PlayerMoveDown(){
		// One-second drop in which PlayerChange moves local y from 50 to 25 while the squash
		// swaps; PlayerMoveUp then runs the same curve back.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",0,
			"to",1,
			"time",1f,
			"easeType","easeInOutSine",
			"onupdate","PlayerChange",
			"onupdatetarget",this.gameObject,
			"oncomplete","PlayerMoveUp"
		));
		StartCoroutine (WaitMove());
	}
	IEnumerator WaitMove(){
		yield return new WaitForSeconds (0.45f);
		TaskMapPanel panel = GameObject.Find ("GameLogic").GetComponent<TaskMapPanel> ();
		GameObject button = panel.GetNeedButton (UIUserDatasMgr.getMaxStageLevel ());
	}
	private void PlayerChange(float t){
		float posy = Mathf.Lerp(50, 25, t);
		// 1.0204082 is 1/0.98, so the product of the two scales is 1 at both ends: t 0 gives
		// (0.98, 1.0204082) at y 50, and t 1 swaps them at y 25.
		float scaleX = Mathf.Lerp(0.98f, 1.0204082f, t);
		float scaleY = Mathf.Lerp(1.0204082f, 0.98f, t);
		this.transform.localScale = new Vector3 (scaleX,scaleY,1);
		Vector3 pos = this.transform.localPosition;
		this.transform.localPosition = new Vector3 (pos.x,posy,pos.z);
	}

	private void PlayerMoveUp(){
		Invoke ("MoveUp",0.01f);
	}

	private void MoveUp(){
		// Runs t back from 1 to 0 with no oncomplete, so the chain stops here and callBackNoKey is
		// not called.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",1,
			"to",0,
			"time",1f,
			"easeType","easeInOutSine",
			"onupdate","PlayerChange",
			"onupdatetarget",this.gameObject
		));
	}


	//跳动效果
	public void PlayerJumpAni(){
		fromY = 50;
		toY = 95;
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",0,
			"to",1,
			"time",0.1f,
			"easeType","easeInOutSine",
			"onupdate","PlayerJumpChange",
			"onupdatetarget",this.gameObject,
			"oncomplete","PlayerJumpUp"
		));
	}
	private void PlayerJumpChange(float t){
		float scaleX = Mathf.Lerp(1.0204082f, 0.98f, t);
		float scaleY = Mathf.Lerp(0.98f, 1.0204082f, t);
		this.transform.localScale = new Vector3 (scaleX,scaleY,1);
		float posY = Mathf.Lerp(fromY, toY, t);
		Vector3 pos = this.transform.localPosition;
		this.transform.localPosition = new Vector3 (pos.x,posY,pos.z);
	}
	private void PlayerJumpUp(){
		// Raising fromY to 80 before running t from 1 back to 0 lands the object at 80, not 50, so
		// it ends 30 above where the jump began.
		fromY+=30;
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from",1,
			"to",0,
			"time",0.1f,
			"easeType","easeInOutSine",
			"onupdate","PlayerJumpChange",
			"onupdatetarget",this.gameObject
		));
	}

	//星星飞行
	public void StarFlyAni(int i,int times){
		// Stage one shrinks to half size and moves to the chosen x at y 0, delayed 0.08 s per
		// index so stars leave in turn; index 2 waits 0.16 s, and an index outside 0..2 throws on
		// the array lookup.
		initPos = this.transform.localPosition;
		num = i;
		index = times;
		iTween.ScaleTo (this.gameObject, iTween.Hash(
			"x",0.5f,
			"y",0.5f,
			"delay",0.08*index,
			"time",0.7f,
			"easeType","easeInBack"
			));
		iTween.MoveTo (this.gameObject, iTween.Hash(
			"x",GetFlyPos((PosNum)num)[index],
			"y",0,
			"delay",0.08*index,
			"islocal",true,
			"time",0.7f,
			"easeType","easeInBack",
			"oncomplete","MoveOverCall"
			));
	}

	private void MoveOverCall(){
		StartCoroutine (SceondMove());
	}
	IEnumerator SceondMove(){
		yield  return new WaitForSeconds(0.5f);
		// After 0.5 s the star is reparented under the TaskCollectCrowns(Clone) object and keeps
		// its world position; if that path is absent, parent is null and the next line throws.
		GameObject parent = GameObject.Find ("Canvas/BasicTaskPanel/TaskCollectCrowns(Clone)");
		this.transform.SetParent (parent.transform,true);
		Vector3 pos = parent.transform.Find ("icon").localPosition;
		iTween.MoveTo (this.gameObject, iTween.Hash(
			"x",pos.x,
			"y",pos.y,
			"islocal",true,
			"delay",0.05*index,
			"time",0.7f,
			"easeType","easeInBack",
			"oncomplete","DisStar"
		));

		iTween.ScaleTo (this.gameObject, iTween.Hash(
			"x",0.1f,
			"y",0.1f,
			"delay",0.08*index,
			"time",0.7f,
			"easeType","easeInBack"
		));
	}
	private void DisStar(){
		if(callBackNoKey!=null)
			callBackNoKey();
		Destroy(this.gameObject);
	}
}
#endregion
