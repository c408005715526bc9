/*
 * Debug helper: each X press fetches a pooled particle object and places it at (1,1,1) under this
 * object.
 */
using UnityEngine;

public class ParticleTester : MonoBehaviour {

    public ParticlePoolObject particlePrefab;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.X))
        {
            GetParticleFromPool(new Vector3(1,1,1));
        }
	}

    void GetParticleFromPool(Vector3 pos)
    {
        Debug.Log("GetParticleFromPool");
        ParticlePoolObject new_particlePoolObject = particlePrefab.GetPooledInstance<ParticlePoolObject>();
        // A null result means the pool gave no instance, which is only logged.
        if (new_particlePoolObject != null)
        {
            new_particlePoolObject.SetParameters(pos, this.transform);
        }
        else
        {
            Debug.Log("Problem z pobranie particla z pool");
        }

    }

}
