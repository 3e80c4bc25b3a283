/*
 * Plays the motorbike winning-streak Spine animation from the daily task asset bundle once at 1.5x
 * speed. When it completes, it runs closeCallBack and destroys itself.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using Spine;

public class WinningStreakMotorbikeAnimation : MonoBehaviour {

    public CloseCallBack closeCallBack;
    public SkeletonGraphic animation;

    private void Start() {
        SkeletonDataAsset sk = SaResourcesLoader.GetInstance().LoadAsset<SkeletonDataAsset>(SaConst.kAssetBundleDailyTask, "ui_liansheng_panda_SkeletonData");
        animation.skeletonDataAsset = sk;
        animation.timeScale = 1.5f;
        animation.Initialize(true);
        animation.AnimationState.SetAnimation(0, "animation", false);
        // Complete fires when the non-looping track on 0 reaches its end, so the object lives
        // exactly one playthrough.
        animation.AnimationState.Complete += OnExitAnimationFinish;
    }

    private void OnExitAnimationFinish(TrackEntry trackEntry){
        if (closeCallBack != null) {
            closeCallBack();
        }
        Destroy(gameObject);
    }

}
