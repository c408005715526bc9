/*
 * Positions and parents a pooled particle object, then returns it to the pool after duration
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlePoolObject : PooledObject {

    public List<ParticleSystem> ps;

    private float duration = 1;

    public void SetParameters(Vector3 pos, Transform parentT)
    {
        transform.position = pos;
        transform.SetParent(parentT);
        Invoke("ReturnToPool", duration);
    }

}
