using UnityEngine;

/// <summary>
/// Pool of one prefab (ObjectPool). GetObject hands out a new copy made under parent (or this
/// transform); no caller gives copies back.
/// </summary>
public class CRObjectPool : MonoBehaviour
{
    public GameObject prefab;
    public Transform parent;

    public GameObject GetObject()
    {
        return Instantiate(prefab, parent != null ? parent : transform);
    }
}
