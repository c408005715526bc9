/*
 * Drives one level from setup to end and talks to level parts only through Messenger events. On
 * Start it instantiates the level's prefabs, subscribes every LevelComponent to the LM_ events
 * with the listed types first, and broadcasts LM_PrepareLevel. A coroutine then waits for the
 * pre-level story and the shop, announces the movement type and runs the countdown, whose end
 * broadcasts LM_LevelStart. Pause calls, the player losing all lives and Finish become
 * LM_OnPauseToggle, LM_OnLevelLost and LM_OnLevelFinish for every subscribed part.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    /// <summary>
    /// Types whose components are subscribed before all other level components, in this order;
    /// matching is by exact type, so subclasses fall in with the rest.
    /// </summary>
    static readonly System.Type[] ScriptsExecutionOrder = {
        typeof(LevelPrefabManager),
        typeof(RandomHeightObstacle),
        typeof(ObstaclesManager),
        typeof(LevelStatisticsManager),
        typeof(LevelMeasurmentManager)
    };


    #region Level components manipulation
    private void Awake()
    {
        // A second manager in the scene destroys its own GameObject, so instance keeps pointing at
        // the first one.
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }


    #endregion Level components manipulation

    public bool IsLevelRunning;
    /// <summary>
    /// Set once LM_PrepareLevel has been sent; LevelSpawnableComponent checks it to decide whether
    /// to register itself when it is spawned later.
    /// </summary>
    public bool IsPostPrepareLevel;

    public Enums.LevelType LevelType;

    void Start()
    {
        IsLevelRunning = false;

        AddListenersToLevelMessages();
        // Runs in Start rather than Awake, so the Awake of LevelPrefabManager, LevelAssetsManager
        // and LevelDeserializer has already filled the singletons this step reads.
        InstanitiateLevel();

        BeginLevel();
    }

    private void InstanitiateLevel()
    {
        LevelPrefabManager.instance.InstanitiateAllObstacles();
    }

    private void BeginLevel()
    {
        PrepareLevelComponentsInOrder();
        Messenger.Broadcast(Message.PrepareLevel);

        // Raised only after the prepare broadcast, so components spawned from now on register
        // themselves and still get start, loss, finish and pause events.
        IsPostPrepareLevel = true;
        StartCoroutine("WaitForLevelStartCoroutine");
    }

    private void PrepareLevelComponentsInOrder()
    {
        var levelComponents = Extensions.FindObjectsOfTypeIncludingInactive<LevelComponent>();

        List<LevelComponent> orderedComponents = new List<LevelComponent>();

        foreach (var scriptType in ScriptsExecutionOrder)
        {
            var componentsOfType = levelComponents.Where(c => c.GetType().Equals(scriptType)).ToList();
            orderedComponents.AddRange(componentsOfType);
        }

        foreach (var component in orderedComponents)
        {
            AddListenersToLevelComponent(component);
        }


        // Everything not in the ordered list is subscribed afterwards; Except also drops duplicate
        // references.
        var restOfComponents = levelComponents.Except(orderedComponents).ToList();

        foreach (var component in restOfComponents)
        {
            AddListenersToLevelComponent(component);
        }

    }

    IEnumerator WaitForLevelStartCoroutine()
    {
        StoryBoardManager storyManager = FindObjectOfType<StoryBoardManager>();
        if (storyManager != null && storyManager.PreLevelStory != null)
        {
            yield return new WaitUntil(() => storyManager.PreLevelStory.Finished);
        }

        ShopManager shop = FindObjectOfType<ShopManager>();

        if (shop != null && shop.ShopIsAvailable)
        {
            yield return new WaitUntil(() => shop.Finished);
        }


        yield return new WaitForEndOfFrame();
        // Tells listeners the movement type saved in the user's settings before the countdown
        // begins.
        Messenger.Broadcast<Enums.PlayerMovementType>(Message.PlayerMovementTypeChanged, GameManager.instance.currentUserProgress.userSettings.movementType);
        LevelCountDown();
    }



    private void LevelCountDown()
    {
        Messenger.Broadcast(Message.StartCountdown);

        var countdown = GameObject.Find("CountDown_anim")?.GetComponent<TriggerableAnimation>();

        if (countdown == null)
        {
            StartLevel();
            return;
        }

        // StartLevel runs when the countdown animation reports its end, so IsLevelRunning stays
        // false for the whole countdown.
        countdown.AnimationEnded += StartLevel;
        countdown.BeginAnimation();
        //engines start sound (before countdown)
        FxSoundManager.instance.StartEngine();
    }

    private void StartLevel()
    {
        Messenger.Broadcast(Message.StartLevel);
        IsLevelRunning = true;
    }

    public void Register(LevelSpawnableComponent levelComponent)
    {
        // Objects spawned after preparation get no LM_PrepareLevel, since it has already been
        // sent; OnSpawn is called here instead.
        Messenger.AddListener(Message.StartLevel, levelComponent.OnLevelStartSafe);
        Messenger.AddListener(Message.LevelLost, levelComponent.OnLevelLostSafe);
        Messenger.AddListener(Message.FinishLevel, levelComponent.OnLevelFinishSafe);
        Messenger.AddListener<bool>(Message.PauseToggle, levelComponent.OnPauseToggleSafe);

        levelComponent.OnSpawnSafe();
    }

    private void AddListenersToLevelComponent(LevelComponent component)
    {
        Messenger.AddListener(Message.PrepareLevel, component.OnPrepareLevelSafe);
        Messenger.AddListener(Message.StartLevel, component.OnLevelStartSafe);
        Messenger.AddListener(Message.LevelLost, component.OnLevelLostSafe);
        Messenger.AddListener(Message.FinishLevel, component.OnLevelFinishSafe);
        Messenger.AddListener<bool>(Message.PauseToggle, component.OnPauseToggleSafe);
    }

    bool _isPaused;


    #region TimeScaleControl

    public void PauseToggle()
    {
        if (_isPaused)
            Resume();
        else
            Pause();
    }

    public void Pause()
    {
        if (!_isPaused)
        {
            // Listeners hear the pause before time stops; the guard keeps repeated calls from
            // broadcasting again.
            Messenger.Broadcast<bool>(Message.PauseToggle, true);
            _isPaused = true;
            Time.timeScale = 0;
        }
        IsLevelRunning = !_isPaused;
    }

    public void Resume()
    {
        if (_isPaused)
        {
            Messenger.Broadcast<bool>(Message.PauseToggle, false);
            _isPaused = false;
            Time.timeScale = 1;
        }
        IsLevelRunning = !_isPaused;
    }

    #endregion

    public void Finish()
    {
        Messenger.Broadcast(Message.FinishLevel);
    }

    private void AddListenersToLevelMessages()
    {
        // Loss is not decided here: it follows the player's PL_PlayerLostAllLifes message and is
        // relayed to every component as LM_OnLevelLost.
        Messenger.AddListener(Message.PlayerLostAllLifes, LevelLost);
    }

    private void LevelLost()
    {
        Messenger.Broadcast(Message.LevelLost);
    }
}
