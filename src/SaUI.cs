using UnityEngine;

/// <summary>
/// Screen helpers for native views placed over the UI.
/// </summary>
public static class SaUI
{
    /// <summary>
    /// Screen rect of a UI element with the origin at the top left, as the native ad views take it.
    /// </summary>
    public static Rect ToScreenRect(RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        Vector3 min = corners[0];
        Vector3 max = corners[2];
        return new Rect(min.x, Screen.height - max.y, max.x - min.x, max.y - min.y);
    }

    public static void StopActivityIndicator()
    {
        Handheld.StopActivityIndicator();
    }
}
