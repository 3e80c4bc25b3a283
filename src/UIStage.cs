/// <summary>
/// Stage record: an id, an integer levels value and a pet id.
/// </summary>
public class UIStage
{
    public int id;

    public int levels;

    public int petId;
}
