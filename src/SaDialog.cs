/*
 * Extends DG.UIDialog so that a dialog with hideAD set calls DDJni.ShowAD with false while enabled
 * and with true when disabled, whenever the banner data is visible. Each dialog also raises the
 * static eventMessage with "Start" and "OnDestroy", so other dialogs can track its lifetime.
 */
using UnityEngine;

public class SaDialog : DG.UIDialog
{
    public delegate void OnSaDialogMessage(SaDialog dialog, string message);
    public static event OnSaDialogMessage eventMessage = null;

    public bool hideAD = false;
    DDBannerData bannerData;

    protected override void Awake()
    {
        base.Awake();
    }

	protected override void Start ()
    {
        base.Start();

        if(eventMessage != null)
        {
            eventMessage(this, "Start");
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        _HideAD();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // This uses the banner data that _HideAD captured when the dialog was enabled, not a fresh
        // read of DDJni.banner.
        if (hideAD && bannerData.visible)
        {
            DDJni.ShowAD(true, bannerData.top, bannerData.token, bannerData.tracker);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (eventMessage != null)
        {
            eventMessage(this, "OnDestroy");
        }
    }

    void _HideAD()
    {
        if (hideAD)
        {
            bannerData = DDJni.banner;
            if (bannerData.visible)
            {
                DDJni.ShowAD(false, bannerData.top, bannerData.token, bannerData.tracker);
            }
        }
    }

    protected void ForceHideAD()
    {
        if (!hideAD)
        {
            // hideAD is set before the call so that OnDisable later restores the banner with the
            // same data.
            hideAD = true;
            _HideAD();
        }
    }
}
