/*
 * Explanation popup for the tournaments: Start fills the title, body and artwork from the status
 * set before the object starts, and OnClose plays the exit animation before the object is
 * destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RankingExplainPanel : MonoBehaviour
{
    public enum RankingExplainStatus
    {
        /// <summary>
        /// The numbering starts at 100; none leaves the panel as laid out.
        /// </summary>
        none = 100,
        newstars = 101,
        bombs = 102,
        elements=103
    }
    public CloseCallBack closeCallBack = null;
    public Text titleText;
    public Text middleText;
    public GameObject infobg;
    public Image tubiao;
    public Sprite[] spr;
    public Image haibao;
    public BgAnimation bgAnimation;
    public RankingExplainStatus status = RankingExplainStatus.none;
    /// <summary>
    /// Localization keys. Rows 0, 1 and 2 belong to stars, bombs and elements, and columns 0 and 1
    /// hold the title and the body.
    /// </summary>
    private string[,] textStr=new string[,]{ { "Star Tournament", "Star Tournament describe" },
                                     { "Bomb Tournament", "Bomb Tournament describe" },
                                      {"Element Tournament", "Element Tournament describe" } };

    /// <summary>
    /// Stars and elements show the icon background with spr[0] or spr[1]. Bombs hides it and shows
    /// a poster sprite loaded from the public UI bundle. Status none changes nothing.
    /// </summary>
    void Start()
    {
        switch (status)
        {
            case RankingExplainStatus.newstars:
                infobg.SetActive(true);
                tubiao.sprite = spr[0];
                haibao.gameObject.SetActive(false);
                titleText.text = I2.Loc.ScriptLocalization.Get(textStr[0, 0]);
                middleText.text = I2.Loc.ScriptLocalization.Get(textStr[0, 1]);

                break;
            case RankingExplainStatus.bombs:
                infobg.SetActive(false);
                haibao.sprite = SaResourcesLoader.GetInstance().LoadAsset<Sprite>(SaConst.kAssetBundlePublicUI, "ui_huodong_haibao");
                haibao.gameObject.SetActive(true);
                titleText.text = I2.Loc.ScriptLocalization.Get(textStr[1, 0]);
                middleText.text = I2.Loc.ScriptLocalization.Get(textStr[1, 1]);
                break;
            case RankingExplainStatus.elements:
                infobg.SetActive(true);
                tubiao.sprite = spr[1];
                haibao.gameObject.SetActive(false);
                titleText.text = I2.Loc.ScriptLocalization.Get(textStr[2, 0]);
                middleText.text = I2.Loc.ScriptLocalization.Get(textStr[2, 1]);
                break;

        }
    }
    public void OnClose()
    {
        SaSFX.Current.PlayButtonClose();
        bgAnimation.finishCall = this.OnExitAnimationFinish;
        bgAnimation.PalyEixtAnimation();
    }
    /// <summary>
    /// Runs when the exit animation ends: it calls the optional callback, then destroys the popup.
    /// </summary>
    private void OnExitAnimationFinish()
    {
        if (this.closeCallBack != null)
            this.closeCallBack();
        UnityEngine.GameObject.Destroy(this.gameObject);
    }
}
