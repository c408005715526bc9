/*
 * Singleton holding a level's prefab references and their spawn parameters; LevelPrefabManager
 * reads both lists by the same index, so entry i of one describes entry i of the other.
 */
using System.Collections.Generic;
using UnityEngine;

//Przechowuje zapisany poziom
public class LevelDeserializer : MonoBehaviour
{
    public static LevelDeserializer instance;
    private void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }

	//referencja do prefaba
    public List<GameObject> LevelPrefabs;

    //zapisane parametry prefabow cd
    public List<PrefabSpawnParameters> LevelPrefabsMeta;

    public List<EndlessManager.LevelObstacles> EndlessObstacles;

    public bool LevelSerialized = true;
}
