using UnityEngine;

/// <summary>
/// The UI root canvas. Canvas is its transform while it lives. The canvas is laid out at a
/// 640x1136 reference size and stretched to the screen: narrow screens keep width 640 and grow
/// in height, wide ones (iPad) keep height 1136 and grow in width.
/// </summary>
public class CRScaleCanvas : MonoBehaviour
{
    public static Transform Canvas;

    public Vector2 referenceResolution = new Vector2(640f, 1136f);

    void Awake()
    {
        Canvas = transform;

        float screenW = Screen.width;
        float screenH = Screen.height;
        float scale = screenW / referenceResolution.x;
        if (screenW / screenH > referenceResolution.x / referenceResolution.y)
        {
            scale = screenH / referenceResolution.y;
        }
        RectTransform rt = GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(screenW / scale, screenH / scale);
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
