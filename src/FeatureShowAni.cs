using UnityEngine;

/// <summary>
/// Picture shown in the new-feature panel; it pops in from zero scale. type 0 pictures are placed
/// by the panel at a fixed offset.
/// </summary>
public class FeatureShowAni : MonoBehaviour
{
    public int type;

    void Start()
    {
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "delay", 0.2f, "easeType", "easeOutBack"));
    }
}
