/// <summary>
/// A parameterless callback type, and an interface that receives a selected int index.
/// </summary>
public delegate void ChooseHeadIconFinishCallback();

public interface ChooseHeadIconInterface
{
    void Selected(int index);
}
