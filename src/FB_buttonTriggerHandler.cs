using UnityEngine;

/// <summary>
/// Pressed look of a button: OnPointerDown shrinks it to pressedScale, OnPointerUp restores the
/// scale it had when the component woke.
/// </summary>
public class FB_buttonTriggerHandler : MonoBehaviour
{
    public float pressedScale = 0.9f;

    private Vector3 normalScale;

    void Awake()
    {
        normalScale = transform.localScale;
    }

    public void OnPointerDown()
    {
        transform.localScale = normalScale * pressedScale;
    }

    public void OnPointerUp()
    {
        transform.localScale = normalScale;
    }
}
