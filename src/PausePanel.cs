/*
 * Pause dialog with resume, restart, end-game and close buttons. Each handler plays a sound,
 * starts the closing animation and then invokes its callback if one is set. Close behaves like
 * resume but plays the close sound.
 */
using UnityEngine;

public class PausePanel : SaDialog
{
    public GameObject bgObj;
    public ResumeCallback resumeCallback;
    public RestartCallback restartCallback;
    public EndGameCallback endGameCallback;

	/// <summary>
	/// Plays the pop sound after SaDialog's own Start has run. The new modifier hides the base
	/// Start instead of overriding it.
	/// </summary>
	protected new void Start()
	{
		base.Start();
		SaSFX.Current.PlayDialogPop();
	}

    public void ResumeClick()
    {
        SaSFX.Current.PlayButtonSound();
        ClosePanel();
        if (resumeCallback != null)
        {
            resumeCallback();
        }
    }

    public void RestartClick()
    {
        SaSFX.Current.PlayButtonSound();
        ClosePanel();
        if (restartCallback != null)
        {
            restartCallback();
        }
    }

    public void EndGameClick()
    {
        SaSFX.Current.PlayButtonSound();
        ClosePanel();
        if (endGameCallback != null)
        {
            endGameCallback();
        }
    }

    public void Close()
    {
        SaSFX.Current.PlayButtonClose();
        ClosePanel();

        if (resumeCallback != null)
        {
            resumeCallback();
        }
    }

    /// <summary>
    /// Destroying the panel is left to closeObj through finishCall, so each callback runs after the
    /// exit animation has started.
    /// </summary>
    private void ClosePanel()
    {
        BgAnimation bgAni = bgObj.GetComponent("BgAnimation") as BgAnimation;
        bgAni.finishCall = closeObj;
        bgAni.PalyEixtAnimation();
    }

    private void closeObj()
    {
        Destroy(gameObject);
    }
}
