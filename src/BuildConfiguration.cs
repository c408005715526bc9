using System.IO;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[CreateAssetMenu(fileName = "BuildConfiguration", menuName = "Configuration/Build", order = 2)]
[ExecuteInEditMode]
public class BuildConfiguration : Configuration
{
    [Header("Build type")]
    public Enums.MarketDestynation marketDestynation;
    public Enums.BuildType buildType;
    public Enums.StoreType storeType;

    [Header("Server")]
    [Tooltip("Address of the statistics server; when empty, KalkuliloServer picks its fixed address for the build")]
    public string serverURL;

    public static BuildConfiguration instance
    {
        get { return Configuration.Load<BuildConfiguration>(); }
    }


    public void ClearAllGameFiles() {
        string path = Application.persistentDataPath + "/";
        string[] files = Directory.GetFiles(path);
        foreach (var item in files)
        {

            if (File.Exists(item))
            {
                File.Delete(item);
            }
            else
            {
                Debug.Log("File: " + item + " not exist");
            }
        }
        
        PlayerPrefs.DeleteAll();
        Debug.Log("All data cleared!");
    }
}
