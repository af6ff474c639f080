// Stand-in for the studio framework's PrefabPool (framework not available here): a component that spawns copies of
// one prefab under itself and reuses despawned (deactivated) copies. Global namespace: the game uses it without
// importing a framework namespace.
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : MonoBehaviour
{
    public GameObject prefab;

    private readonly List<GameObject> spawned = new List<GameObject>();
    private readonly List<GameObject> free = new List<GameObject>();

    public T Spawn<T>()
    {
        GameObject obj = null;
        while (free.Count > 0 && obj == null)
        {
            obj = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
        }
        if (obj == null)
        {
            obj = Instantiate(prefab, transform);
        }
        spawned.Add(obj);
        obj.SetActive(true);
        return obj.GetComponent<T>();
    }

    public void Despawn(GameObject obj)
    {
        if (obj == null || !spawned.Remove(obj))
        {
            return;
        }
        obj.SetActive(false);
        free.Add(obj);
    }

    public void Despawn<T>(T component) where T : Component
    {
        if (component != null)
        {
            Despawn(component.gameObject);
        }
    }

    public void DespawnAll()
    {
        foreach (GameObject obj in spawned.ToArray())
        {
            Despawn(obj);
        }
    }

    // The spawned copies that still exist, as a new list (callers may despawn while iterating).
    public List<T> GetAll<T>()
    {
        spawned.RemoveAll(o => o == null);
        List<T> result = new List<T>();
        foreach (GameObject obj in spawned)
        {
            T component = obj.GetComponent<T>();
            if (component != null)
            {
                result.Add(component);
            }
        }
        return result;
    }
}
