using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools of map objects made from the prefab fields: friend heads, scenery spines, level buttons
/// (MapBgObj) and chest boxes. Put hides an object and keeps it; Get reuses the last one put back,
/// or instantiates the prefab, and shows it.
/// </summary>
public class MapObjectPool : MonoBehaviour
{
    public GameObject friendIconPrefab;
    public GameObject mapSpinePrefab;
    public GameObject mapBgPrefab;
    public GameObject taskBoxPrefab;

    private Stack<GameObject> friendIcons = new Stack<GameObject>();
    private Stack<GameObject> mapSpines = new Stack<GameObject>();
    private Stack<GameObject> mapBgs = new Stack<GameObject>();
    private Stack<GameObject> taskBoxes = new Stack<GameObject>();

    public GameObject GetFriendIconObj() { return Get(friendIcons, friendIconPrefab); }
    public void PutFriendIconObj(GameObject obj) { Put(friendIcons, obj); }

    public GameObject GetMapSpineObj() { return Get(mapSpines, mapSpinePrefab); }
    public void PutMapSpineObj(GameObject obj) { Put(mapSpines, obj); }

    public GameObject GetMapBgObj() { return Get(mapBgs, mapBgPrefab); }
    public void PutMapBgObj(GameObject obj) { Put(mapBgs, obj); }

    public GameObject GetTaskBoxObj() { return Get(taskBoxes, taskBoxPrefab); }
    public void PutTaskBoxObj(GameObject obj) { Put(taskBoxes, obj); }

    GameObject Get(Stack<GameObject> pool, GameObject prefab)
    {
        GameObject obj = pool.Count > 0 ? pool.Pop() : Instantiate(prefab);
        obj.SetActive(true);
        return obj;
    }

    void Put(Stack<GameObject> pool, GameObject obj)
    {
        obj.SetActive(false);
        pool.Push(obj);
    }
}
