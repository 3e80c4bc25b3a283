using UnityEngine;

/// <summary>
/// A booster button of the game scene (CRMrgGameTask.PropObj). A tap arms the booster when the
/// player holds one (or it is unlimited); otherwise it offers one for coins and arms it once
/// bought. The piece it hits pays for it (CRMgrGame.UseSpadeProcess / UsePropProcess).
/// </summary>
public class CRGamePropButton : MonoBehaviour
{
    public BrPropId propId;

    void Start()
    {
        GUtils.RefreshProp(gameObject, propId);
    }

    public void OnClick()
    {
        if (GUtils.IsPropInfi(propId) || BridgeMgr.Instance.UIBridgeImp.GetGameProps(propId).propNum > 0)
        {
            Arm();
        }
        else
        {
            BridgeMgr.Instance.UIBridgeImp.ShowBuyProp(propId, Arm);
        }
    }

    void Arm()
    {
        GUtils.RefreshProps();
        if (propId == BrPropId.GHammer)
        {
            CRMgrGame.Instance.ClickSpadePropButton();
        }
        else if (propId == BrPropId.GTrain)
        {
            CRMgrGame.Instance.ClickPropBombButton(BombType.Hor);
        }
        else if (propId == BrPropId.GRocket)
        {
            CRMgrGame.Instance.ClickPropBombButton(BombType.Ver);
        }
        else if (propId == BrPropId.GBombArea)
        {
            CRMgrGame.Instance.ClickPropBombButton(BombType.Area);
        }
        else if (propId == BrPropId.GBombColors)
        {
            CRMgrGame.Instance.ClickPropBombButton(BombType.Rainbow);
        }
    }
}
