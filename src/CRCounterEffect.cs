using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Move counter pulse (on CRMrgGameTask.ScaleText): shows the count before the move, swells and
/// fades it out over time.
/// </summary>
public class CRCounterEffect : MonoBehaviour
{
    public float time = 0.4f;

    public void SetCounterEffect(int count)
    {
        Text text = GetComponent<Text>();
        if (text != null)
        {
            text.text = count.ToString();
        }
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;
        iTween.Stop(gameObject);
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 1.8f, "time", time, "easeType", "easeOutCubic", "loopType", "none",
            "oncomplete", "EndEffect", "oncompletetarget", gameObject));
    }

    void EndEffect()
    {
        transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }
}
