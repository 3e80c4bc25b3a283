using UnityEngine;

/// <summary>
/// Web image that shows an account picture: a built-in avatar id or a URL.
/// </summary>
public class SaAvatar : UIWebImage
{
    public void SetPicture(string picture)
    {
        if (picture != null && !AvatarRes.Current.IsAvatar(picture))
        {
            placeHolder = AvatarRes.Current.placeHolder;
            image.texture = placeHolder;
            URL = picture;
        }
        else
        {
            placeHolder = AvatarRes.Current.GetAvatar(picture);
            image.texture = placeHolder;
            URL = null;
        }
    }
}
