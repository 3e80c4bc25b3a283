using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating score number (ScoreEffectCtrl, a child of a score effect). InitEffect shows the score
/// in the Text of this object, rises by riseHeight and removes the effect after lifeTime.
/// </summary>
public class CRScoreEffectCtrl : MonoBehaviour
{
    public float riseHeight = 0.5f;
    public float lifeTime = 0.8f;

    public void InitEffect(ScoreEffectType type, int score, int timeScore)
    {
        Text text = GetComponent<Text>();
        if (text == null)
        {
            text = GetComponentInChildren<Text>();
        }
        int total = score + timeScore;
        if (text != null)
        {
            text.text = total.ToString();
        }
        Transform root = transform.parent != null ? transform.parent : transform;
        iTween.MoveBy(root.gameObject, iTween.Hash("y", riseHeight, "time", lifeTime, "easeType", "easeOutCubic", "loopType", "none"));
        Destroy(root.gameObject, lifeTime);
    }
}
