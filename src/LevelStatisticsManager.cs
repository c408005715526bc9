/*
 * Collects per-level play statistics in a single scene instance and turns them into a
 * LevelStatisticsDTO when the level ends. OnPrepareLevel subscribes to coin, hit, extended-hit and
 * equation messages, and each one updates a counter. OnLevelStart stamps the start time and starts
 * FPS sampling. Update adds unscaled play time only while the level runs unpaused. The loss,
 * finish and boss-finish handlers stop the clock and push coins and time to GameManager. They then
 * build the DTO, which GetLevelStatistics returns afterwards and which stays null before then.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class LevelStatisticsManager : LevelComponent
{
    /// <summary>
    /// Set by the first Awake; a later duplicate destroys its own GameObject instead of replacing
    /// it.
    /// </summary>
    public static LevelStatisticsManager instance;

    List<string> _obstaclesHit = new List<string>();
    private DateTime _levelStartTime;
    private int _levelMaxPoints;
    private int _normalCoinGot;
    private int _specialCoinGot;
    private int _numberOfLostLife;
    private int _additionOperationsCorrectSolved;
    private int _substractionOperationsCorrectSolved;

    /// <summary>
    /// Uses unscaled seconds, so slow motion that changes Time.timeScale does not shorten the
    /// recorded play time.
    /// </summary>
    private float _levelTotalTimePlayed;
    /// <summary>
    /// This is the only switch for both the play-time clock in Update and FPS sampling; pausing and
    /// every end-of-level handler turn it off.
    /// </summary>
    private bool _incrementTimePlayed;

    /// <summary>
    /// Ends the FPS coroutine loop at its next wake-up.
    /// </summary>
    private bool _levelFinished;

    List<int> _fpsMeasurments = new List<int>();
    WaitForSeconds _wait = new WaitForSeconds(2f);
    FPSCounter _fpsCounter;

    public float LeveLTimePlayed { get { return _levelTotalTimePlayed; } }
    LevelStatisticsDTO _levelStatistics;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }

    protected override void OnPrepareLevel()
    {
        Messenger.AddListener<int, Enums.CoinType>(Message.PlayerGotCoin, OnGotCoin);
        Messenger.AddListener(Message.PlayerHitTower, OnPlayerDied);
        Messenger.AddListener<Collider2D>(Message.PlayerHitTowerExtended, SaveHitTowerInfo);
        Messenger.AddListener<Enums.EquationType>(Message.PlayerSolvedEquation, OnPlayerSolvedEquation);

        _fpsCounter = FindObjectOfType<FPSCounter>();

        _levelFinished = false;
        GetActualLevelInfo();
    }

    protected override void OnLevelStart()
    {
        _levelStartTime = DateTime.Now;
        _incrementTimePlayed = true;
        // _incrementTimePlayed is already true here, so the coroutine records one sample
        // immediately and then one every two seconds.
        StartCoroutine("FpsMeasurmentCoroutine");
    }

    protected override void OnPauseToggle(bool paused)
    {
        _incrementTimePlayed = !paused;
    }

    protected override void OnLevelLost()
    {
        _incrementTimePlayed = false;
        _levelFinished = true;
        // A profile id of 0 gets no coins or time saved.
        if (GameManager.instance != null && GameManager.instance.currentProfil.profilId != 0)
        {
            // Endless coins are credited once, below.
            if (LevelManager.instance.LevelType != Enums.LevelType.Endless)
                GameManager.instance.SetCoinsAfterLoseLevel(_normalCoinGot);
            GameManager.instance.SetTotalTimePlayed(_levelTotalTimePlayed);
        }

        if (LevelManager.instance.LevelType == Enums.LevelType.Endless)
        {
            GameManager.instance.SetCoinsAfterEndless(_normalCoinGot);
        }

        _levelStatistics = GetLevelStatisticsToSend(false);
    }

    protected override void OnLevelFinish()
    {
        _incrementTimePlayed = false;
        _levelFinished = true;
        Debug.Log("Zebrano " + _normalCoinGot + " monet!");
        if (GameManager.instance != null && GameManager.instance.currentProfil.profilId != 0)
        {
            // Passes the special-coin count as the first argument, where the boss variant passes a
            // fixed 3.
            GameManager.instance.SetStarsAndCoins(_specialCoinGot, _normalCoinGot, _numberOfLostLife);            
            GameManager.instance.SetTotalTimePlayed(_levelTotalTimePlayed);
        }

        _levelStatistics = GetLevelStatisticsToSend(true);
    }

    public void OnBossLevelFinish()
    {
        _incrementTimePlayed = false;
        _levelFinished = true;
        Debug.Log("Zebrano " + _normalCoinGot + " monet!");
        // Unlike the normal finish, this path skips the profile-id check.
        if (GameManager.instance != null)
        {
            GameManager.instance.SetStarsAndCoins(3, _normalCoinGot, _numberOfLostLife);
            GameManager.instance.SetTotalTimePlayed(_levelTotalTimePlayed);
        }

        _levelStatistics = GetLevelStatisticsToSend(true);
    }

    void Update()
    {
        if (_incrementTimePlayed)
        {
            _levelTotalTimePlayed += Time.unscaledDeltaTime;
        }
    }

    private void OnGotCoin(int unused, Enums.CoinType coinType)
    {
        switch (coinType)
        {
            case Enums.CoinType.normal:
                _normalCoinGot++;
                break;
            case Enums.CoinType.special:
                _specialCoinGot++;
                // A special coin also counts toward normal coins; if specialCoinValue were 5, one
                // special coin would give special +1 and normal +5.
                _normalCoinGot += GameManager.instance.specialCoinValue;
                break;
            default:
                break;
        }
    }

    private void OnPlayerSolvedEquation(Enums.EquationType equationType)
    {
        if (equationType == Enums.EquationType.Addition)
        {
            _additionOperationsCorrectSolved++;
        }
        else
        {
            _substractionOperationsCorrectSolved++;
        }
    }

    private void OnPlayerDied()
    {
        _numberOfLostLife++;
    }

    public int GetPlayerLifeLostCount()
    {
        return _numberOfLostLife;
    }

    public float GetLevelPointsCorectness()
    {
        // This is the share of the level's point prefabs collected as special coins; with 4
        // special coins out of 8 prefabs it returns 0.5.
        return (float)_specialCoinGot / (float)_levelMaxPoints;
    }

    private void GetActualLevelInfo()
    {
        // The denominator for GetLevelPointsCorectness is read once, when the level is prepared.
        _levelMaxPoints = FindObjectOfType<LevelPrefabManager>().GetPointsPrefabsCount();
    }

    private IEnumerator FpsMeasurmentCoroutine()
    {
        while (!_levelFinished)
        {
            if(_incrementTimePlayed)
                _fpsMeasurments.Add(_fpsCounter.AverageFPS);
            yield return _wait;
        }
    }

    private void SaveHitTowerInfo(Collider2D obstacleHit)
    {
        // RandomHeightObstacle is checked before ItemRandomizer; a hit matching neither is not
        // recorded, so this list can be shorter than the lives-lost count.
        var parentObstacle = obstacleHit.GetComponentInParent<RandomHeightObstacle>();
        if(parentObstacle != null)
        {
            _obstaclesHit.Add(parentObstacle.gameObject.name);
            return;
        }

        var itemRandomizer = obstacleHit.GetComponentInParent<ItemRandomizer>();
        if(itemRandomizer != null)
        {
            _obstaclesHit.Add(itemRandomizer.gameObject.name);
        }
    }

    private LevelStatisticsDTO GetLevelStatisticsToSend(bool levelFinished)
    {
        StringBuilder lifeLostObstacleSb = new StringBuilder();
        // Joins the names with "; " and leaves no trailing separator, e.g. A, B, C becomes "A; B;
        // C".
        for (int i = 0; i < _obstaclesHit.Count; i++)
        {
            lifeLostObstacleSb.Append(_obstaclesHit[i]);
            if (i < _obstaclesHit.Count - 1)
            {
                lifeLostObstacleSb.Append("; ");
            }
        }

        // This is an integer mean, truncated, e.g. samples 59, 60, 60 sum to 179 and give 59; it
        // needs at least one sample in the list.
        int averageFps = _fpsMeasurments.Sum() / _fpsMeasurments.Count;

        return new LevelStatisticsDTO
        {
            appVersion = GameManager.instance.ApplicationVersion,
            profileId = GameManager.instance.currentProfil.profilId,
            worldId = GameManager.instance.currentStage,
            levelId = GameManager.instance.currentLevel,
            levelStartTime = _levelStartTime.ToFileTimeUtc(),
            lifesLost = _numberOfLostLife,
            lifesLostOnObstacles = lifeLostObstacleSb.ToString(),
            levelFinished = levelFinished,
            normalCoinsGot = _normalCoinGot,
            specialCoinsGot = _specialCoinGot,
            additionOperationsCorrectSolved = _additionOperationsCorrectSolved,
            substractionOperationsCorrectSolved = _substractionOperationsCorrectSolved,
            averageFrameRate = averageFps,
            controlType = GameManager.instance.currentUserProgress.userSettings.movementType.ToString()
        };
    }

    public LevelStatisticsDTO GetLevelStatistics()
    {
        return _levelStatistics;
    }
}
