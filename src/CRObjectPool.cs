using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of one prefab (ObjectPool). GetObject hands out an unused copy, made under parent (or
/// this transform) when none is left; PutObject takes a copy back.
/// </summary>
public class CRObjectPool : MonoBehaviour
{
    public GameObject prefab;
    public Transform parent;

    private Stack<GameObject> pool = new Stack<GameObject>();

    public GameObject GetObject()
    {
        while (pool.Count > 0)
        {
            GameObject go = pool.Pop();
            if (go != null)
            {
                return go;
            }
        }
        return (GameObject)Instantiate(prefab, parent != null ? parent : transform);
    }

    public void PutObject(GameObject go)
    {
        go.SetActive(false);
        pool.Push(go);
    }
}
