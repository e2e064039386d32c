/*
 * Keeps a list of inactive copies of one prefab so callers can reuse objects instead of
 * instantiating them. Awake creates count copies. GetFree hands out the first inactive copy and,
 * when all are in use and expandable is set, adds one more. DisableAll returns every copy at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour {

    public GameObject pooledObject;
    public int count = 5;
    public bool expandable = true;

    public Transform parent;

    List<GameObject> pool;

    void Awake()
    {
        pool = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            pool.Add(createObj());
        }
    }

    protected GameObject createObj()
    {
        GameObject obj = Instantiate(pooledObject);

        if (parent != null) obj.transform.parent = parent;

        obj.SetActive(false);
        return obj;
    }

    public GameObject GetFree()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].activeInHierarchy) return pool[i];
        }

        if (expandable)
        {
            GameObject obj = createObj();
            pool.Add(obj);
            return obj;
        }

        // With expansion off and every copy in use, callers get null and must check for it, as
        // Shield does.
        return null;
    }

    public void DisableAll()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            pool[i].SetActive(false);
        }
    }
}
