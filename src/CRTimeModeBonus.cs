using UnityEngine;

/// <summary>
/// "Bonus time" banner of the classic modes. It closes itself after showTime seconds and then
/// reports to delegateDismiss, which fires the bombs left on the board.
/// </summary>
public class CRTimeModeBonus : DG.UIDialog
{
    public float showTime = 1.5f;

    protected override void Start()
    {
        base.Start();
        Invoke("Close", showTime);
    }

    void Close()
    {
        Dismiss("close");
    }
}
