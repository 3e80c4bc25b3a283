using UnityEngine;

/// <summary>
/// Moves a piece to the seat at (row, column) in a straight line.
/// </summary>
public class GAniMoveTo : GIAnimate
{
    private int row;
    private int column;

    public GAniMoveTo(int row, int column, GameObject gameObject, float time)
    {
        this.row = row;
        this.column = column;
        this.gameObject = gameObject;
        this.time = time;
    }

    public override void execute(GameObject target, string callback)
    {
        Vector3 pos = CRMgrGame.Instance.seats[row][column].position;
        iTween.MoveTo(gameObject, iTween.Hash("position", pos, "time", time, "easeType", "linear", "loopType", "none",
            "oncomplete", callback, "oncompletetarget", target));
    }
}
