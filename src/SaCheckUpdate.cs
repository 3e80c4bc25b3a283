/*
 * Runs a one-time version check and then hands control back through the caller's callback.
 * CheckUpdate stores the callback and compares the installed app version with the configured game
 * version as numbers. It then either calls the callback at once or shows an update panel whose
 * close action calls it later. Because the flag is static, every check after the first in a
 * process goes straight to the callback.
 */
using UnityEngine;
using DG;
using UnityEngine.UI;

public class SaCheckUpdate : MonoBehaviour
{

	public delegate void CloseDelegate ();
	public CloseDelegate closeDelegate;
    static public bool needCheckUpdate = true;
    private UnityMessenger messenger;
	public GameObject prefabUpdatePanel;
    	
	void Start () {
	}

	public void CheckUpdate (CloseDelegate callback) {
		closeDelegate = callback;

        if(!needCheckUpdate)
        {
            LoadNextScene();
            return;
        }

        // Cleared before the early returns below, so an audited build or an up-to-date app still
        // counts as checked.
        needCheckUpdate = false;

        if (SaGameConfig.GetISAuditedVersion())
        {
            LoadNextScene();
            return;
        }

        string versionApp = DDJni.GetAppVersion();
        string versionGame = SaGameConfig.GetCurrentVersion();
        int avn = DG.Utils.ConvertVersionStringToNumber(versionApp);
        int gvn = DG.Utils.ConvertVersionStringToNumber(versionGame);
        // A panel appears only when the configured version number is strictly higher than the
        // app's; equal numbers fall through to the callback.
        if (gvn > avn)
        {
            GameObject newpanel = Instantiate(prefabUpdatePanel) as GameObject;
            UpdatePanel panel = newpanel.GetComponent<UpdatePanel>();
            panel.updateCallback = delegate() {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.funmatch");
            };
            panel.closeCallback = delegate () {
                LoadNextScene();
            };
            string forceupdateminversion = SaGameConfig.GetForceUpdateMinVersion();
            int fvn = DG.Utils.ConvertVersionStringToNumber(forceupdateminversion);
            // The update becomes mandatory when the app is below the configured minimum, e.g. app
            // 120, minimum 130 and latest 140 give a forced panel, while app 135 gives an optional
            // one.
            if (avn < fvn)
            {
                panel.isHaveToUpdate = true;
            }
            else {
                panel.isHaveToUpdate = false;
            }
            newpanel.transform.SetParent(GameObject.Find("Canvas").transform, false);            
        }
        else
        {
            LoadNextScene();
        }
	}

	private void LoadNextScene() {
		if (closeDelegate != null) {
			closeDelegate ();
		}
	}

    static private UpdatePanel.UpdatePanelDelegate od;
    private void OnSystemAlertDidDismiss(string tag, string button)
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.funmatch");
        DDJni.ShowSystemAlert("Update", "A new version is available.", "OK", "up", string.Empty);
	}
}
