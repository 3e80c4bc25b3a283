/// <summary>
/// One message of a PQueue. The handler sets handled when it takes the message.
/// </summary>
public struct PQMessage
{
    public int id;
    public int priority;
    public bool handled;

    public PQMessage(int id, int priority)
    {
        this.id = id;
        this.priority = priority;
        this.handled = false;
    }
}
