/*
 * Drives the menu through the World harness's text commands (click, set, drag, key, wait) and
 * checks panels, saved files, logs and the game's singletons. WithProfile scripts the first-run
 * profile form. Progress writes level states straight into the current user progress and then
 * redraws the menu. Tests that need a build type or market set it on BuildConfiguration before
 * Start. Tests that restart keep the same data folder, so files written before the restart are
 * read back after it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Fills the add-profile form and closes the settings panel that opens next. The profile test
    /// checks that the year drag leaves the birth year ten below the current one.
    /// </summary>
    static World WithProfile(World w, string name = "Ala") =>
        w.Do("wait 1", "set AddPanel/Name " + name, "click Girl", "drag DatePicker/Year 0 250", "click AddPanel/Ok", "wait 1", "click SettingsPanel/Close", "wait 1");

    static void Progress(World w, params Enums.LevelState[] firstLevels)
    {
        var up = GameManager.instance.currentUserProgress;
        // Argument i becomes level state i, so three arguments set the first three levels of stage
        // 1.
        for (int i = 0; i < firstLevels.Length; i++) up.lvlStates[i] = firstLevels[i];
        // The states are written behind the menu's back, so the menu is redrawn from them here.
        MainMenuController.instance.UpdatePlayerData();
    }

    [Fact]
    public void StartWithoutProfileOpensTheProfilePanel()
    {
        using (var w = new World().Start())
        {
            Assert.NotNull(GameManager.instance);
            Assert.True(World.Shown("ProfilesPanel/AddPanel"));
            // A localization file's last row counts without a newline after it.
            Assert.Equal("Play", CSVReader.LoadFromString("Id,Text\n1,Play")[1][1]);
        }
    }

    [Fact]
    public void FreeBuildMakesAndLoadsTheFreeProfile()
    {
        using (var w = new World())
        {
            // Set before Start so the start runs as the free build.
            BuildConfiguration.instance.buildType = Enums.BuildType.Free;
            w.Start();
            Assert.Equal("free", GameManager.instance.currentProfil.name);
            Assert.NotEmpty(GameManager.instance.currentUserProgress.lvlStates);
            // The free build hides profile management and offers the purchase button instead.
            Assert.False(World.Shown("ProfilesPanel"));
            Assert.False(World.Shown("MainMenu/Profiles"));
            Assert.True(World.Shown("MainMenu/BuyNow"));
        }
    }

    [Fact]
    public void InstitutionBuildOpensProfilePanelEvenWithAProfile()
    {
        using (var w = new World())
        {
            // A first run with the default market creates the profile. Quit and Reset then end
            // that run, while the data folder stays.
            WithProfile(w.Start());
            Application.Quit();
            Engine.Reset();
            BuildConfiguration.instance.marketDestynation = Enums.MarketDestynation.instytution;
            w.Start();
            Assert.Equal("Ala", GameManager.instance.currentProfil.name);
            // The institution market still loads the last profile but opens the profile panel on
            // top of it.
            Assert.True(World.Shown("ProfilesPanel"));
        }
    }

    [Fact]
    public void ProfilesAreAddedSelectedDeletedAndReadBack()
    {
        using (var w = new World().Start())
        {
            // Neither attempt gives a named profile: the first Ok comes before a gender is chosen,
            // and the second has an empty name.
            w.Do("wait 1", "set AddPanel/Name Ala", "click AddPanel/Ok", "set AddPanel/Name", "click Girl", "click AddPanel/Ok");
            Assert.Equal("", GameManager.instance.currentProfil.name);
            Assert.Contains("Starting Infestation!", Engine.Logs);
            WithProfile(w, "Ala");
            // This checks WithProfile's year drag: ten years before the current year.
            Assert.Equal(System.DateTime.Now.Year - 10, GameManager.instance.currentProfil.year);
            w.Do("click Profiles", "wait 1", "click ProfilesPanel/Add", "wait 1", "set AddPanel/Name Olek", "click Boy", "click AddPanel/Ok", "wait 1", "click SettingsPanel/Close", "wait 1");
            // The second profile's file name joins its name with id 2, as the first profile's
            // settings file ends in _1.
            Assert.True(File.Exists(Path.Combine(w.DataPath, "Olek_2.txt")));
            w.Restart();
            // After a restart the last selected profile is loaded, not the first one created.
            Assert.Equal("Olek", GameManager.instance.currentProfil.name);
            w.Do("click Profiles", "wait 1", "click ProfilesPanel/Delete", "click DeletePanel/Yes", "wait 1");
            // Deleting the current profile falls back to the one left and disables Delete. It also
            // removes the profile from profiles.txt and deletes its own file.
            Assert.Equal("Ala", GameManager.instance.currentProfil.name);
            Assert.False(ProfilManager.instance.DeleteProfileBtn.interactable);
            Assert.DoesNotContain("Olek", File.ReadAllText(Path.Combine(w.DataPath, "profiles.txt")));
            Assert.False(File.Exists(Path.Combine(w.DataPath, "Olek_2.txt")));
        }
    }

    [Fact]
    public void SettingsAreSavedOnCloseAndReadBack()
    {
        using (var w = new World().Start())
        {
            WithProfile(w);
            // The three clicks flip steering, music and fps. Speed and Difficulty are set, and the
            // file is only checked after Close.
            w.Do("click Settings", "wait 1", "click SettingsPanel/SteeringSlider", "click SettingsPanel/Music", "click SettingsPanel/Fps",
                "set SettingsPanel/Speed 0.5", "set SettingsPanel/Difficulty 2", "click SettingsPanel/Close", "wait 1");
            // The speed slider's 0.5 is stored as gameSpeed 5.5. The steering click leaves
            // movementType at 0.
            const string saved = "\"music\":false,\"fx\":true,\"fps\":true,\"gameSpeed\":5.5,\"gameDifficulty\":2,\"movementType\":0";
            Assert.Contains(saved, File.ReadAllText(Path.Combine(w.DataPath, "Ala_1.txt")));
            w.Restart();
            w.Do("click Settings", "wait 1");
            // Read back after the restart: difficulty 2 is named Expert, and the stored 5.5 puts
            // the slider at 0.5 again.
            Assert.Equal("Expert", World.TextOf("SettingsPanel/DifficultyName"));
            Assert.Equal(0.5f, Build.Find("SettingsPanel/Speed").GetComponent<UnityEngine.UI.Slider>().value);
            w.Do("click SettingsPanel/Close", "wait 1");
            // Closing unchanged settings writes the same text, so a load and save round trip does
            // not drift.
            Assert.Contains(saved, File.ReadAllText(Path.Combine(w.DataPath, "Ala_1.txt")));
        }
    }

    [Fact]
    public void LevelSelectShowsStarsLocksStagesAndStartsALevel()
    {
        using (var w = new World().Start())
        {
            WithProfile(w);
            // Levels 1 and 2 have stars and level 3 is only unlocked, so level 4 stays locked.
            Progress(w, Enums.LevelState.stars_4, Enums.LevelState.stars_2, Enums.LevelState.unlocked);
            w.Do("click Play", "wait 1");
            // These two levels make 5 of the stage's 36 stars, and stars_4 on level 1 also shows
            // its medal.
            Assert.Equal("5/36", World.TextOf("Stage1/Stars"));
            Assert.True(World.Shown("Stage1/Level1/medalImage"));
            Assert.True(World.Shown("Stage1/Level4/Lock"));
            // The click on locked level 4 starts nothing. Stage 2's first level is locked and
            // shows how many stars are still needed.
            w.Do("click Stage1/Level4", "click NextStage", "wait 1", "click Stage2/Level1", "wait 1");
            Assert.Equal("17", World.TextOf("StageLockInfo/StarsToCollect"));
            w.Do("click StageLockInfo/Close", "wait 1", "click PrevStage", "wait 1", "click Stage1/Level3");
            // Stage and level are zero-based: stage 1 level 3 is (0, 2), and it loads the scene
            // W01_Lvl03.
            Assert.Equal((0, 2), (GameManager.instance.currentStage, GameManager.instance.currentLevel));
            Assert.True(World.Shown("Canvas/Loading"));
            Assert.Contains("LoadLevel: W01_Lvl03", Engine.Logs);
        }
    }

    [Fact]
    public void FreeBuildUnavailableLevelOpensTheFreePanel()
    {
        using (var w = new World())
        {
            BuildConfiguration.instance.buildType = Enums.BuildType.Free;
            // Level 8 is not available in the free build, so clicking it opens the free panel
            // instead of loading.
            w.Start().Do("click Play", "wait 1", "click Stage1/Level8", "wait 1");
            Assert.True(World.Shown("FreePanel"));
            // The 1.5 second wait lets the panel finish closing before it is checked.
            w.Do("click FreePanel/Facebook", "click FreePanel/Close", "wait 1.5");
            Assert.Contains("OpenURL: https://web.facebook.com/samplestudio.games/", Engine.Logs);
            Assert.False(World.Shown("FreePanel"));
        }
    }

    [Fact]
    public void HangarUnlocksShipsByStarsAndTheSelectedOneIsFlown()
    {
        using (var w = new World().Start())
        {
            WithProfile(w);
            // Three levels at stars_4 give the stars that the hangar's first ship needs.
            Progress(w, Enums.LevelState.stars_4, Enums.LevelState.stars_4, Enums.LevelState.stars_4);
            w.Do("click Hangar", "wait 2");
            Assert.Equal("Schnurrbart", World.TextOf("ShipPanel/Info/ShipName"));
            // Selecting that ship adds it to the profile's unlocked ships.
            w.Do("click ShipPanel/Select", "wait 1");
            Assert.Contains(Enums.Ships.Schnurrbart, GameManager.instance.currentUserProgress.unlockShips);
            // Two ships on is a ship unlocked by a boss rather than by stars.
            w.Do("click Hangar", "wait 2", "click NextShip", "wait 1", "click NextShip", "wait 1");
            Assert.Equal("Defeat the first boss", World.TextOf("ShipPanel/Info/Price/HowToUnlock"));
            w.Do("click ShipPanel/Select", "click PrevShip", "wait 1", "click PrevShip", "wait 1");
            // Selecting a locked ship only logs it. The ship picked afterwards is the one that is
            // flown.
            Assert.Contains("SelectShip: locked", Engine.Logs);
            Assert.Equal("Bumblebee", World.TextOf("ShipPanel/Info/ShipName"));
            w.Do("click ShipPanel/Select", "wait 1", "click Play", "wait 1", "click Stage1/Level1", "wait 2");
            Assert.Equal(Enums.Ships.Bumblebee, PlayerController.instance.CurrentShip.shipEnum);
        }
    }

    [Fact]
    public void EscapeWalksBackAndExitQuits()
    {
        using (var w = new World().Start())
        {
            WithProfile(w);
            // The first Escape closes the settings panel opened over the level select; the 1.5
            // second wait lets it close.
            w.Do("click Play", "wait 1", "click Settings", "wait 1", "key Escape", "wait 1.5");
            Assert.False(World.Shown("SettingsPanel"));
            // The second Escape leaves the level select for the main menu.
            w.Do("key Escape", "wait 1");
            Assert.False(World.Shown("LevelSelect"));
            // Survey opens the feedback URL and Exit asks the engine to quit.
            w.Do("click MainMenu/Survey", "click MainMenu/Exit");
            Assert.Contains("OpenURL: http://feedback.samplestudio.example/", Engine.Logs);
            Assert.True(Engine.QuitRequested);
        }
    }
}
