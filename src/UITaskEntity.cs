/*
 * Serializable records that pair a name or task item with a prefab, sprite or sprite array, plus a
 * plain holder for one task's progress display.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class TaskButtonData
{
    public string name;
    public GameObject prefabButton;
}

[System.Serializable]
public class TaskFeatureData
{
    public string name;
    public GameObject preFeature;
}

[System.Serializable]
public class TaskIconData
{
    public string name;
    public Sprite icon;
}

[System.Serializable]
public class DetainmentObj
{
    public string name;
    public GameObject obj;
}

[System.Serializable]
public class TaskProgressIconData
{
    public UITaskItem item;
    public Sprite icon;
}

/// <summary>
/// Not serializable; bundles a task's icon, progress icon, their object forms and a count in nums.
/// </summary>
public class UITaskProgress
{
    public Sprite taskIcon;
    public Sprite taskProgressIcon;
    public GameObject taskIconObject;
    public GameObject taskProgressIconObject;
    public int nums;
}

[System.Serializable]
public class CollectBonusFlyData
{
    public string name;
    public Sprite[] icon;
}
