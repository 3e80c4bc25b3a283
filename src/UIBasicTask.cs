/*
 * Task type with no behaviour of its own beyond reporting the type string BasicTask.
 */
using UnityEngine;

public class UIBasicTask : UITask
{
    public UIBasicTask()
    {
        
    }
    
    // UITask
    public override string taskType
    {
        get
        {
            return "BasicTask";
        }
    }
}
