/*
 * Holds the game-wide state that outlives scene loads: the active profile and its progress, the
 * current stage and level, the ship unlock rules and the build settings. It keeps one instance
 * that is not destroyed on load. Whenever the main menu scene loads, it restores any menu state
 * saved by SetLoadMainMenuParameters and starts optional server requests. Levels report results
 * through SetStarsAndCoins, SetEndlessDistance and the coin setters, which change
 * currentUserProgress in memory. SavePlayerData writes that progress to the profile's files; among
 * other places, this happens on a profile switch, a return to the level panel, a server sync and
 * quit.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Combines the application version with BuildNumber, read through the static instance.
    /// </summary>
    public string ApplicationVersion
    {
        get
        {
            return Application.version + "." + GameManager.instance.BuildNumber;
        }
    }
    public static GameManager instance;

    bool appStared = false;

    public string BuildNumber;

    public Profil currentProfil;
    public UserProgress currentUserProgress;

    public int currentStage;
    public int currentLevel;

    [Header("Measurment settings")]
    [Header("Wartości max dla tych paramertów to [1-4] (włącznie)")]
    public int[] heightChanges;

    public List<ShipInfo> allShipInfo;
    public int numberOfStages = 3;
    public int numberOfLevels = 13;
    public int specialCoinValue = 20;
    [Range(0, 1)]
    public float nextStageTreshold = 0.6f;

    //settings getters
    public bool music
    {
        get
        {
            return currentUserProgress.userSettings.music;
        }
    }
    public bool fx
    {
        get
        {
            return currentUserProgress.userSettings.fx;
        }
    }
    public bool fps
    {
        get
        {
            return currentUserProgress.userSettings.fps;
        }
    }
    public float gameSpeedSelected
    {
        get
        {
            return currentUserProgress.userSettings.gameSpeed.Remap(1,10,4,5);
        }
    }
    public int gameDifficulty
    {
        get
        {
            return currentUserProgress.userSettings.gameDifficulty;
        }
    }

    /// <summary>
    /// The flag is stored in PlayerPrefs as 1 or 0, so it survives restarts. It is set only after a
    /// successful send, so a failed send is retried on a later main menu load.
    /// </summary>
    private bool _userInfoSent
    {
        get
        {
            return PlayerPrefs.GetInt("UserInfoSent", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("UserInfoSent", value ? 1 : 0);
        }
    }

    /// <summary>
    /// Holds the stage and level captured before returning to the main menu. OnSceneChange consumes
    /// it.
    /// </summary>
    private LoadMainMenuParameters _mainMenuParameters;
    [HideInInspector]
    public bool showShipSelection;
    [HideInInspector]
    public bool showBonusShip;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Application.targetFrameRate = 60;


        // Only the surviving instance subscribes, because duplicates return before this point, so
        // OnSceneChange runs once per scene load.
        SceneManager.sceneLoaded += OnSceneChange;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // appStared stops this instance from showing the profile panel again. The individual path
        // also requires a ProfilManager to exist.
        if (BuildManager.instance.configuration.marketDestynation == Enums.MarketDestynation.instytution && !appStared)
        {
            ProfilManager.instance.ShowProfilePanel();
            appStared = true;
        }
        if (BuildManager.instance.configuration.marketDestynation == Enums.MarketDestynation.individual && ProfilManager.instance != null)
        {
            ProfilManager.instance.StartIndividual();
        }
    }

    //build number based on current date
    public void GenerateBuildNumber()
    {
        // Produces eight zero-padded digits, two each for month, day, hour and minute.
        BuildNumber = DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00");
    }

    public void ClearAllPrefs()
    {
        PlayerPrefs.DeleteAll();
        LoadPlayerData();
        Debug.Log("PLayerPrefs Cleared!");
    }

    public void LoadNextLevel()
    {
        // With 13 levels, levels 0 to 11 move to the next level of the same stage, and level 12
        // moves to level 0 of the next stage. Nothing loads if the target is locked or no stage
        // follows.
        if (numberOfLevels - 1 > currentLevel)
        {
            if (currentUserProgress.GetStars(currentStage, currentLevel + 1) != Enums.LevelState.locked)
                LoadLevel(currentStage, currentLevel + 1);
        }
        else
        {
            if (numberOfStages - 1 > currentStage)
            {
                if (currentUserProgress.GetStars(currentStage + 1, 0) != Enums.LevelState.locked)
                    LoadLevel(currentStage + 1, 0);
            }
        }
    }

    //lvl to load
    public void LoadLevel(int stage, int level, Enums.LevelType levelType = Enums.LevelType.Normal)
    {
        // Scene names start with W0 and the one-based stage, then _Boss, _Endless, or _Lvl with a
        // two-digit one-based level. Stage 0 level 4 gives W01_Lvl05, level 9 gives W01_Lvl10, and
        // an endless level in stage 1 gives W02_Endless.
        string lvlName = "W0" + (stage + 1).ToString();
        if (levelType == Enums.LevelType.Boss)
        {
            lvlName += "_Boss";
        }
        else if(levelType == Enums.LevelType.Endless)
        {
            lvlName += "_Endless";
        }
        else
        {
            lvlName += "_Lvl";
            if (level < 9)
            {
                lvlName += "0";
            }
            lvlName += (level + 1).ToString();
        }
        Debug.Log("LoadLevel: " + lvlName);
        // The current level is set before loading, so the new scene's results are stored under it.
        SetCurrentLevel(stage, level);
        MainMenuController.instance.OpenLoadingPanel();
        StartCoroutine(LoadYourAsyncScene(lvlName));
    }

    IEnumerator LoadYourAsyncScene(string lvlName)
    {
        yield return new WaitForSeconds(0.5f);

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(lvlName);
        
        while (!asyncLoad.isDone)
        {
            // Unity reports load progress only up to 0.9 until the scene activates. Dividing by
            // 0.9 and clamping maps it to 0 to 1, so 0.45 shows as 0.5.
            MainMenuController.instance.UpdateLoadingPanel(Mathf.Clamp01(asyncLoad.progress / .9f));
            yield return null;
        }

    }

    internal void SetCurrentProfil(Profil profil)
    {
		// Saves the outgoing profile's progress before switching; otherwise unsaved changes would
		// be lost when the new profile's data replaces currentUserProgress.
		this.SavePlayerData ();

        currentProfil = profil;

        LoadPlayerData();
        MainMenuController.instance.RefreshAndPlayMusic();
    }
    internal void LoadPlayerData()
    {
        currentUserProgress = UserProgressFilesManager.LoadProfilProgress(currentProfil, numberOfStages, numberOfLevels);
    }
    public void SavePlayerData()
    {
        UserProgressFilesManager.SaveProfilProgress(currentProfil, currentUserProgress);
    }

    public void SelectShipByIndex(int shipIndex)
    {
        currentUserProgress.SelectShip(shipIndex);
        MainMenuController.instance.UpdatePlayerData();
    }

    internal bool IsNewShipAvailable()
    {
        // Returns true at the first ship not yet unlocked whose own unlock method is satisfied.
        // LevelEnd ships count only while the current stage and level match theirs.
        var numberOfStars = currentUserProgress.GetNumbersOfSuperStars();
        var numberOfSpecialCoins = currentUserProgress.GetNumbersOfSpecialCoins();
        for (int i = 0; i < allShipInfo.Count; i++)
        {
            if (allShipInfo[i].isUnlockInThisGame)
            {
                continue;
            }

            if (allShipInfo[i].unlockMethod == Enums.UnlockMethod.Stars && allShipInfo[i].starPriceUnlock <= numberOfStars)
            {
                return true;
            }
            if (allShipInfo[i].unlockMethod == Enums.UnlockMethod.SpecialCoins && allShipInfo[i].specialCoinPriceUnlock <= numberOfSpecialCoins)
            {
                return true;
            }
            if (allShipInfo[i].unlockMethod == Enums.UnlockMethod.LevelEnd && currentStage == allShipInfo[i].stageUnlock && currentLevel == allShipInfo[i].levelUnlock)
            {
                return true;
            }
            if(allShipInfo[i].unlockMethod == Enums.UnlockMethod.OtherEvent && allShipInfo[i].eventOccurred)
            {
                return true;
            }
        }

        return false;
    }

    public void UnlockShipByEvent(int shipIndex)
    {

        // Only marks the event, which IsNewShipAvailable then counts for OtherEvent ships. Nothing
        // changes if the ship's enum is already among the unlocked ships.
        if (allShipInfo[shipIndex].unlockMethod == Enums.UnlockMethod.OtherEvent && !currentUserProgress.unlockShips.Contains(allShipInfo[shipIndex].shipEnum))
        {
            allShipInfo[shipIndex].eventOccurred = true;
        }
    }

    public void SetCurrentLevel(int stage, int level)
    {
        currentStage = stage;
        currentLevel = level;
    }

    public void SetStarsAndCoins(int _numberOfStars, int _numberOfCoins, int _numberOfLostLife)
    {
        // A perfect run adds a bonus star: 3 stars with no lost life stores 4, while 3 stars with
        // a lost life stores 3.
        int _bonusStar = 0;
        if (_numberOfStars == 3)
        {
            _bonusStar = _numberOfLostLife == 0 ? 1 : 0;
        }

        currentUserProgress.numberOfCoins += _numberOfCoins;

        currentUserProgress.UpdateStars(currentStage, currentLevel, _numberOfStars + _bonusStar);

        // In free builds, level index 6 does not unlock its successor, and stage unlocking is
        // skipped altogether.
        if (!(currentLevel == 6 && BuildManager.instance.configuration.buildType == Enums.BuildType.Free))
        {
            TryUnlockNextLevel();
        }

        if (BuildManager.instance.configuration.buildType != Enums.BuildType.Free)
        {
            TryUnlockNextStage();
        }
    }

    public void SetCoinsAfterEndless(int _numberOfCoins)
    {
        currentUserProgress.numberOfCoins += _numberOfCoins;
    }

    public void SetCoinsAfterLoseLevel(int _numberOfCoins)
    {
        currentUserProgress.numberOfCoins += _numberOfCoins;
    }

    public void SetTotalTimePlayed(float levelTimePlayed)
    {
        currentUserProgress.totalTimePlayed += levelTimePlayed;
    }

	public void SetEndlessDistance(int distance)
	{
		// Records are kept per stage and are only ever raised.
		if (distance > currentUserProgress.endlessRecords [currentStage]) 
		{
			currentUserProgress.endlessRecords [currentStage] = distance;
		}
	}
    
    public float GetEndlessDistanceRecord()
    {
        return currentUserProgress.endlessRecords[currentStage];
    }

    private void TryUnlockNextLevel()
    {
        if (currentLevel < numberOfLevels - 1)
        {
            if (currentUserProgress.GetStars(currentStage, currentLevel + 1) == Enums.LevelState.locked)
                currentUserProgress.SetLevelState(currentStage, currentLevel + 1, Enums.LevelState.unlocked);
        }
    }

    private void TryUnlockNextStage()
    {
        int nextStage = currentStage + 1;
        if (nextStage >= numberOfStages)
            return;
        // Requires level index 11 of the current stage to be completed with any star state.
        var currentStageFinishedState = currentUserProgress.GetStars(currentStage, 11);
        if (currentStageFinishedState == Enums.LevelState.stars_1 || currentStageFinishedState == Enums.LevelState.stars_2 || currentStageFinishedState == Enums.LevelState.stars_3 || currentStageFinishedState == Enums.LevelState.stars_4)
        {
            if (currentUserProgress.GetStars(nextStage, 0) == Enums.LevelState.locked)
            {
                // With 13 levels the maximum is 36, and the default threshold of 0.6 gives 21.6.
                // At least 22 stars in the stage are therefore needed to unlock level 0 of the
                // next stage.
                var maxStarCount = 3 * (numberOfLevels - 1);
                float actualStarCount = 0f;
                var starsPerStage = instance.currentUserProgress.GetNumberOfStarsPerStage();
                actualStarCount = starsPerStage[currentStage];

                if (actualStarCount > (maxStarCount * nextStageTreshold))
                {
                    currentUserProgress.SetLevelState(nextStage, 0, Enums.LevelState.unlocked);
                }
            }
        }
    }

    public void SetLoadMainMenuParameters(bool showNextStageAnim, bool showSettings)
    {
        _mainMenuParameters = new LoadMainMenuParameters()
        {
            ActualStage = currentStage,
            PreviousLevel = currentLevel,
            showNextStage = showNextStageAnim,
            showSettings = showSettings
        };
    }

    private void OnSceneChange(Scene scene, LoadSceneMode loadSceneMode)
    {
        if (scene.name == "MainMenu")
        {
            // Parameters exist only after SetLoadMainMenuParameters and are cleared here. On the
            // ship-selection path they are kept, so a later main menu load still sees them.
            if (_mainMenuParameters != null)
            {
                if (showShipSelection)
                {
                    if (_mainMenuParameters.ActualStage == 1)
                    {
                        MainMenuController.instance.ChangeStage(1);
                    }
                    MainMenuController.instance.OpenSelectShipFromOtherScene();
                    showShipSelection = false;
                }
                else
                {
                    MainMenuController.instance.OpenLevelPanelFromOtherScene(_mainMenuParameters.ActualStage, _mainMenuParameters.showNextStage, _mainMenuParameters.showSettings);
                    _mainMenuParameters = null;
                    SavePlayerData();
                }
            }

            // Both network checks run on every main menu load. Each skips itself when already
            // completed or offline, and the second also skips in free builds.
            SendUserInfo();
            CheckPlayedLiveFree();
        }
    }

    private void SendUserInfo()
    {
        if (!_userInfoSent && Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine("SendUserInfoCoroutine");
        }
    }

    private IEnumerator SendUserInfoCoroutine()
    {
        var request = KalkuliloServer.GetPostUserInfoRequest(GetUserInfo());

        yield return request.SendWebRequest();
        if (!request.isNetworkError && !request.isHttpError)
        {
            _userInfoSent = true;
        }
    }

    private UserInfoDTO GetUserInfo()
    {
        return new UserInfoDTO
        {
            DeviceModel = SystemInfo.deviceModel,
            OperatingSystem = SystemInfo.operatingSystem,
            ProcessorCount = SystemInfo.processorCount,
            ProcessorFrequency = SystemInfo.processorFrequency,
            SystemMemory = SystemInfo.systemMemorySize,
            SystemLanguage = Application.systemLanguage.ToString()
        };
    }
    private void CheckPlayedLiveFree()
    {
        if (BuildManager.instance.configuration.buildType != Enums.BuildType.Free && !Flags.Check(Flag.CheckPlayedLiveFree) && Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine("CheckPlayedLiveFreeCoroutine");
        }
    }
    public void GetUserProgress()
    {
        if (BuildManager.instance.configuration.buildType != Enums.BuildType.Free && !Flags.Check(Flag.UserProgressGet))
        {
            StartCoroutine("GetUserProgressCoroutine");
        }
        // The flag is set even when no request starts. While it stays set, the progress fetch is
        // attempted at most once and a failed fetch is not retried.
        Flags.Set(Flag.UserProgressGet, true);

    }

    private IEnumerator CheckPlayedLiveFreeCoroutine()
    {
        var request = KalkuliloServer.GetCheckUserPlayedLiveFree();
        yield return request.SendWebRequest();

        if (!request.isNetworkError && !request.isHttpError)
        {
            var responseObject = JsonUtility.FromJson<SimpleResponse<bool>>(request.downloadHandler.text);
            // A true result flags ship index 2 as earned by an event, marks the check done and
            // asks the menu to show the bonus ship. A false result or an error leaves the check to
            // run again.
            if (responseObject.Result)
            {
                UnlockShipByEvent(2);
                Flags.Set(Flag.CheckPlayedLiveFree, true);
                showBonusShip = true;
            }
        }
    }
    private IEnumerator GetUserProgressCoroutine()
    {
        var request = KalkuliloServer.GetUserProgressFree();
        yield return request.SendWebRequest();

        if (!request.isNetworkError && !request.isHttpError)
        {
            var responseObject = JsonUtility.FromJson<SimpleResponse<UserProgressDTO>>(request.downloadHandler.text);

            // An empty progress list ends the coroutine without touching local progress.
            if (responseObject.Result.Progress.Length == 0)
            {
                yield break;
            }

            foreach (var progress in responseObject.Result.Progress)
            {
                // Each entry writes a star value to stage 0: its special coins plus one if its
                // star was earned.
                currentUserProgress.UpdateStars(0, progress.LevelNumber, progress.SpecialCoinsCollected + (progress.GotStar ? 1 : 0));
            }
            // Unlocks the level after the highest reported one and replaces the coin total with
            // 100 per entry. For example, entries for levels 0, 1 and 2 unlock level 3 and set 300
            // coins.
            currentUserProgress.SetLevelState(0, responseObject.Result.Progress.Max(l => (l.LevelNumber+1)), Enums.LevelState.unlocked);
            currentUserProgress.numberOfCoins = responseObject.Result.Progress.Count() * 100;

            SavePlayerData();
            MainMenuController.instance.UpdatePlayerData();
        }
    }


    public void OnApplicationQuit()
    {
        // PlayerPrefs.Save flushes preferences, such as the user info flag, to disk.
        SavePlayerData();
        PlayerPrefs.Save();
    }
}
