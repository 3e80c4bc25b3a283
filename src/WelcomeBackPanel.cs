/*
 * Shows a welcome-back reward box. Start loads the box skeleton and material from the map UI
 * bundle, queues the box's opening animation paused, and drops the background in with a bounce.
 * When the drop finishes, the box animation starts; its "showReward" event reveals the reward
 * panel and the claim button. When the opening animation completes, a looping idle animation takes
 * over. InitPanel supplies the reward that is shown and later handed to welcomeBackReward on
 * claim. Both claim and close play the exit animation before Dismiss.
 */
using DG;
using I2.Loc;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class WelcomeBackPanel : SaDialog 
{
	public GameObject bgImageObj;
	public GameObject middlePanelObj;
	public GameObject rewardImageObj;
	public Text rewardNumberText;
	public GameObject RewardPanelObj;
	public GameObject ClaimRewardObj;
	public SkeletonGraphic SpineObj;
	public GameObject boxObj;

	
	private Spine.AnimationState box_state;

	private SaReward gameRewardObj;

	protected void Start ()
	{
        base.Start();

        SaUIMgr.Current.PlayPoPSound();

		SkeletonDataAsset box_sda = SaResourcesLoader.GetInstance().LoadAsset<SkeletonDataAsset>( SaConst.kAssetBundleMapUI, "ui_box_SkeletonData" );
        boxObj.GetComponent<SkeletonGraphic>().skeletonDataAsset = box_sda;
        Material box_material = SaResourcesLoader.GetInstance().LoadAsset<Material>( SaConst.kAssetBundleMapUI, "ui_box_Material" );
        boxObj.GetComponent<SkeletonGraphic>().material = box_material;
		// The material's shader is replaced before Initialize, so the skeleton renders with
		// premultiplied alpha.
		box_material.shader = Shader.Find( "Spine/SkeletonGraphic (Premultiply Alpha)" );
        boxObj.GetComponent<SkeletonGraphic>().Initialize( true );

		box_state = SpineObj.AnimationState;
		box_state.SetAnimation(0, "animation_out", false );
		// Holds the box on its first frame until ThisCallBack restores normal speed after the
		// background drop.
		box_state.TimeScale = 0f;
		box_state.Event += shakeCallBack; 
		box_state.Complete += afterAnimation;

        playBgAnimation();
	}
	
	protected void OnEnable() {
        base.OnEnable();

        
    }

	protected void OnDestroy()
	{
		base.OnDestroy();

		// Stops the activity indicator whenever this panel is destroyed.
		SaUI.StopActivityIndicator();
	}
	
	/**
	 * 初始化界面
	 * */
	public void InitPanel (SaReward rewardObj) {
		this.gameRewardObj = rewardObj;
		// Only the first prop is displayed, so rewardObj.props must have at least one entry.
		this.rewardImageObj.transform.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId( rewardObj.props[0].propId );

		if ( BrPropIdExt.IsInfinity(rewardObj.props[0].propId) )
		{
			// Infinity props show propNum divided by 60 along with the unit text; for example, 120
			// shows 2 and 90 shows 1.5. Other props show the raw count without the unit.
			rewardNumberText.GetComponent<Text>().text = (rewardObj.props[0].propNum/60f).ToString();
			RewardPanelObj.transform.Find( "UnitText" ).gameObject.SetActive( true );
		}
		else
		{
			rewardNumberText.GetComponent<Text>().text = rewardObj.props[0].propNum.ToString();
			RewardPanelObj.transform.Find( "UnitText" ).gameObject.SetActive( false );
		}
	}
	
	/**
	 * 播放背景动画
	 * */
	private void playBgAnimation () {
		// Three chained moves make the landing shake: to y 0 over 0.6 s, then to y -30 from 0.6 s,
		// then back to 0 from 1.0 s.
		float middlePanelMoveY = 0f;
		
		iTween.MoveTo (this.bgImageObj, iTween.Hash (
			"y", middlePanelMoveY, 
			"islocal", true,
			"time", 0.6f,
			"easeType", "easeOutBack"
			));

		iTween.MoveTo (this.bgImageObj, iTween.Hash (
			"y", middlePanelMoveY-30,
			"islocal", true,
			"time", 0.2f,
			"easeType", "easeOutBack",
			"delay", 0.6f
			));

        // When this last move ends it calls ThisCallBack by name on this object, so that method
        // name must stay.
        iTween.MoveTo (this.bgImageObj, iTween.Hash (
			"y", middlePanelMoveY,
			"islocal", true,
			"time", 0.2f,
			"easeType", "easeOutBack",
			"delay", 1f,
			"oncompletetarget", this.gameObject, 
			"oncomplete", "ThisCallBack"
			));
	}

	private void ThisCallBack()
	{
		box_state.TimeScale = 1;
	}

	//动画抖动结束后显示内容
	private void shakeCallBack(Spine.TrackEntry trackEntry, Spine.Event e) {

		if ("showReward" == e.Data.Name)
		{
			RewardPanelObj.SetActive( true );
			
			// The panel grows to 0.8 scale over 0.3 s, and the claim button appears with it.
			iTween.ScaleTo( RewardPanelObj, iTween.Hash(
				"x",0.8f,
				"y",0.8f,
				"islocal", true,
				"time", 0.3f
				));

			ClaimRewardObj.SetActive( true );
		}
	}

	public void afterAnimation(Spine.TrackEntry trackEntry)
	{
		if (trackEntry.animation.name == "animation_out")
		{
			// Clears track 0 and loops the idle animation on track 1.
			box_state.ClearTracks();
			box_state.SetAnimation(1, "animation_normal", true);
		}
	}

	private void rewardSative()
	{

	}

	//领取奖励
	public void claimRewardCallBack () {
		SaUIMgr.Current.PlayButtonSound();

        // The reward stored by InitPanel is granted before the panel starts closing.
        SaUIMgr.Current.welcomeBackReward( gameRewardObj );

        OnClose();
	}

	//关闭
	public void OnClose()
	{
		SaUIMgr.Current.PlayCloseSound();

		BgAnimation bgPannelPanelAnimation = bgImageObj.GetComponent("BgAnimation") as BgAnimation;
		bgPannelPanelAnimation.finishCall = this.closeObj;
		bgPannelPanelAnimation.PalyEixtAnimation();
    }

	private void closeObj()
	{
		Dismiss( string.Empty );
	}
}
