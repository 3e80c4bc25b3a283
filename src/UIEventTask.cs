/*
 * Task type whose only override reports the type string EventTask.
 */
using UnityEngine;

public class UIEventTask : UITask
{
    public UIEventTask()
    {

    }

    // UITask
    public override string taskType
    {
        get
        {
            return "EventTask";
        }
    }
}
