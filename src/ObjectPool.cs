/*
 * Keeps inactive copies of one prefab under a persistent game object and hands them out again
 * before creating new ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    private PooledObject prefab;
    List<PooledObject> availableObjects = new List<PooledObject>();

    public static ObjectPool GetPool(PooledObject prefab)
    {
        // The pool object survives scene loads, so instances parented to it do too.
        GameObject poolObject = new GameObject(prefab.name + " Pool");
        DontDestroyOnLoad(poolObject);
        ObjectPool pool = poolObject.AddComponent<ObjectPool>();
        pool.prefab = prefab;

        return pool;
    }

    public PooledObject GetObject()
    {
        PooledObject obj;
        // Takes the most recently returned object first; new copies get this pool as their Pool so
        // ReturnToPool can find it.
        int lastIndex = availableObjects.Count - 1;
        if (lastIndex >= 0)
        {
            obj = availableObjects[lastIndex];
            availableObjects.RemoveAt(lastIndex);
            obj.gameObject.SetActive(true);
        }
        else
        {
            obj = Instantiate(prefab);
            obj.transform.SetParent(transform, false);
            obj.Pool = this;
        }

        return obj;
    }

	public void AddObject(PooledObject obj)
    {
        obj.gameObject.SetActive(false);
        availableObjects.Add(obj);
    }
}
