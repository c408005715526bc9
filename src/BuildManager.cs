/*
 * Keeps a single BuildManager and exposes the build type from the loaded BuildConfiguration asset.
 */
using UnityEngine;

public class BuildManager : MonoBehaviour
{

    public static BuildManager instance;
    public BuildConfiguration configuration;

    /// <summary>
    /// A duplicate destroys itself and returns before it loads any configuration.
    /// </summary>
    void Awake()
    {

        if (instance == null)
        {
            instance = this;
        }else if(instance != this)
        {
            Destroy(gameObject);
            return;
        }
        configuration = BuildConfiguration.instance;
    }

    public Enums.BuildType GetBuildType()
    {
        return configuration.buildType;
    }
}
