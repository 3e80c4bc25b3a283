/*
 * Plays the race win-icon Spine animation from the public UI asset bundle once at 1.5x speed. When
 * it completes, it runs closeCallBack and destroys itself.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using Spine;


public class WinningStreakRaceAnimation : MonoBehaviour {

    public CloseCallBack closeCallBack;
    public SkeletonGraphic animation;

    private void Start() {
		SkeletonDataAsset sk = SaResourcesLoader.GetInstance().LoadAsset<SkeletonDataAsset>(SaConst.kAssetBundlePublicUI, "ui_winicon_SkeletonData");
        animation.skeletonDataAsset = sk;
        animation.timeScale = 1.5f;
        animation.Initialize(true);
        animation.AnimationState.SetAnimation(0, "animation", false);
        // Complete fires when the single non-looping playthrough on track 0 ends.
        animation.AnimationState.Complete += OnExitAnimationFinish;
    }

    private void OnExitAnimationFinish(TrackEntry trackEntry){
        if (closeCallBack != null) {
            closeCallBack();
        }
        Destroy(gameObject);
    }

}
