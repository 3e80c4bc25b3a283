/*
 * Keeps inspector-filled lookup tables that map task names, or task items, to prefabs and sprites,
 * and shares them through a static instance set in Awake and cleared in OnDestroy. Each lookup
 * scans its array in order and returns the first match, or null when nothing matches. Update also
 * calls the task manager about once per second.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class UITasksData : MonoBehaviour
{

    private static UITasksData instance = null;

    public TaskButtonData[] taskButtons;
    public string[] taskFeaturesName;
    public TaskIconData[] taskIcons;
    public TaskProgressIconData[] taskProgressIcons;
    public CollectBonusFlyData[] collectBonusFly;
    public DetainmentObj[] detainmentObj;

    /// <summary>
    /// Starting at 1 meets the threshold on the first Update, so the manager is called at once.
    /// </summary>
    private float timer = 1f;

    public static UITasksData GetInstance() { return instance; }
    /// <summary>
    /// Each call makes a new copy of the matching prefab.
    /// </summary>
    public GameObject GenTaskButtonByTaskName(string taskName)
    {
        foreach(TaskButtonData taskButton in taskButtons)
        {
            if (taskButton.name == taskName) return Instantiate(taskButton.prefabButton);
        }

        return null;
    }


    public GameObject GenDetainmentObjByTaskName(string taskName)
    {
        foreach (DetainmentObj obj in detainmentObj)
        {
            if (obj.name == taskName) return Instantiate(obj.obj);
        }

        return null;
    }


    public Sprite GetTaskIconByTaskName(string taskName)
    {
        foreach(TaskIconData taskIcon in taskIcons)
        {
            if (taskIcon.name == taskName) return taskIcon.icon;
        }

        return null;

    }

    public Sprite GetTaskProgressIconByTaskItem(UITaskItem taskItem)
    {
        foreach (TaskProgressIconData taskProgressIcon in taskProgressIcons)
        {
            if (taskProgressIcon.item == taskItem) return taskProgressIcon.icon;
        }

        return null;

    }

    public Sprite[] GetcollectBonusFlyByTaskName(string taskName)
    {
        foreach (CollectBonusFlyData bonusFly in collectBonusFly)
        {
            if (bonusFly.name == taskName) return bonusFly.icon;
        }

        return null;

    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= 1f)
        {
            // Resetting to zero drops the overshoot, so a long frame gives only one call and later
            // calls drift slightly late.
            timer = 0f;
            UITasksMgr.GetInstance().OnUpdateTime();
        }
    }
}
