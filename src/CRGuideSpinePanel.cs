using UnityEngine;

/// <summary>
/// Tutorial page of a new element: its spine (a SkeletonGraphic) plays the animation named after
/// guideType. The close button calls OnClose, which dismisses the page; delegateDismiss then runs
/// the next tutorial step.
/// </summary>
public class CRGuideSpinePanel : DG.UIDialog
{
    public GameObject spine;
    [HideInInspector]
    public GuideType guideType;

    protected override void Start()
    {
        base.Start();
        if (spine != null)
        {
            Component comp = spine.GetComponent("SkeletonGraphic");
            BridgeMgr.Instance.SpineBridgeImp.SG_SetAnimation(comp, 0, guideType.ToString(), true);
        }
    }

    public void OnClose()
    {
        BridgeMgr.Instance.UIBridgeImp.PlaySound(null);
        Dismiss("close");
    }
}
