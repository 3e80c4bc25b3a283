using UnityEngine;

/// <summary>
/// On a notched screen the object moves out of the unsafe area: down by the top inset, or up by
/// the bottom inset when isBottom is set.
/// </summary>
public class CRFixIphoneX : MonoBehaviour
{
    public bool isBottom;

    void Awake()
    {
        if (DDJni.IsIphoneX())
        {
            Rect safetyArea = DDJni.GetSafetyArea(true);
            RectTransform rt = GetComponent<RectTransform>();
            Vector2 pos = rt.anchoredPosition;
            if (isBottom)
            {
                rt.anchoredPosition = new Vector2(pos.x, pos.y + (DG.Utils.GetCanvasSize().y - safetyArea.yMax));
            }
            else
            {
                rt.anchoredPosition = new Vector2(pos.x, pos.y - safetyArea.yMin);
            }
        }
    }
}
