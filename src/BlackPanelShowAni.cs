using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dark guide overlay: ShowAnimation fades the overlay image in to its prefab alpha and pops the
/// hint panel (blackPanel, holding blackPanelText); ShowFinger shows the tap finger spine.
/// </summary>
public class BlackPanelShowAni : MonoBehaviour
{
    public GameObject blackPanel;
    public GameObject blackPanelText;
    public GameObject finger;

    private float shownAlpha = 1f;

    void Awake()
    {
        shownAlpha = GetComponent<Image>().color.a;
    }

    public void ShowAnimation()
    {
        AlphaChange(0f);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", shownAlpha, "time", 0.3f, "easeType", "linear",
            "onupdate", "AlphaChange", "onupdatetarget", gameObject));

        blackPanel.transform.localScale = Vector3.zero;
        iTween.ScaleTo(blackPanel, iTween.Hash("scale", Vector3.one, "time", 0.4f, "delay", 0.2f, "easeType", "easeOutBack"));
    }

    void AlphaChange(float t)
    {
        Image image = GetComponent<Image>();
        Color color = image.color;
        image.color = new Color(color.r, color.g, color.b, t);
    }

    public void SetTextInfo(string text)
    {
        blackPanelText.GetComponent<Text>().text = text;
    }

    public void ShowFinger()
    {
        finger.SetActive(true);
        Spine.Unity.SkeletonGraphic spine = finger.GetComponent<Spine.Unity.SkeletonGraphic>();
        spine.AnimationState.ClearTracks();
        spine.AnimationState.SetAnimation(0, "finger_an", true);
    }
}
