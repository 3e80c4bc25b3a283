using UnityEngine;

/// <summary>
/// Moves its object back and forth along offset, one way in time seconds (idle decoration).
/// </summary>
public class CRMoveLoop : MonoBehaviour
{
    public Vector3 offset = new Vector3(0f, 0.1f, 0f);
    public float time = 1f;

    void Start()
    {
        iTween.MoveBy(gameObject, iTween.Hash("amount", offset, "time", time, "easeType", "easeInOutSine", "loopType", "pingPong"));
    }
}
