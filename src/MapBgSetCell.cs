using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One map background row. It shows the HD picture once loaded (or at once with forceUseHD), else
/// the thumbnail, sized to the picture height.
/// </summary>
public class MapBgSetCell : UITableViewCell
{
    public Image bgImage;

    [HideInInspector]
    public MapBgCacheManager cacheManager;
    [HideInInspector]
    public bool forceUseHD;

    public void SetData(MapInfo info)
    {
        bool useHD = forceUseHD || cacheManager.GetHDBgLoaded(info.id);
        bgImage.sprite = cacheManager.GetImage(useHD ? info.MapBgResName : info.thumbnailName);
        RectTransform rt = bgImage.rectTransform;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, info.picHeight);
    }
}
