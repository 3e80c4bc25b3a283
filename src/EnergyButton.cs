/*
 * Shows a pet level label and an experience bar, and animates an energy icon flying into that bar.
 * On Start it reads the level, current experience and target experience from the user data
 * manager. EneryCreateFly stores two callbacks and spawns the flyer, whose over callback starts
 * FillUpAni. That tween ends in ExpIsFull, which opens a chest panel when the bar is full;
 * IconLevelUp then resets the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class EnergyButton : MonoBehaviour {
    public AniOverCallBack aniOver, closePanelCall;
    public GameObject eneryFlyPrefab, icon, IconLevelText, fillObj,box;

    private int curlevel, nowExp, targetExp;
	// Use this for initialization
	void Start () {
        UIUserDatasMgr.GetInstance().GetUserPetToolData(out curlevel, out nowExp, out targetExp);
        InitEmery();
    }
	
	// Update is called once per frame
	void Update () {
        
	}

    private void InitEmery() {
        fillObj.GetComponent<Slider>().value = (float)nowExp / (float)targetExp;
        IconLevelText.GetComponent<Text>().text = ScriptLocalization.Get("PetLevel") +curlevel;
    }
    public void  EneryCreateFly(AniOverCallBack call =null, AniOverCallBack call2 = null) {
        aniOver = call;
        closePanelCall = call2;
        GameObject gb = Instantiate(eneryFlyPrefab);
        gb.transform.SetParent(CRScaleCanvas.Canvas,false);
        gb.GetComponent<enegryFly>().over = FillUpAni;
        gb.GetComponent<enegryFly>().EnergyStartFly(gb.transform.position, icon.transform.position);
    }

    private void FillUpAni() {
        float start = fillObj.GetComponent<Slider>().value;
        // Aims one point past the cached nowExp: with 4 of 5 the bar tweens to 5/5 = 1.0. The
        // cache is only refreshed in ExpIsFull.
        float end =(float)( nowExp + 1)/(float)targetExp;
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", start,
            "to", end,
            "time", 0.8f,
            "onupdate", "FillChangge",
            "onupdatetarget", gameObject,
            "oncomplete", "ExpIsFull"));
    }

    private void FillChangge(float t) {
        fillObj.GetComponent<Slider>().value = t;
    }

    private void ExpIsFull() {
        // Exact float equality is true only when nowExp + 1 equals targetExp, as in (4+1)/5.
        if ((float)(nowExp + 1) / (float)targetExp == 1) {
            SaUIMgr.Current.ShowGetChestPanel(box, curlevel,IconLevelUp);
        }
        if (aniOver != null) {
            aniOver();
            // Re-read only after aniOver has run; without aniOver the cached values are not
            // refreshed.
            UIUserDatasMgr.GetInstance().GetUserPetToolData(out curlevel, out nowExp, out targetExp);
        }
       
    }
    private void IconLevelUp() {
        if (closePanelCall != null) {
            closePanelCall();
        }
        IconLevelText.GetComponent<Text>().text = ScriptLocalization.Get("PetLevel") + curlevel;
        // The bar restarts empty at the new level.
        fillObj.GetComponent<Slider>().value = 0;
    }
    public void ShowPetChestPanel() {
        SaUIMgr.Current.ShowPetChestPanel();
    }
    public delegate void AniOverCallBack();
}
