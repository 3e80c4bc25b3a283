using UnityEngine;

/// <summary>
/// A coloured candy held by a candy flower (CRGFlower, spawn type BasicCandy or ColorCandy); it is
/// released when a piece of colorIndex breaks next to the flower.
/// </summary>
public class CRGCandy : GIElement
{
    public int colorIndex = 0;
    public int taskId = 0;

    public override int GetTaskId()
    {
        return taskId;
    }
}
