/*
 * Single reward reveal. Start picks the box skeleton by index and fills in the prop's icon and
 * amount, then StartAni plays the box's entry animation after 0.1 seconds. When that animation
 * fires its "out" event, the icon and text rise and fade in, and when that tween ends the confirm
 * button scales in. SureButton stores the reward, flies a life icon to the top and closes after
 * 0.3 seconds. Closing runs callback and closes any open InfinityLifeIntroductionPanel.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class GetAwadPanel : MonoBehaviour
{
  public CloseCallBack callback;
  public BrProp prop;
  public GameObject sureButton;
  public int index;
  public GameObject boxSpine;
  public GameObject awadImage;
  public GameObject awadText;
  public SkeletonDataAsset[] spineAsset;
  private Vector3 awadStartPos;

  private void Start()
  {
    this.Invoke("StartAni", 0.1f);
    // index selects the skeleton from spineAsset and must be a valid index into that array.
    this.boxSpine.GetComponent<SkeletonGraphic>().skeletonDataAsset = this.spineAsset[this.index];
    this.boxSpine.GetComponent<SkeletonGraphic>().Initialize(true);
    this.awadImage.GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(this.prop.propId);
    // The amount is shown with a "min" suffix, so a propNum of 30 reads "30min".
    this.awadText.GetComponent<Text>().text = this.prop.propNum.ToString() + "min";
  }

  private void Update()
  {
  }

  private void StartAni()
  {
    Spine.AnimationState animationState = this.boxSpine.GetComponent<SkeletonGraphic>().AnimationState;
    animationState.ClearTracks();
    animationState.SetAnimation(0, "animation_in", false);
    this.boxSpine.GetComponent<SkeletonGraphic>().timeScale = 1f;
    // AniEvent reacts only to the event named "out"; it ignores all other events.
    animationState.Event += new Spine.AnimationState.TrackEntryEventDelegate(this.AniEvent);
  }

  private void AniEvent(TrackEntry trackIndex, Spine.Event e)
  {
    if (!(e.data.name == "out"))
      return;
    // Stored so that every ImageChange step is measured from the same starting point.
    this.awadStartPos = this.awadImage.transform.localPosition;
    iTween.ValueTo(this.gameObject, iTween.Hash((object) "from", (object) 0, (object) "to", (object) 1, (object) "onupdatetarget", (object) this.gameObject, (object) "onupdate", (object) "ImageChange", (object) "easeType", (object) "easeOutSine", (object) "time", (object) 0.2f, (object) "oncomplete", (object) "ShowButton"));
  }

  private void ImageChange(float t)
  {
    // Places the image relative to the local position it had when the reveal started.
    Vector3 position = this.awadStartPos;
    // Example: at t = 0.5 the image sits 20 units above its start, and the image, text and outline
    // are at half alpha.
    this.awadImage.transform.localPosition = new Vector3(position.x, Mathf.Lerp(position.y, position.y + 40f, t), position.z);
    float num = Mathf.Lerp(0.0f, 1f, t);
    Color color1 = this.awadImage.transform.GetComponent<Image>().color;
    Color color2 = this.awadText.transform.GetComponent<Text>().color;
    Color effectColor = this.awadText.transform.GetComponent<Outline>().effectColor;
    this.awadImage.transform.GetComponent<Image>().color = new Color(color1.r, color1.g, color1.b, t);
    this.awadText.transform.GetComponent<Text>().color = new Color(color2.r, color2.g, color2.b, t);
    this.awadText.transform.GetComponent<Outline>().effectColor = new Color(effectColor.r, effectColor.g, effectColor.b, t);
  }

  private void ShowButton()
  {
    iTween.ValueTo(this.gameObject, iTween.Hash((object) "from", (object) 0, (object) "to", (object) 1, (object) "onupdatetarget", (object) this.gameObject, (object) "onupdate", (object) "ButtonChange", (object) "easeType", (object) "linear", (object) "time", (object) 0.4f));
  }

  private void ButtonChange(float t)
  {
    this.sureButton.transform.localScale = new Vector3(t, t, t);
  }

  public void SureButton()
  {
    // A pending close means the reward was already taken, so extra taps cannot store it twice.
    if (this.IsInvoking("ClosePanel"))
      return;
    SaUiRewardMgr.Current.SaveLocalRewardProp(this.prop, false);
    UITaskCollectCrowns.SetCrownBonusIsCollect();
    SaUIMgr.Current.ShowGetLifeFlyLifeIconToTop(this.awadImage.transform.position, new Vector3(-2.6f, 4.3f, 90f));
    this.Invoke("ClosePanel", 0.3f);
  }

  private void ClosePanel()
  {
    if (this.callback != null)
      this.callback();
    if ((Object) CRScaleCanvas.Canvas.Find("InfinityLifeIntroductionPanel(Clone)") != (Object) null)
      CRScaleCanvas.Canvas.Find("InfinityLifeIntroductionPanel(Clone)").GetComponent<InfinityLifeIntroductionPanel>().ClosePanel();
    Object.Destroy((Object) this.gameObject);
  }
}
