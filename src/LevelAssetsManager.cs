/*
 * Holds the sprites, materials and prefabs a level uses per world. On Awake it finds the level
 * root by its LevelBasePrefab tag and finds the player. LevelPrefabManager reads LevelPrefab while
 * LevelManager starts, so this lookup has to happen in Awake. A short time after Start it
 * broadcasts a numeric CyferBlatFormatArea whose hidden-number count depends on the current stage
 * and level.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelAssetsManager : MonoBehaviour
{

    public static LevelAssetsManager instance;

    /// <summary>
    /// Hidden from the inspector because Awake fills it from the scene.
    /// </summary>
    [HideInInspector]
    public GameObject LevelPrefab;
    [HideInInspector]
    public PlayerController playerController;

    [Header("Coins")]
    public List<Sprite> W01_coinSprites;
    public List<Sprite> W02_coinSprites;
    public List<Sprite> W03_coinSprites;
    public List<Sprite> W01_coinSpecialSprites;
    public List<Sprite> W02_coinSpecialSprites;
    public List<Sprite> W03_coinSpecialSprites;


    [Header("NumberCubes & Destroyable")]
    public List<Sprite> W01_numberCubeSprites;
    public List<Sprite> W01_numberCubeDotsSprites;
    public Sprite W02_numberCubeSprite;
    public List<Sprite> W03_numberCubeSprites;

    [Space(10)]
    public List<Sprite> W01_destroyableCubesSprites;
    public List<Sprite> W02_destroyableCubesSprites;
    public List<Sprite> W03_destroyableCubesSprites;

    [Header("Number of hiden numbers on Cocpit")]
    public List<Enums.HiddenNumbers> W01_hiddenNumbers;
    public List<Enums.HiddenNumbers> W02_hiddenNumbers;   

    [Header("MoveVertical powerup Materials")]
    public List<Material> MoveVertUpMaterials;
    public List<Material> MoveVertDownMaterials;

    [Header("PowerUp preafabs")]
    public List<GameObject> powerUpPrefabs;
    public GameObject rocketPowerUpPrefab;

    [Header("PowerUp sprites")]
    public List<Sprite> powerUpWhiteSprites;

    [Header("Boss Two minions sprites")]
    public List<Sprite> bossTwoMinionsSprites;

    [Header("Warning icons")]
    public Sprite speedUpPowerupWarningIcon;
    public Sprite rocketPowerupWarningIcon;

    [Header("NumberCube drop")]
    public Coin CoinPrefab;
    public float CoinSpawnPropability;

    [Header("Measurments")]
    public GameObject NumberCubeMeasurmentTrigger_prefab;
    

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        LevelPrefab = GameObject.FindGameObjectWithTag(Tag.LevelBasePrefab);
        playerController = FindObjectOfType<PlayerController>();
    }

    void Start ()
    {
        // Delays the broadcast by 0.1 s of scaled time, after every Start of the first frame has
        // run.
        Invoke("CyferBlatSettings", 0.1f);
    }

    void CyferBlatSettings()
    {
        CyferBlatFormatArea area = new CyferBlatFormatArea();

        if (GameManager.instance.currentStage == 0)
        {
            // currentLevel indexes the list directly, so each world's list needs one entry per
            // level.
            area.HideNumbers = (int)W01_hiddenNumbers[GameManager.instance.currentLevel];
        }
        else if (GameManager.instance.currentStage == 1)
        {
            area.HideNumbers = (int)W02_hiddenNumbers[GameManager.instance.currentLevel];
        }
        // Stages other than 0 and 1 leave HideNumbers at the value CyferBlatFormatArea is created
        // with.
        area.PanelType = CyferBlat.PanelType.Numeric;
        area.changeStateOnStart = true;

        Messenger.Broadcast<CyferBlatFormatArea>(Message.PlayerEneteredFormatArea, area);
    }
}
