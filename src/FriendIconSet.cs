using UnityEngine;

/// <summary>
/// Friend or robot head shown beside a map level button.
/// </summary>
public class FriendIconSet : MonoBehaviour
{
    public UIWebImage avatar;

    /// <summary>
    /// A link that is not a built-in avatar id is loaded as a URL, only when it changes; a built-in
    /// id shows that avatar and clears the URL.
    /// </summary>
    public void FriendIconPicSet(string link)
    {
        if (link != null && !AvatarRes.Current.IsAvatar(link))
        {
            if (!link.Equals(avatar.URL))
            {
                avatar.placeHolder = AvatarRes.Current.placeHolder;
                avatar.image.texture = avatar.placeHolder;
                avatar.URL = link;
            }
        }
        else
        {
            avatar.placeHolder = AvatarRes.Current.GetAvatar(link);
            avatar.image.texture = avatar.placeHolder;
            avatar.URL = null;
        }
    }
}
