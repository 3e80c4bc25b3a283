using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Icon of a prop that flies in a straight line from one point to another (world positions);
/// animationFinish runs on arrival, read at that moment, then the icon is destroyed.
/// </summary>
public class IconFlyLinerAni : MonoBehaviour
{
    public BrPropId iconindex;
    public AnimationFinish animationFinish;

    public void SetCoinsFly(Vector3 from, Vector3 to)
    {
        GetComponent<Image>().sprite = GetStageData.GetToolSpriteByPropId(iconindex);
        transform.position = from;
        iTween.MoveTo(gameObject, iTween.Hash("position", to, "time", 0.6f, "easeType", "easeInQuad",
            "oncomplete", "FlyOver", "oncompletetarget", gameObject));
    }

    void FlyOver()
    {
        if (animationFinish != null)
        {
            animationFinish();
        }
        Destroy(gameObject);
    }
}
