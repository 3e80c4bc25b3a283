using UnityEngine;

/// <summary>
/// A dwarf hidden under the meadows of a level (kept in CRMgrGame.dwarfList, not in a cell). It
/// covers cells rows x columns from its own cell; once no meadow is left on them it is found
/// (GUtils.CheckDwarf) and flies to its goal.
/// </summary>
public class CRGDwarf : MonoBehaviour
{
    public int rows = 1;
    public int columns = 1;
    public int taskId = 0;
    [HideInInspector]
    public bool isFound = false;

    public int GetTaskId()
    {
        return taskId;
    }
}
