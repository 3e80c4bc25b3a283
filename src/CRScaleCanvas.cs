using UnityEngine;

/// <summary>
/// The UI root canvas. Canvas is its transform while it lives. The canvas takes the layout size
/// of Utils.GetCanvasSize (640x1136 reference: narrow screens keep width 640 and grow in height,
/// wide ones (iPad) keep height 1136 and grow in width) and is scaled to fill the screen.
/// </summary>
public class CRScaleCanvas : MonoBehaviour
{
    public static Transform Canvas;

    void Awake()
    {
        Canvas = transform;

        Vector2 size = DG.Utils.GetCanvasSize();
        float scale = Screen.width / size.x;
        RectTransform rt = GetComponent<RectTransform>();
        rt.sizeDelta = size;
        rt.localScale = new Vector3(scale, scale, 1f);
    }

    void OnDestroy()
    {
        if (Canvas == transform)
        {
            Canvas = null;
        }
    }
}
