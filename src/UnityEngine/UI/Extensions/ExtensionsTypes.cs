/*
 * UI extension enums and two interfaces. IBoxSelectable exposes two settable selection flags and a
 * Transform. The internal IScrollSnap changes and reports pages by int index.
 */
namespace UnityEngine.UI.Extensions
{
    public enum AutoCompleteSearchType
    {
        ArraySort = 0,
        Linq = 1,
    }

    /// <summary>
    /// Vertical is 0, so an unset GradientDir reads as Vertical.
    /// </summary>
    public enum GradientDir
    {
        Vertical = 0,
        Horizontal = 1,
        DiagonalLeftToRight = 2,
        DiagonalRightToLeft = 3,
    }

    public enum GradientMode
    {
        Global = 0,
        Local = 1,
    }

    public interface IBoxSelectable
    {
        bool selected { get; set; }
        bool preSelected { get; set; }
        UnityEngine.Transform transform { get; }
    }

    internal interface IScrollSnap
    {
        void ChangePage(int page);
        void SetLerp(bool value);
        int CurrentPage();
        void StartScreenChange();
    }

    public enum NavigationMode
    {
        Auto = 0,
        Manual = 1,
    }

    public enum ResolutionMode
    {
        None = 0,
        PerSegment = 1,
        PerLine = 2,
    }
}

namespace UnityEngine.UI.Extensions.ColorPicker
{
    /// <summary>
    /// R, G, B and A take 0 to 3, and Hue, Saturation and Value follow at 4 to 6.
    /// </summary>
    public enum ColorValues
    {
        R = 0,
        G = 1,
        B = 2,
        A = 3,
        Hue = 4,
        Saturation = 5,
        Value = 6,
    }
}
