/*
 * Call GetPooledInstance on a prefab to get an instance from that prefab's lazily created pool;
 * instances go back through ReturnToPool, or are destroyed when they have no Pool.
 */
using System;
using UnityEngine;

public class PooledObject : MonoBehaviour
{
    [NonSerialized]
    private ObjectPool poolInstanceForPrefab;
    public ObjectPool Pool { get; set; }

    public T GetPooledInstance<T>() where T : PooledObject
    {
        if (!poolInstanceForPrefab)
        {
            poolInstanceForPrefab = ObjectPool.GetPool(this);
        }
        return (T)poolInstanceForPrefab.GetObject();
    }

    public void ReturnToPool()
    {
        if (Pool)
        {
            transform.SetParent(Pool.transform);
            Pool.AddObject(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sends the object back to its pool after each scene load.
    /// </summary>
    void OnLevelWasLoaded()
    {
        ReturnToPool();
    }
}
