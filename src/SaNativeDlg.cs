/*
 * Places a native ad over a given RectTransform for a dialog and keeps a static count, nativeRefs,
 * of dialogs showing one. ShowNativeAd converts the transform to a screen rect, calls ForceHideAD
 * and increments nativeRefs; HideNativeAd, run on destroy, decrements it. While showing, the
 * dialog watches the Start and OnDestroy messages of other dialogs, counting them in count. It
 * calls DGAd.HideNativeAd when the first one opens and re-shows the ad at the stored rect when the
 * last one closes.
 */
using UnityEngine;

public class SaNativeDlg : SaDialog
{
    public static bool HasNativeAd(bool reused = true)
    {
        if(!DDJni.IsIAPNoAD())
        {
            // With reused true, a dialog already counted in nativeRefs makes this return true
            // without calling DGAd.HasNativeAd.
            if(reused && nativeRefs > 0)
            {
                return true;
            }

            return DGAd.HasNativeAd();
        }
        return false;
    }

    static int nativeRefs = 0;
    public static int NativeRefs { get { return nativeRefs; } }

    Rect rect;
    int count = 0;
    bool shouldHideNativeAd = false;

    protected void Start()
    {
        base.Start();

        SaDialog.eventMessage += new SaDialog.OnSaDialogMessage(OnDialogMessage);
    }

    protected void OnDestroy()
    {
        SaDialog.eventMessage -= new SaDialog.OnSaDialogMessage(OnDialogMessage);
        HideNativeAd();

        base.OnDestroy();
    }

    public void HideNativeAd()
    {
        if (shouldHideNativeAd)
        {
            shouldHideNativeAd = false;

            nativeRefs--;
            if(nativeRefs <= 0)
            {
                DGAd.HideNativeAd(false);
            }
            else
            {
                if (count == 0) //It means that other native dialogs has been destroyed already.
                {
                    DGAd.HideNativeAd(false);
                }
            }
        }
    }

    void OnDialogMessage(SaDialog dialog, string message)
    {
        // Ignores its own messages, so its own Start is not counted as another dialog covering it.
        if(dialog == this)
            return ;

        if (shouldHideNativeAd)
        {
            if ("Start" == message)
            {
                ++count;
                if (count == 1)
                {
                    DGAd.HideNativeAd(false);
                }
            }
            else if ("OnDestroy" == message)
            {
                if (count > 0)
                {
                    --count;
                    if (count == 0)
                    {
                        DGAd.SetNativeAdRect(rect.x, rect.y, rect.width, rect.height);
                        DGAd.ShowNativeAd(string.Empty, string.Empty);
                    }
                }
            }
        }
    }

    public void ShowNativeAd(Transform trans, string token, string theme)
    {
        if (null != trans)
        {
            ForceHideAD();

            shouldHideNativeAd = true;

            RectTransform rectTransform = trans as RectTransform;

            rect = SaUI.ToScreenRect(rectTransform);

            DGAd.SetNativeAdRect(rect.x, rect.y, rect.width, rect.height);

            // Only the first dialog passes theme and token; later ones pass empty strings, so with
            // nativeRefs at 1 a second dialog calls ShowNativeAd with two empty strings.
            if(nativeRefs == 0)
            {
                DGAd.ShowNativeAd(theme, token);   
            }
            else
            {
                DGAd.ShowNativeAd(string.Empty, string.Empty); 
            }
            ++nativeRefs;
        }
    }
}
