/*
 * Adapts Spine animation calls on Unity components. SG_ methods cast the component to
 * SkeletonGraphic and SA_ methods to SkeletonAnimation, then forward skin, animation, track and
 * completion calls. Event callbacks pass through one shared handler, SG_Event. It finds the
 * registered delegate by looking for the component whose track 0 is playing the entry that raised
 * the event. A lazily created singleton owns the component-to-delegate map.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class BridgeSpineImp : IBridgeSpine {

  private static BridgeSpineImp instance;
  /// <summary>
  /// Holds one event delegate per component; registering the same component again replaces the
  /// earlier delegate.
  /// </summary>
  private Dictionary<Component, SpineEventDelegate> eventDict = new Dictionary<Component, SpineEventDelegate> ();
  public static BridgeSpineImp Instance {
    get {
      if (instance == null) {
        instance = new BridgeSpineImp ();
      }
      return instance;
    }
  }

  /// <summary>
  /// The cast uses as, so a component of another type becomes null and the call throws a
  /// NullReferenceException.
  /// </summary>
  public void SG_SetSkin (Component comp, string skinName) {
    (comp as SkeletonGraphic).Skeleton.SetSkin (skinName);
  }
  public void SG_SetAnimation (Component comp, int trackIndex, string animationName, bool loop) {
    (comp as SkeletonGraphic).AnimationState.SetAnimation (trackIndex, animationName, loop);
  }
  public void SG_AddAnimation (Component comp, int trackIndex, string animationName, bool loop, float delay) {
    (comp as SkeletonGraphic).AnimationState.AddAnimation (trackIndex, animationName, loop, delay);
  }
  /// <summary>
  /// Spine's GetCurrent returns null for an empty track, so the track must have an animation
  /// playing.
  /// </summary>
  public string SG_GetAnimName (Component comp, int trackIndex) {
    return (comp as SkeletonGraphic).AnimationState.GetCurrent (trackIndex).Animation.Name;
  }
  /// <summary>
  /// Each call adds another SG_Event subscription to the component's state, while the map keeps
  /// only the latest delegate.
  /// </summary>
  public void SG_AddEvent (Component comp, SpineEventDelegate evt) {
    (comp as SkeletonGraphic).AnimationState.Event += new Spine.AnimationState.TrackEntryEventDelegate (SG_Event);
    eventDict [comp] = evt;
  }

  /// <summary>
  /// Only track 0 is compared, so an event raised from another track matches no component and
  /// reaches no delegate. The loop stops at the first match.
  /// </summary>
  public void SG_Event (TrackEntry entry, Spine.Event e) {
    foreach (var item in eventDict.Keys) {
      if ((item as SkeletonGraphic).AnimationState.GetCurrent (0) == entry) {
        SpineEventDelegate evt = eventDict [item];
        evt (item, e.Data.Name);
        break;
      }
    }
  }

  /// <summary>
  /// The handler ignores the finished entry and passes the captured component instead. It fires for
  /// completions on every track, and handlers added by repeated calls all stay subscribed.
  /// </summary>
  public void SG_AddComplete (Component comp, SpineCompleteDelegate complete) {
    (comp as SkeletonGraphic).AnimationState.Complete += delegate (TrackEntry obj) {
      complete (comp);

    };
  }

  public void SA_SetSkin (Component comp, string skinName) {
    (comp as SkeletonAnimation).skeleton.SetSkin (skinName);
  }

  public void SA_SetAnimation (Component comp, int trackIndex, string animationName, bool loop) {
    (comp as SkeletonAnimation).state.SetAnimation (trackIndex, animationName, loop);
  }

  public void SA_AddAnimation (Component comp, int trackIndex, string animationName, bool loop, float delay) {
    (comp as SkeletonAnimation).state.AddAnimation (trackIndex, animationName, loop, delay);
  }

  public void SA_ClearTracks (Component comp) {
    (comp as SkeletonAnimation).state.ClearTracks ();
  }

  public void SA_SetToSetupPose (Component comp) {
    (comp as SkeletonAnimation).skeleton.SetToSetupPose ();
  }
  /// <summary>
  /// Same completion forwarding as SG_AddComplete, for SkeletonAnimation components.
  /// </summary>
  public void SA_AddComplete (Component comp, SpineCompleteDelegate complete) {
    (comp as SkeletonAnimation).state.Complete += delegate (TrackEntry obj) {
      complete (comp);
    };
  }
}
