/*
 * Exit confirmation panel that is reachable through the static Current while it exists. OnExitCall
 * quits the application, and OnContinue runs the optional callBack and then destroys the panel.
 */
using UnityEngine;

public class AndroidExitPanel : MonoBehaviour
{
  public CloseCallBack callBack;
  public static AndroidExitPanel Current;

  private void Awake()
  {
    AndroidExitPanel.Current = this;
  }

  private void OnDestroy()
  {
    AndroidExitPanel.Current = (AndroidExitPanel) null;
  }

  private void Start()
  {
  }

  public void OnExitCall()
  {
    Application.Quit();
    Object.Destroy((Object) this.gameObject);
  }

  public void OnContinue()
  {
    if (this.callBack != null)
      this.callBack();
    Object.Destroy((Object) this.gameObject);
  }
}
