/*
 * Reward box sequence. Start builds a fixed layout of target points for posListCount and creates
 * one box prefab instance per point, starting at showPos and handed its point through BoxFlyAni.
 * When the last box's fly-end callback fires, StartOpen scales in the confirm button and plays the
 * open animation on every child of BoxPanel, one after another. ClosePanel destroys the whole
 * panel.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class GetAwadBoxPanel : MonoBehaviour
{
  public Vector3 showPos;
  public int posListCount;
  public int buttonId;
  public GameObject prefabBox;
  private List<Vector3> posList;
  private float waitTime;
  public GameObject BoxPanel;
  public GameObject sureButton;
  private int boxIndex;

  private void Start()
  {
    this.GetListByCount();
    // The layout is empty for counts other than 1, 2, 3 and 6; then no box is created and
    // StartOpen never runs.
    for (int index = 0; index != this.posList.Count; ++index)
      this.CreatBoxFly(index);
  }

  private void CreatBoxFly(int index)
  {
    GameObject gameObject = Object.Instantiate<GameObject>(this.prefabBox);
    gameObject.transform.SetParent(this.BoxPanel.transform, false);
    gameObject.transform.position = this.showPos;
    // Boxes start at 0.26 scale at showPos in world space.
    gameObject.transform.localScale = new Vector3(0.26f, 0.26f, 0.26f);
    gameObject.GetComponent<ToolMove>().BoxFlyAni(this.posList[index]);
    // Only the last box gets the callback, so opening starts once, after the final box's flight.
    if (index != this.posList.Count - 1)
      return;
    gameObject.GetComponent<ToolMove>().flyEndCall = new ToolFlyEndCallBack(this.StartOpen);
  }

  private void GetListByCount()
  {
    this.posList = new List<Vector3>();
    if (this.posListCount == 1)
    {
      Vector3 vector3 = new Vector3(0.0f, 0.0f, 0.0f);
      this.posList.Add(vector3);
    }
    else if (this.posListCount == 2)
    {
      Vector3 vector3_1 = new Vector3(-200f, 0.0f, 0.0f);
      Vector3 vector3_2 = new Vector3(200f, 0.0f, 0.0f);
      this.posList.Add(vector3_1);
      this.posList.Add(vector3_2);
    }
    else if (this.posListCount == 3)
    {
      Vector3 vector3_1 = new Vector3(-200f, 0.0f, 0.0f);
      Vector3 vector3_2 = new Vector3(0.0f, 0.0f, 0.0f);
      Vector3 vector3_3 = new Vector3(200f, 0.0f, 0.0f);
      this.posList.Add(vector3_1);
      this.posList.Add(vector3_2);
      this.posList.Add(vector3_3);
    }
    else
    {
      // Six boxes form two rows of three, spaced 200 apart horizontally at y 100 and y -100.
      if (this.posListCount != 6)
        return;
      Vector3 vector3_1 = new Vector3(-200f, 100f, 0.0f);
      Vector3 vector3_2 = new Vector3(0.0f, 100f, 0.0f);
      Vector3 vector3_3 = new Vector3(200f, 100f, 0.0f);
      Vector3 vector3_4 = new Vector3(-200f, -100f, 0.0f);
      Vector3 vector3_5 = new Vector3(0.0f, -100f, 0.0f);
      Vector3 vector3_6 = new Vector3(200f, -100f, 0.0f);
      this.posList.Add(vector3_1);
      this.posList.Add(vector3_2);
      this.posList.Add(vector3_3);
      this.posList.Add(vector3_4);
      this.posList.Add(vector3_5);
      this.posList.Add(vector3_6);
    }
  }

  private void Update()
  {
  }

  private void StartOpen()
  {
    this.ShowButton();
    if (this.BoxPanel.transform.childCount == 0)
      return;
    this.boxIndex = 0;
    // Each scheduled call opens the child at boxIndex and then advances it. For example, three
    // children open at 0, 0.1 and 0.2 seconds, in child order.
    for (int index = 0; index != this.BoxPanel.transform.childCount; ++index)
      this.Invoke("OpenBoxAni", (float) index * 0.1f);
  }

  private void OpenBoxAni()
  {
    this.BoxPanel.transform.GetChild(this.boxIndex).GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation_open_normal", false);
    ++this.boxIndex;
  }

  private void ShowButton()
  {
    // Scales the confirm button from 0 to full size over 0.3 seconds through ButtonChange.
    iTween.ValueTo(this.gameObject, iTween.Hash((object) "from", (object) 0, (object) "to", (object) 1, (object) "onupdatetarget", (object) this.gameObject, (object) "onupdate", (object) "ButtonChange", (object) "easeType", (object) "linear", (object) "time", (object) 0.3f));
  }

  private void ButtonChange(float t)
  {
    this.sureButton.transform.localScale = new Vector3(t, t, t);
  }

  public void ClosePanel()
  {
    Object.Destroy((Object) this.gameObject);
  }
}
