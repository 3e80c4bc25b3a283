using UnityEngine;

/// <summary>
/// On an iPad the object is scaled by ipadScale, so phone-sized layouts fit the wider screen.
/// </summary>
public class CRFixIpad : MonoBehaviour
{
    public float ipadScale = 0.8f;

    void Awake()
    {
        if (DDJni.IsIpad())
        {
            transform.localScale = transform.localScale * ipadScale;
        }
    }
}
