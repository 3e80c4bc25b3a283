/*
 * On enable, reads DDJni.banner and, if it is visible, calls DDJni.ShowAD with false; on disable
 * it makes the same call with true, using the stored data.
 */
using UnityEngine;

public class ADSwitch : MonoBehaviour
{
    DDBannerData bannerData;
    void OnEnable()
    {
        bannerData = DDJni.banner;
        if(bannerData.visible)
        {
            DDJni.ShowAD(false, bannerData.top, bannerData.token, bannerData.tracker);
        }
    }

    void OnDisable()
    {
        if(bannerData.visible)
        {
            DDJni.ShowAD(true, bannerData.top, bannerData.token, bannerData.tracker);
        }
    }
}
