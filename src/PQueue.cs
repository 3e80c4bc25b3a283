using System.Collections.Generic;

/// <summary>
/// Priority queue of PQMessage: DeQueue hands the message with the highest priority to
/// eventMessage. Messages of equal priority leave in the order they were queued.
/// </summary>
public class PQueue
{
    public delegate void OnMessage(PQueue queue, ref PQMessage message);
    public event OnMessage eventMessage;

    private List<PQMessage> messages = new List<PQMessage>();

    public int Count
    {
        get { return messages.Count; }
    }

    public void EnQueue(PQMessage message)
    {
        int index = 0;
        while (index < messages.Count && messages[index].priority >= message.priority)
        {
            index++;
        }
        messages.Insert(index, message);
    }

    /// <summary>
    /// Dispatches messages until one is handled. Returns false when the queue ran empty without a
    /// handled message.
    /// </summary>
    public bool DeQueue()
    {
        while (messages.Count > 0)
        {
            PQMessage message = messages[0];
            messages.RemoveAt(0);
            if (eventMessage != null)
            {
                eventMessage(this, ref message);
            }
            if (message.handled)
            {
                return true;
            }
        }
        return false;
    }
}
