using UnityEngine;

/// <summary>
/// Base of every table cell. The table sets index when it shows the cell; identifier picks the
/// reuse pool for tables with several cell kinds.
/// </summary>
public class UITableViewCell : MonoBehaviour
{
    [HideInInspector]
    public string identifier;
    [HideInInspector]
    public int index = -1;

    RectTransform rc;

    public RectTransform rcTransform
    {
        get
        {
            if (rc == null)
            {
                rc = GetComponent<RectTransform>();
            }
            return rc;
        }
    }
}
