/*
 * Destroys its object at Awake when the current build type is listed; this needs
 * BuildManager.instance to be set already.
 */
using System;
using System.Linq;
using UnityEngine;

public class BuildTypeDependendGameObject : MonoBehaviour
{

    public Enums.BuildType[] RemoveGameObjectInBuildTypes;


    void Awake()
    {
        if (RemoveGameObjectInBuildTypes.Contains(BuildManager.instance.configuration.buildType))
        {
            Destroy(gameObject);
        }
    }

}
