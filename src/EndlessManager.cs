/*
 * Runs an endless level in which the level base object moves left, so the distance travelled is
 * the negative of its x position. Each frame, Update spawns the next obstacle once the spawn
 * point, kept in the base's local space, reaches world x 20 or less. Obstacles are laid end to end
 * by their left and right bounds, and after every RandomizerObstaclesGap obstacles a random item
 * randomizer prefab is placed instead. Each spawned obstacle has its level components prepared and
 * enabled and its slow-motion and tutorial triggers removed. Passing distance milestones hides
 * numbers on CyferBlat, and losing freezes the distance and reports it to GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class EndlessManager : LevelComponent {

	[Serializable]
	public struct LevelObstacles
	{
		public int LevelNumber;
		public List<GameObject> Obstacles;
		public List<PrefabBounds> ObstaclesMeta;
		public int ObstaclesCount;
	}

    public struct ObstacleAndMeta
    {
        public GameObject Obstacle;
        public PrefabBounds Meta;
    }

	public static EndlessManager instance;

	public int World = 1;
    public List<GameObject> ItemRandomizersPrefabs;
    public int RandomizerObstaclesGap = 15;
    public GameObject MeasurmentObstaclePrefab;
    public int MeasurmentObstaclesGap = 10;
    public GameObject DistanceFlagPrefab;
    public string[] IgnoreLvls;
    

    /// <summary>
    /// This is the local x on the level base where the next obstacle's left bound goes. It starts
    /// at 7 and moves to each new obstacle's right bound.
    /// </summary>
    private float _positionTogenerateObstacle = 7;
    private GameObject _instanitiatedLevelPrefab;
	private Transform _prefabsParentObject;
    private int _obstaclesToGenerateNewRandomizer;
    private int _obstaclesToGenerateNewMeasurment;
	private int _levelDistance;
	private bool _levelFinished;
	private EndlessObstaclesRandomizer _obstaclesRandomizer;
    /// <summary>
    /// These are the distance thresholds for the three number-hiding steps. NumbersHidden marks
    /// which steps have already run.
    /// </summary>
    private float[] HideNumbersOnDistance = new float[] { 250, 500, 1100 };
    private bool[] NumbersHidden = new bool[3];

    /// <summary>
    /// While playing, the value is read live from the base position: x = -123.4 floors to -124 and
    /// gives 124. After a loss the stored value is returned, so it no longer changes.
    /// </summary>
    public int GetDistance()
	{
		if (_levelFinished) {
			return _levelDistance;
		} else {
			return -Mathf.FloorToInt (_instanitiatedLevelPrefab.transform.position.x);
		}
	}

	void Awake () 
	{
		if (instance == null)
			instance = this;
		else if (instance != this) 
		{
			Destroy (gameObject);
			return;
		}
	}

	void Start () 
	{
        
        // Obstacles are parented to the first child of the tagged level base, so they move with
        // it.
        _instanitiatedLevelPrefab = GameObject.FindGameObjectWithTag(Tag.LevelBasePrefab);
        _prefabsParentObject = _instanitiatedLevelPrefab.transform.GetChild (0);

        var _levelObstacles = GetComponentInChildren<LevelDeserializer>().EndlessObstacles;

        _obstaclesRandomizer = new EndlessObstaclesRandomizer(_levelObstacles);
        _obstaclesToGenerateNewRandomizer = _obstaclesRandomizer.ObstaclesGenerated + RandomizerObstaclesGap;
        _obstaclesToGenerateNewMeasurment = _obstaclesRandomizer.ObstaclesGenerated + MeasurmentObstaclesGap;
        PlaceDistanceFlag();
    }

	void Update ()
	{
		var leftBoundPosition = _positionTogenerateObstacle * Vector3.right;
		// At most one obstacle spawns per frame. If the base moves fast, further obstacles follow
		// on later frames.
		if (_instanitiatedLevelPrefab.transform.TransformPoint (leftBoundPosition).x <= 20) 
		{
			GenerateNewObstacle ();
		}
        HideNumbers(_instanitiatedLevelPrefab.transform.position.x);
    }

    /// <summary>
    /// The else-if chain runs at most one step per call. A jump past several thresholds therefore
    /// hides them over successive frames, and each step runs only once.
    /// </summary>
    private void HideNumbers(float positionX)
    {
        if (!NumbersHidden[0] && -positionX > HideNumbersOnDistance[0])
        {
            CyferBlat.instance.HiddenNumbers = 2;
            CyferBlat.instance.SwitchNumber(5);
            NumbersHidden[0] = true;
        }
        else if (!NumbersHidden[1] && -positionX > HideNumbersOnDistance[1])
        {
            CyferBlat.instance.HiddenNumbers = 5;
            CyferBlat.instance.SwitchNumber(5);
            NumbersHidden[1] = true;
        }
        else if(!NumbersHidden[2] && -positionX > HideNumbersOnDistance[2]) {
            CyferBlat.instance.HiddenNumbers = 7;
            CyferBlat.instance.SwitchNumber(5);
            NumbersHidden[2] = true;
        }
    }

    protected override void OnLevelLost()
	{
		_levelDistance = -Mathf.FloorToInt (_instanitiatedLevelPrefab.transform.position.x);
		_levelFinished = true;

		GameManager.instance.SetEndlessDistance(_levelDistance);
	}

    private void GenerateNewObstacle()
    {
        ObstacleAndMeta obstacle;
        // With the default gap of 15, the item randomizer replaces the obstacle once 15 more
        // obstacles have been generated. The threshold then moves up by another 15.
        if(_obstaclesRandomizer.ObstaclesGenerated >= _obstaclesToGenerateNewRandomizer)
        {
            obstacle = GetCoinRandomizer();
            _obstaclesToGenerateNewRandomizer += RandomizerObstaclesGap;

        }
        else
        {
            obstacle = _obstaclesRandomizer.RandomizeObstacle();
        }

        // Worked example: spawn point 7, LeftBound -3 and RightBound 5 place the prefab origin at
        // 10 and move the next spawn point to 15. PositionToDie is -25, which always equals
        // -RightBound - 20.
        var leftBoundPrefabPosition = _positionTogenerateObstacle - obstacle.Meta.LeftBound;

        var newObstacleInstance = Instantiate(obstacle.Obstacle, Vector3.zero, Quaternion.identity, _prefabsParentObject);
        newObstacleInstance.transform.localPosition = leftBoundPrefabPosition * Vector3.right;

        newObstacleInstance.SetActive(true);

        PrepareEndlessObstacle(newObstacleInstance);

        var rightBoundPosition = leftBoundPrefabPosition + obstacle.Meta.RightBound;

        _positionTogenerateObstacle = rightBoundPosition;

        var objectDestruction = newObstacleInstance.AddComponent<ObjectDestruction>();
        objectDestruction.Type = Enums.ObjectDestructionType.OnPosition;
        objectDestruction.PositionToDie = -rightBoundPosition + leftBoundPrefabPosition - 20;

    }


    private void PrepareEndlessObstacle(GameObject obstacle)
    {
        EnableLevelComponents(obstacle);
        DisableSlowMotionTriggers(obstacle);
        DisableTutorialTriggers(obstacle);


    }

    private void DisableSlowMotionTriggers(GameObject obstacle)
    {
        var slowMotionTriggers = obstacle.GetComponentsInChildren<SlowMotionTrigger>();
        for (int i = 0; i < slowMotionTriggers.Count(); i++)
        {
            Destroy(slowMotionTriggers[i]);
        }
    }

    private void DisableTutorialTriggers(GameObject obstacle)
    {
        var tutorialTriggers = obstacle.GetComponentsInChildren<TutorialTrigger>();
        for (int i = 0; i < tutorialTriggers.Count(); i++)
        {
            Destroy(tutorialTriggers[i]);
        }
    }

    private void EnableLevelComponents(GameObject containerGo)
    {
        var levelComponents = containerGo.GetComponentsInChildren<LevelComponent>();
        // All components are prepared before any is enabled, so enabling one can rely on every
        // component in the obstacle having been prepared.
        foreach (var component in levelComponents)
        {
            component.OnPrepareLevelSafe();
        }
        foreach (var component in levelComponents)
        {
            component.OnEnableSafe();
        }
    }

    private void PlaceDistanceFlag()
    {
        var bestDistance = GameManager.instance.GetEndlessDistanceRecord();
        // No flag is placed until a positive record exists.
        if (bestDistance <= 0 )
        {
            return;
        }
        var flag = Instantiate(DistanceFlagPrefab, Vector3.zero, Quaternion.identity, _prefabsParentObject);
        var positionOfPlayer = FindObjectOfType<PlayerController>().transform.position.x;
        // The local x is the record plus the player's world x. For example, a record of 300 with
        // the player at -5 puts the flag at 295 on the base.
        flag.transform.localPosition = (bestDistance + positionOfPlayer) * Vector3.right;

        flag.GetComponentInChildren<Text>().text = bestDistance + " m";
    }

	private ObstacleAndMeta GetMeasurmentObstacle()
	{
		return new ObstacleAndMeta
		{
			Obstacle = MeasurmentObstaclePrefab,
			Meta = TranslatePrefabBoundsToEndless(MeasurmentObstaclePrefab.GetComponent<PrefabBoundaries>())
		};
	}

    private ObstacleAndMeta GetCoinRandomizer()
	{
	    var coinRandomizer = ItemRandomizersPrefabs.RandomElement();
		return new ObstacleAndMeta
		{
            Obstacle = coinRandomizer,
            Meta = TranslatePrefabBoundsToEndless(coinRandomizer.GetComponent<PrefabBoundaries>())
		};
	}

    private PrefabBounds TranslatePrefabBoundsToEndless(PrefabBoundaries prefabBoundaries)
    {
        return new PrefabBounds
        {
            LeftBound = prefabBoundaries.LeftBoundRelative,
            RightBound = prefabBoundaries.RightBoundRelative
        };
    }
}
