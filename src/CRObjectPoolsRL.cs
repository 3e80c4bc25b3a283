using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of several prefabs, one slot per prefab (candies, bombs by BombType - 1, effects...).
/// GetObject reuses a returned object of that slot or instantiates the prefab under this
/// transform; PutObject deactivates the object and keeps it for the slot.
/// </summary>
public class CRObjectPoolsRL : MonoBehaviour
{
    public GameObject[] prefabs = new GameObject[0];

    private Dictionary<int, Stack<GameObject>> pools = new Dictionary<int, Stack<GameObject>>();

    public GameObject GetObject(int index)
    {
        Stack<GameObject> pool;
        if (pools.TryGetValue(index, out pool))
        {
            while (pool.Count > 0)
            {
                GameObject go = pool.Pop();
                if (go != null)
                {
                    go.SetActive(true);
                    return go;
                }
            }
        }
        GameObject obj = Instantiate(prefabs[index], transform);
        obj.SetActive(true);
        return obj;
    }

    public void PutObject(GameObject go, int index)
    {
        if (go == null)
        {
            return;
        }
        iTween.Stop(go);
        go.SetActive(false);
        go.transform.SetParent(transform, false);
        Stack<GameObject> pool;
        if (!pools.TryGetValue(index, out pool))
        {
            pool = new Stack<GameObject>();
            pools[index] = pool;
        }
        if (!pool.Contains(go))
        {
            pool.Push(go);
        }
    }
}
