using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays the pet's sounds on spine frame events: the Sound table maps an animation and event name
/// to a clip name. InitAniState hooks the current animation state, so it is called again after
/// the skeleton is rebuilt.
/// </summary>
public class PetAniSound : MonoBehaviour
{
    public void InitAniState()
    {
        GetComponent<SkeletonGraphic>().AnimationState.Event += OnAniEvent;
    }

    void OnAniEvent(TrackEntry trackEntry, Spine.Event e)
    {
        List<PetAniInfo> sounds = UIDatasMgr.GetInstance().GetAllAniSound();
        for (int i = 0; i != sounds.Count; i++)
        {
            if (sounds[i].animationName == trackEntry.Animation.Name && sounds[i].frameEvent == e.Data.Name)
            {
                SaSFX.Current.PlaySound(sounds[i].music);
            }
        }
    }
}
