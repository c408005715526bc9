/*
 * Holds one player's saved progress: settings, level states, per-stage endless records, unlocked
 * shop power-ups and ships, coins, selected ship, play time and a session counter. Level states
 * live in one flat list indexed stage * numberOfLevelPerStage + lvl, and every level query below
 * uses that formula. The constructors seed defaults that depend on the build type read from
 * BuildManager.instance.configuration. The two private counters are private fields without
 * SerializeField, so JsonUtility does not save them; only CreateLvlStates sets them, and the star
 * totals read them.
 */
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public class UserProgress
{
    //settings
    public UserSettings userSettings;

    //lvlStates
    public List<Enums.LevelState> lvlStates;

    //endless
    public List<int> endlessRecords;

    /// <summary>
    /// For Developer builds CreateLvlStates fills this with ten power-ups; for other builds it
    /// starts empty.
    /// </summary>
    public List<Enums.PowerUpType> unlockInShop;

    /// <summary>
    /// Created only for Developer builds, so for other builds it is still null after construction.
    /// </summary>
    public List<Enums.Ships> unlockShips;

    //śledzenie
    public List<string> seenCharts;

    //Coins
    public int numberOfCoins;

    //Selected Ship
    public int selectedShipId;


    //Gameplay Timer
    public float totalTimePlayed; //seconds

    //Session Id
    public int sessionId;

    #region private fields
    /// <summary>
    /// Stride of the flat lvlStates index; e.g. with 10 levels per stage, stage 2 level 3 is entry
    /// 23.
    /// </summary>
    int numberOfLevelPerStage;
    int numberOfStages;
    #endregion

    //constructors
    public UserProgress()
    {
        // With no GameManager instance nothing is seeded, so the lists and settings stay null.
        if (GameManager.instance != null)
        {
            CreateLvlStates(GameManager.instance.numberOfStages, GameManager.instance.numberOfLevels);
            CreateUserSettings();
        }
    }

    public UserProgress(int _numberOfStages, int _numberOfLevelPerStage)
    {
        CreateLvlStates(_numberOfStages, _numberOfLevelPerStage);
        CreateUserSettings();
    }


    void CreateUserSettings()
    {
        userSettings = new UserSettings();
        userSettings.fps = false;
        userSettings.fx = true;
        userSettings.music = true;
        userSettings.gameSpeed = 5.5f;
        userSettings.gameDifficulty = 1;
        userSettings.movementType = Enums.PlayerMovementType.swipeAndTap;
    }

    void CreateLvlStates(int _numberOfStages, int _numberOfLevelPerStage)
    {
        numberOfLevelPerStage = _numberOfLevelPerStage;
        numberOfStages = _numberOfStages;
        lvlStates = new List<Enums.LevelState>();

        endlessRecords = new List<int>();

        unlockInShop = new List<Enums.PowerUpType>();

        seenCharts = new List<string>();

        numberOfCoins = 0;
        selectedShipId = 0;


        // E.g. 3 stages of 10 levels give 30 entries; entry 0 is unlocked and the loop fills
        // entries 1 to 29.
        int listSize = _numberOfStages * _numberOfLevelPerStage;
        Enums.BuildType buildType = BuildManager.instance.configuration.buildType;

        lvlStates.Add(Enums.LevelState.unlocked);

        for (int i = 1; i < listSize; i++)
        {
            switch (buildType)
            {
                case Enums.BuildType.Free:
                    // In Free builds flat entries 1 to 5 are locked and all later ones unavaible,
                    // so only the first six levels overall can open, regardless of stage
                    // boundaries.
                    if (i < 6)
                    {
                        lvlStates.Add(Enums.LevelState.locked);
                    }
                    else
                    {
                        lvlStates.Add(Enums.LevelState.unavaible);
                    }
                    break;
                case Enums.BuildType.Premium:
                    lvlStates.Add(Enums.LevelState.locked);
                    break;
                case Enums.BuildType.Developer:
                    {
                        // Developer builds get 2999 coins and one star on every level after the
                        // first.
                        numberOfCoins = 2999;
                        lvlStates.Add(Enums.LevelState.stars_1);
                    }
                    break;
                default:
                    break;
            }
        }

        if (buildType == Enums.BuildType.Developer)
        {
            unlockShips = new List<Enums.Ships>();
            unlockShips.Add(Enums.Ships.Ball);
            unlockShips.Add(Enums.Ships.Bumblebee);
            unlockShips.Add(Enums.Ships.Firefly);
            unlockShips.Add(Enums.Ships.Hornet);
            unlockShips.Add(Enums.Ships.Porcee);
            unlockShips.Add(Enums.Ships.Roadhog);
            unlockShips.Add(Enums.Ships.Rust);
            unlockShips.Add(Enums.Ships.Schnurrbart);
            unlockShips.Add(Enums.Ships.Wannolot);


            unlockInShop = new List<Enums.PowerUpType>();

            unlockInShop.Add(Enums.PowerUpType.coinMagnet);
            unlockInShop.Add(Enums.PowerUpType.shield);
            unlockInShop.Add(Enums.PowerUpType.slowMo);
            unlockInShop.Add(Enums.PowerUpType.speedDown);
            unlockInShop.Add(Enums.PowerUpType.antyProjectile);
            unlockInShop.Add(Enums.PowerUpType.coinMagnet_x2);
            unlockInShop.Add(Enums.PowerUpType.shield_x2);
            unlockInShop.Add(Enums.PowerUpType.antyTurretGun);
            unlockInShop.Add(Enums.PowerUpType.slowMo_x2);
            unlockInShop.Add(Enums.PowerUpType.magnetGun);
        }

        // One endless record per stage, starting at zero.
        for (int i = 0; i < _numberOfStages; i++)
        {
            endlessRecords.Add(0);
        }
    }


    public void UpdateSettings(bool fx, bool music, bool fps, float gameSpeed, int gameDifficulty, Enums.PlayerMovementType movementType)
    {
        userSettings.fx = fx;
        userSettings.music = music;
        userSettings.fps = fps;
        userSettings.gameSpeed = gameSpeed;
        userSettings.gameDifficulty = gameDifficulty;
        userSettings.movementType = movementType;
    }

    /// <summary>
    /// Keeps the best result. Example: stored stars_3 with numberOfStars 2 returns unchanged, while
    /// 4 writes stars_4. Passing 0 to a level with zero stars, including a locked or unavaible one,
    /// sets it to unlocked. Values above 4 or below 0 change nothing.
    /// </summary>
    public void UpdateStars(int stage, int lvl, int numberOfStars)
    {
        int currentStars = GetStars(stage, lvl, true);

        if (currentStars > numberOfStars && currentStars != 0)
        {
            return;
        }




        switch (numberOfStars)
        {
            case 0:
                lvlStates[stage * numberOfLevelPerStage + lvl] = Enums.LevelState.unlocked;
                break;
            case 1:
                lvlStates[stage * numberOfLevelPerStage + lvl] = Enums.LevelState.stars_1;
                break;
            case 2:
                lvlStates[stage * numberOfLevelPerStage + lvl] = Enums.LevelState.stars_2;
                break;
            case 3:
                lvlStates[stage * numberOfLevelPerStage + lvl] = Enums.LevelState.stars_3;
                break;
            case 4:
                lvlStates[stage * numberOfLevelPerStage + lvl] = Enums.LevelState.stars_4;
                break;
            default:
                break;
        }



    }

    public int GetNextSessionId()
    {
        // Pre-increment, so the first call on a fresh object returns 1, and the stored value
        // advances with every call.
        return ++sessionId;
    }

    #region private methods
    /// <summary>
    /// A call with two arguments binds to this overload and returns the stored LevelState; the
    /// int-returning overload needs the third argument.
    /// </summary>
    internal Enums.LevelState GetStars(int stage, int lvl) { return lvlStates[stage * numberOfLevelPerStage + lvl]; }

    internal bool IsPrevLevelUnlocked(int currentStage, int currentLvl)
    {
        // Steps back one flat index, so level 0 of stage 1 checks the last level of stage 0; at
        // stage 0 level 0 the index is -1 and the list indexer throws.
        int prevLvlStateID = currentStage * numberOfLevelPerStage + currentLvl;
        int prevLvl = prevLvlStateID -1;

        if (lvlStates[prevLvl] == Enums.LevelState.locked || lvlStates[prevLvl] == Enums.LevelState.unavaible)
        {
            return false;
        }

        return true;
    }

    internal bool IsLevelUnlocked(int stage, int lvl)
    {
        int lvlStateId = stage * numberOfLevelPerStage + lvl;

        if (lvlStates[lvlStateId] == Enums.LevelState.locked || lvlStates[lvlStateId] == Enums.LevelState.unavaible)
        {
            return false;
        }

        return true;
    }

    internal bool IsLevelDone(int currentStage, int currentLvl)
    {
        int lvlStateId = currentStage * numberOfLevelPerStage + currentLvl;

        // A level counts as done only when it holds one of the star states.
        if (lvlStates[lvlStateId] == Enums.LevelState.locked || 
            lvlStates[lvlStateId] == Enums.LevelState.unavaible || 
            lvlStates[lvlStateId] == Enums.LevelState.unlocked)
        {
            return false;
        }

        return true;
    }
    #endregion



    internal int GetStars(int stage, int lvl, bool returnInt = true)
    {
        // Maps every non-star state to 0 and stars_1 to stars_4 to 1 to 4.
        switch (lvlStates[stage * numberOfLevelPerStage + lvl])
        {
            case Enums.LevelState.unavaible:
                return 0;
            case Enums.LevelState.locked:
                return 0;
            case Enums.LevelState.unlocked:
                return 0;
            case Enums.LevelState.stars_1:
                return 1;
            case Enums.LevelState.stars_2:
                return 2;
            case Enums.LevelState.stars_3:
                return 3;
            case Enums.LevelState.stars_4:
                return 4;
            default:
                return 0;
        }
    }

    internal void SetLevelState(int stage, int lvl, Enums.LevelState ls)
    {
        // This call returns a LevelState, and the literal 0 converts to that enum, so the write is
        // skipped when the stored state is the enum's zero-valued member.
        if(GetStars(stage, lvl) != 0)
        {
            lvlStates[stage * numberOfLevelPerStage + lvl] = ls;
        }
    }

    internal List<int> GetNumberOfStarsPerStage()
    {
        List<int> numbersOfStars = new List<int>();

        for (int i = 0; i < numberOfStages; i++)
        {
            int numberOfStars = 0;
            // The bound numberOfLevelPerStage - 1 leaves the last level of each stage out of the
            // total.
            for (int j = 0; j < numberOfLevelPerStage - 1; j++)
            {
                int levelStars = GetStars(i, j, true);
                if(levelStars == 4)
                {
                    // A perfect level counts as 3, e.g. levels with 3, 4 and 1 stars give 7.
                    levelStars = 3;   //To perfect star nie zwaisze
                }
                numberOfStars += levelStars;
            }
            numbersOfStars.Add(numberOfStars);

        }

        return numbersOfStars;

    }

    internal int GetNumbersOfSpecialCoins()
    {
        // Sums the per-stage totals, so it inherits the cap at 3 and the skipped last level.
        List<int> numbersOfStars = GetNumberOfStarsPerStage();

        int nRet = 0;
        for (int i = 0; i < numbersOfStars.Count; i++)
        {
            nRet += numbersOfStars[i];
        }
        return nRet;
    }


    //PerfectStars
    internal int GetNumbersOfSuperStars() //uses for profile stats
    {
        // Counts stars_4 levels over the same range as GetNumberOfStarsPerStage, leaving out the
        // last level of each stage.
        int nRet = 0;
        for (int i = 0; i < numberOfStages; i++)
        {
            for (int j = 0; j < numberOfLevelPerStage - 1; j++)
            {
                if (GetStars(i, j, true) == 4)
                {
                    nRet++;
                }
            }
        }
        return nRet;
    }

    internal void SelectShip(int shipIndex)
    {
        // Stores the index as given, with no range check against unlockShips.
        selectedShipId = shipIndex;
    }
}
