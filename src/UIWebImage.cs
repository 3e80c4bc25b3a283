using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Avatar picture given by URL on a RawImage. There is no network: a remote URL keeps showing
/// placeHolder, and a built-in avatar id shows that avatar.
/// </summary>
public class UIWebImage : MonoBehaviour
{
    public Texture placeHolder;
    public RawImage image;

    private string url;

    protected void Awake()
    {
        if (image == null)
        {
            image = GetComponent<RawImage>();
        }
    }

    public string URL
    {
        get { return url; }
        set
        {
            url = value;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (AvatarRes.Current.IsAvatar(url))
            {
                image.texture = AvatarRes.Current.GetAvatar(url);
            }
            else if (placeHolder != null)
            {
                image.texture = placeHolder;
            }
        }
    }
}
