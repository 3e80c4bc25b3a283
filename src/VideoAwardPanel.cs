using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel after a loss. On exit it calls either the give-up or the play-on callback.
/// </summary>
public class VideoAwardPanel : MonoBehaviour
{
    private bool isSelectQuit;


    public Callback failedGiveupCallback;
    public Callback failedPlayOnCallback;

    void Start()
    {
        
    }

    void Update()
    {

    }

	public void Close()
    {
		isSelectQuit = true;
		BgAnimation bgAnimation = (BgAnimation)transform.Find("Bg").GetComponent("BgAnimation");
		bgAnimation.finishCall = new AnimationFinish(OnExitFinished);
		bgAnimation.PalyEixtAnimation();
    }

    /// <summary>
    /// isSelectQuit is set by Close and cleared by Claim, so Close runs the give-up callback and
    /// Claim runs the play-on callback.
    /// </summary>
    void OnExitFinished()
    {
        if (isSelectQuit)
        {
            if (null != failedGiveupCallback)
            {
                failedGiveupCallback();
            }
        }
        else//is select play over
        {
            if (null != failedPlayOnCallback)
            {
                failedPlayOnCallback();
            }
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Claim only closes the panel. The play-on callback runs once the exit animation finishes.
    /// </summary>
    public void Claim()
    {
        Close();
        isSelectQuit = false;
    }

    public delegate void Callback();
}
