// Stand-in for FastPool (FastPoolManager): pools of prefab copies that are reused instead of destroyed.
using System.Collections.Generic;
using UnityEngine;

public class FastPool
{
    private readonly GameObject prefab;
    private readonly List<GameObject> cache = new List<GameObject>();

    public FastPool(GameObject prefab)
    {
        this.prefab = prefab;
    }

    // Reuses an inactive copy when there is one, else copies the prefab.
    public GameObject FastInstantiate(Transform parent = null)
    {
        cache.RemoveAll(go => go == null);
        if (cache.Count == 0)
        {
            GameObject copy = Object.Instantiate(prefab, parent);
            copy.SetActive(true);
            return copy;
        }
        GameObject reused = cache[cache.Count - 1];
        cache.RemoveAt(cache.Count - 1);
        reused.transform.SetParent(parent, false);
        reused.SetActive(true);
        return reused;
    }

    public void FastDestroy(GameObject sceneObject)
    {
        sceneObject.SetActive(false);
        if (!cache.Contains(sceneObject))
            cache.Add(sceneObject);
    }
}

public static class FastPoolManager
{
    private static readonly Dictionary<int, FastPool> pools = new Dictionary<int, FastPool>();

    static FastPoolManager()
    {
        Engine.Resetting += () => pools.Clear();
    }

    // Null when there is no such pool and none can be made (no prefab, or not asked to).
    public static FastPool GetPool(int id, GameObject prefab = null, bool createIfNotExists = true)
    {
        FastPool pool;
        if (!pools.TryGetValue(id, out pool) && createIfNotExists && prefab != null)
        {
            pool = new FastPool(prefab);
            pools[id] = pool;
        }
        return pool;
    }
}
