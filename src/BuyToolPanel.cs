/*
 * Dialog for buying one tool with coins. A caller first passes the tool's numeric id to SetDataId,
 * which fills in the icon, the price and the looping preview animation. Buy then either spends the
 * coins, stores one unit of the tool, notifies buyCallBack and records the purchase, or opens the
 * in-app purchase page when coins fall short. A successful purchase also sends a flying icon
 * toward the tool's in-game slot. Close plays the background exit animation and destroys the panel
 * only when that animation finishes.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class BuyToolPanel : SaDialog
{
  public BrVoidCallBack buyCallBack;
  public Image toolIcon;
  public Text priceText;
  public GameObject animationObj;
  public GameObject bgObj;
  private int coinNum;
  private BrPropId toolId;
  public GameObject toolPrefab;
  private GameObject targetObject;
  public SaStaIapPageId pageId;

  protected void Start()
  {
    base.Start();
    SaSFX.Current.PlayDialogPop();
  }

  public void SetDataId(int id)
  {
    this.toolId = (BrPropId) id;
    this.toolIcon.sprite = GetStageData.GetToolSpriteByPropId(this.toolId);
    // The price list is indexed by the raw id, so the id must be a valid index into it.
    this.coinNum = SaGameConfig.GetItemsPrice()[id];
    this.priceText.text = this.coinNum.ToString() + string.Empty;
    string name = string.Empty;
    // Only the five listed tools get an animation name; any other id leaves the name empty.
    switch (this.toolId)
    {
      case BrPropId.GHammer:
        name = "T1";
        break;
      case BrPropId.GTrain:
        name = "T2";
        break;
      case BrPropId.GRocket:
        name = "T3";
        break;
      case BrPropId.GBombColors:
        name = "T4";
        break;
      case BrPropId.GBombArea:
        name = "T5";
        break;
    }
    SkeletonDataAsset skeletonDataAsset = SaResourcesLoader.GetInstance().LoadAsset<SkeletonDataAsset>(SaConst.kAssetBundlePublicUI, "skeleton_SkeletonData");
    this.animationObj.GetComponent<SkeletonGraphic>().skeletonDataAsset = skeletonDataAsset;
    this.animationObj.GetComponent<SkeletonGraphic>().Initialize(true);
    this.animationObj.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, name, true);
  }

  public void Buy()
  {
    SaSFX.Current.PlayButtonSound();
    // Example: with 500 coins and a price of 300, the balance becomes 200 and one tool is stored.
    if (UIUserDatasMgr.GetInstance().Coins >= this.coinNum)
    {
      SaSFX.Current.PlaySpendCoinsSound();
      this.flyToolAnimation();
      UIUserDatasMgr.SetCoin(UIUserDatasMgr.GetInstance().Coins - this.coinNum, true, true);
      BrProp brProp = new BrProp();
      brProp.propId = this.toolId;
      brProp.propNum = 1;
      SaUiRewardMgr.Current.SaveLocalRewardProp(brProp, false);
      if (this.buyCallBack != null)
        this.buyCallBack();
      SaStaRecord.OnBuyProp(this.coinNum, brProp.propId, DGSta.IapType.Coins, this.pageId, UIUserDatasMgr.GetCurrentStageLevel());
    }
    else
      SaUIMgr.Current.showIAPPanel(this.pageId);
  }

  private void flyToolAnimation()
  {
    this.targetObject = BridgeMgr.Instance.GameBridgeImp.GetPropGO(this.toolId);
    GameObject gameObject1 = CRScaleCanvas.Canvas.gameObject;
    GameObject gameObject2 = Object.Instantiate<GameObject>(this.toolPrefab);
    gameObject2.transform.SetParent(gameObject1.transform, false);
    ToolMove component1 = gameObject2.GetComponent<ToolMove>();
    component1.toolIconIndex = this.toolId;
    // The target is reparented under the canvas with its world position kept, its local position
    // is read, and its old parent is restored. This turns the target's place into canvas space for
    // the flight end point.
    GameObject gameObject3 = this.targetObject.transform.parent.gameObject;
    this.targetObject.transform.SetParent(gameObject1.transform, true);
    Vector3 localPosition = this.targetObject.transform.localPosition;
    this.targetObject.transform.SetParent(gameObject3.transform, true);
    this.targetObject.transform.SetAsFirstSibling();
    component1.p0 = gameObject2.transform.localPosition;
    component1.p3 = new Vector3(localPosition.x, localPosition.y, localPosition.z);
    // The two middle points bend the path: p1 sits 200 left of and 200 above the start, and p2
    // sits 100 left of the end. For example, a start of (0,0,0) gives p1 = (-200,200,0).
    component1.p1 = new Vector3(component1.p0.x - 200f, component1.p0.y + 200f, 0.0f);
    component1.p2 = new Vector3(component1.p3.x - 100f, component1.p3.y, 0.0f);
    component1.flyEndCall = new ToolFlyEndCallBack(this.ToolFlyOver);
    component1.ToolFlyAni();
  }

  private void ToolFlyOver()
  {
  }

  public void Close()
  {
    SaSFX.Current.PlayButtonClose();
    BgAnimation component = this.bgObj.GetComponent<BgAnimation>();
    component.enterAnimationType = 0;
    component.finishCall = new AnimationFinish(this.closeObj);
    // closeObj runs as the exit animation's finish callback, so the panel stays until the
    // animation ends.
    component.PalyEixtAnimation();
  }

  private void closeObj()
  {
    Object.Destroy((Object) this.gameObject);
  }
}
