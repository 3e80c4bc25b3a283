using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of toggles acting as tabs. Turning a tab on raises eventTab with its index; setting
/// InitTabIndex selects a tab without raising the event.
/// </summary>
public class UITabs : MonoBehaviour
{
    public delegate void OnTabChanged(int index);

    public Toggle[] tabs;
    public event OnTabChanged eventTab;

    int tabIndex = 0;
    bool silent = false;

    public int TabIndex
    {
        get { return tabIndex; }
    }

    public int InitTabIndex
    {
        set
        {
            silent = true;
            tabIndex = value;
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].isOn = (i == value);
            }
            silent = false;
        }
    }

    void Awake()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            int index = i;
            tabs[i].onValueChanged.AddListener((bool isOn) => OnToggle(index, isOn));
        }
    }

    void OnToggle(int index, bool isOn)
    {
        if (!isOn || silent || index == tabIndex)
        {
            return;
        }
        tabIndex = index;
        if (eventTab != null)
        {
            eventTab(index);
        }
    }
}
