/// <summary>
/// Element that reports the fixed value 49 as both its task id and its task icon id.
/// </summary>
public class CRGStrawberry : GIElement {

    public override int GetTaskId() {
        return 49;
    }

    public override int GetTaskUiIconId() {
        return GetTaskId();
    }
}
