/*
 * Prefabs are instantiated inactive under the level root's first child in LevelDeserializer order,
 * and that order must match LevelPrefabsMeta, since both are read by the same index. Scrolling
 * needs the level started and neither a level pause nor a prefab-only pause. Endless levels scroll
 * but never activate stored prefabs. Finishing or losing stops the scrolling and slides the root a
 * little further with iTween.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

// In charge of moving the level prefab and activating obstacles that are in range
public class LevelPrefabManager : LevelComponent
{
    public static LevelPrefabManager instance;

    private GameObject[] _allLevelPrefabs;

    private GameObject _instanitiatedLevelPrefab;
    private Transform _prefabsParentObject;

    private LevelDeserializer _serializedLevelContainer;

    public bool LevelStarted { get; private set; }

    public bool LevelPaused { get; private set; }

    public bool LevelPrefabPaused
    {
        get { return _levelPrefabPaused; }
    }

    private Rigidbody2D _levelPrefabRigid2d;
    private LevelSpeedManager _speedManager;

    private bool _levelFinished;
    /// <summary>
    /// Index of the next prefab to activate; it only grows, so prefabs are switched on strictly in
    /// list order.
    /// </summary>
    private int _currentPrefabIndex;
    private bool _isEndless;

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

    private void GetNeededObjectsReferences()
    {
        _serializedLevelContainer = LevelDeserializer.instance;

        _instanitiatedLevelPrefab = LevelAssetsManager.instance.LevelPrefab;
        _prefabsParentObject = _instanitiatedLevelPrefab.transform.GetChild(0);
        _levelPrefabRigid2d = _instanitiatedLevelPrefab.GetComponent<Rigidbody2D>();
    }

    protected override void OnPrepareLevel()
    {
        _speedManager = GetComponent<LevelSpeedManager>();
        _isEndless = LevelManager.instance.LevelType == Enums.LevelType.Endless;

        if (_isEndless)
            return;

        _allLevelPrefabs = _prefabsParentObject.GetFirstChildren(true).Select(c => c.gameObject).ToArray();

        // Switching each prefab on once and off again runs its Awake while it stays hidden until
        // its turn.
        _allLevelPrefabs.ToList().ForEach(p => p.SetActive(true));
        _allLevelPrefabs.ToList().ForEach(p => p.SetActive(false));

        //activates some tiles as static obstacles
        ActivateNewObstaclesIfNeeded(transform.position);
    }

    protected override void OnLevelStart()
    {
        LevelStarted = true;
        LevelPaused = false;
    }

    protected override void OnLevelFinish()
    {
        DelayedLevelFinish();
    }

    protected override void OnLevelLost()
    {
        // On a loss the slide starts one second later; a normal finish starts it at once.
        Invoke("DelayedLevelFinish", 1f);
    }

    protected override void OnPauseToggle(bool paused)
    {
        LevelPaused = paused;
    }

    private void DelayedLevelFinish()
    {
        // Stops FixedUpdate from moving the root, so the iTween move of 2 units left over 1 second
        // is not fought by MovePosition.
        _levelFinished = true;

        Hashtable ht = new Hashtable();

        ht.Add("x", -2);
        ht.Add("time", 1);
        ht.Add("easetype", iTween.EaseType.easeOutSine);

        iTween.MoveBy(_instanitiatedLevelPrefab.gameObject, ht);
    }

    void FixedUpdate()
    {
        if (_levelFinished)
            return;

        if (!_levelPrefabPaused && LevelStarted && !LevelPaused)
        {
            // Moves by speed times the fixed step, e.g. speed 5 with a 0.02 s step gives 0.1 units
            // left per call.
            var positionToMoveTo = _instanitiatedLevelPrefab.transform.position + Vector3.left * _speedManager.LevelSpeed * Time.fixedDeltaTime;
            _levelPrefabRigid2d.MovePosition(positionToMoveTo);

            if (!_isEndless)
                ActivateNewObstaclesIfNeeded(positionToMoveTo);
        }
    }

    public void InstanitiateAllObstacles()
    {
        GetNeededObjectsReferences();

        foreach (var levelPrefab in _serializedLevelContainer.LevelPrefabs)
        {
            var prefabInstance = Instantiate(levelPrefab, _prefabsParentObject);
            prefabInstance.gameObject.SetActive(false);
        }
    }

    #region Additions

    bool _levelPrefabPaused = false;

    /// <summary>
    /// Independent of the level pause: it halts only this scrolling and sends no message.
    /// </summary>
    public void PauseLevelPrefab()
    {
        _levelPrefabPaused = true;
    }

    public void ResumeLevelPrefab()
    {
        _levelPrefabPaused = false;
    }

    private void ActivateNewObstaclesIfNeeded(Vector3 levelPrefabPosition)
    {
        if (_serializedLevelContainer.LevelPrefabsMeta.Count <= _currentPrefabIndex)
            return;

        var prefabToActivateMeta = _serializedLevelContainer.LevelPrefabsMeta[_currentPrefabIndex];
        var activateThreshhold = -20f;

        // With the threshold of -20 this fires when root x plus the left bound is at most 20; for
        // a left bound of 30 that is once the root has reached x = -10.
        if (-prefabToActivateMeta.LeftBound >= (levelPrefabPosition.x + activateThreshhold))
        {
            var prefabToActivate = _allLevelPrefabs[_currentPrefabIndex];
            prefabToActivate.SetActive(true);
            EnableLevelComponents(prefabToActivate); //jakies skrypty poza awake i start

            var prefabDestroy = prefabToActivate.AddComponent<ObjectDestruction>();
            prefabDestroy.Type = Enums.ObjectDestructionType.OnPosition;
            // For a prefab at local x 0 with a right bound of 40 this gives 0 - 40 - 20 = -60.
            prefabDestroy.PositionToDie = prefabToActivate.transform.localPosition.x - (prefabToActivateMeta.RightBound) + activateThreshhold;

            _currentPrefabIndex++;
            // Recursing lets one call activate several prefabs that are already in range, as
            // happens at prepare time.
            ActivateNewObstaclesIfNeeded(levelPrefabPosition);
        }
    }

    private void EnableLevelComponents(GameObject containerGo)
    {
        var levelComponents = containerGo.GetComponentsInChildren<LevelComponent>();

        foreach (var sc in levelComponents)
        {
            sc.OnEnableSafe();
        }
    }

    public int GetPointsPrefabsCount()
    {
        // Counts special coins under the whole level root, including inactive ones.
        return _instanitiatedLevelPrefab.GetComponentsInChildren<Coin>(true).Count(coin => coin.coinType == Enums.CoinType.special);
    }
    #endregion
}
