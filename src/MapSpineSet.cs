using UnityEngine;
using Spine.Unity;

/// <summary>
/// One pooled map spine placed from a MapSpine record. Spines that do not play are posed on their
/// first frame. The road spines (13, 14, 15) of chapters not reached yet stay hidden at zero
/// scale until the chapter-unlock chain in TaskMapPanel shows them.
/// </summary>
public class MapSpineSet : MonoBehaviour
{
    [HideInInspector]
    public int id;
    [HideInInspector]
    public int spineId;
    [HideInInspector]
    public int spineState;
    [HideInInspector]
    public MapSpine spineInfo;
    [HideInInspector]
    public GameObject tipsText;

    public void SetSpineData(MapSpine info, SkeletonDataAsset skeletonDataAsset, int currentMaxStage, bool isPlay)
    {
        spineInfo = info;
        id = info.id;
        spineId = info.spineId;
        spineState = info.spineState;

        transform.localPosition = new Vector3(info.posX, info.posY, info.posZ);
        transform.localEulerAngles = new Vector3(info.rotationX, info.rotationY, info.rotationZ);

        bool isRoad = spineId == 13 || spineId == 14 || spineId == 15;
        if (isRoad && info.chapterId >= currentMaxStage)
        {
            transform.localScale = Vector3.zero;
        }
        else
        {
            transform.localScale = Vector3.one;
        }

        SkeletonGraphic spine = GetComponent<SkeletonGraphic>();
        spine.skeletonDataAsset = skeletonDataAsset;
        if (!string.IsNullOrEmpty(info.skinName))
        {
            spine.initialSkinName = info.skinName;
        }
        spine.startingLoop = true;
        spine.Initialize(true);
        spine.AnimationState.TimeScale = isPlay ? 1f : 0f;
    }

    /// <summary>
    /// Resets the spine before it goes back to the pool.
    /// </summary>
    public void SpineReload()
    {
        SkeletonGraphic spine = GetComponent<SkeletonGraphic>();
        spine.AnimationState.ClearTracks();
        transform.localScale = Vector3.one;
    }
}
