// The level jobs (10-13, 17, 18) played through the level scene builder and the game's own code.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Starts with no scene, so the main menu opens, then makes a new profile named Ala and opens
    /// the first level of stage one; the tests that use it later read that profile's save file,
    /// Ala_1.txt.
    /// </summary>
    static World FromMenu(World w) =>
        w.Start().Do("wait 1", "set AddPanel/Name Ala", "click Girl", "click AddPanel/Ok", "wait 1", "click SettingsPanel/Close", "wait 1",
            "click Play", "wait 1", "click Stage1/Level1", "wait 2");

    /// <summary>Closes the shop when it opened and lets the countdown run.</summary>
    static World Begin(World w)
    {
        // The shop panel may not open, so it is only dismissed when it is shown; the four-second
        // wait then lets the countdown finish before steering starts.
        if (World.Shown("ShopPanel/Play")) w.Do("click ShopPanel/Play");
        return w.Do("wait 4");
    }

    /// <summary>
    /// Reads as empty while the cockpit hides its equation, so a tower counts as passed once this
    /// turns back to "".
    /// </summary>
    static string Equation => World.Shown("Cockpit/Equation") ? World.TextOf("Cockpit/Equation") : "";

    /// <summary>
    /// Steps the engine one frame at a time until the condition holds or the simulated seconds run
    /// out, then asserts it; a timeout fails the test instead of hanging it.
    /// </summary>
    static void Until(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; t < seconds && !done(); t += Engine.FrameTime) Engine.Step();
        Assert.True(done());
    }

    /// <summary>The lane the cockpit's equation points at.</summary>
    static int Answer()
    {
        // Waits for a three-part equation such as "3 + 4", which gives lane 7; "9 - 2" also gives
        // 7, because any operator other than "+" is taken as subtraction.
        Until(() => Equation.Contains(" "));
        var p = Equation.Split(' ');
        return p[1] == "+" ? int.Parse(p[0]) + int.Parse(p[2]) : int.Parse(p[0]) - int.Parse(p[2]);
    }

    /// <summary>Steers to a lane with the steering the settings chose.</summary>
    static void Steer(World w, int lane)
    {
        // Each steering type takes its own gesture: tap clicks the lane's button, swipe drags from
        // the centre lane 5 by 100 pixels a lane (lane 8 is +300, lane 1 is -400), and the slider
        // drags the handle by the gap from its current lane.
        switch (DashboardController.instance.movementType)
        {
            case Enums.PlayerMovementType.tap: w.Do("click Tap/Lane" + lane); break;
            case Enums.PlayerMovementType.swipeAndTap: w.Do("drag Swipe " + (lane - 5) * 100 + " 0"); break;
            default:
                // The handle's x over 100, plus 5, gives the lane it now sits on, so from x = -200
                // (lane 3) steering to lane 8 drags it 500 pixels.
                int at = Mathf.RoundToInt(DashboardController.instance.inputSlider.GetComponent<RectTransform>().anchoredPosition.x / 100) + 5;
                w.Do("drag Handle " + (lane - at) * 100 + " 0");
                break;
        }
    }

    /// <summary>
    /// Answers the next towers: to the answer's lane (or, to miss, the top lane, off the power-up at lane 3
    /// that may give a life back), fire, and on past the tower.
    /// </summary>
    static void Towers(World w, int count, bool miss = false)
    {
        for (int i = 0; i < count; i++)
        {
            int lane = Answer();
            // A miss flies to lane 9, or to lane 8 when the answer is 9, so the shot never lands
            // in the answer's lane.
            Steer(w, !miss ? lane : lane == 9 ? 8 : 9);
            w.Do("wait 1", "click Fire");
            // Waiting for the equation to clear keeps one tower from being answered twice, as the
            // next Answer call would otherwise read the same equation again.
            Until(() => Equation == "");
        }
    }

    static void NoErrors() => Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Error") || l.Contains("Exception"));

    [Fact]
    public void LevelFromTheMenuIsFlownFinishedScoredAndOpensTheNext()
    {
        using (var w = FromMenu(new World()))
        {
            Assert.Equal("W01_Lvl01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Begin(w).Do("wait 1");
            // A level root below x = -4 shows that the level has already scrolled since the
            // countdown ended.
            Assert.True(LevelManager.instance.IsLevelRunning && GameObject.Find("Level").transform.position.x < -4);
            Assert.True(Build.Find("Progress/Bar").GetComponent<RectTransform>().sizeDelta.x > 0);
            Towers(w, 4);
            Until(() => World.Shown("ScoreBoard/Board/Medal"), 30);
            Assert.True(World.Shown("Board/Star3") && World.Shown("Board/Next"));
            // The precision argument 2 compares the camera size to two decimal places.
            Assert.Equal(4.15f, Camera.main.orthographicSize, 2);
            // After the finish the ship must rest at (12.8, 4), within 0.01.
            Assert.True(Vector3.Distance(new Vector3(12.8f, 4), PlayerController.instance.transform.position) < 0.01f);
            int coins = int.Parse(World.TextOf("Board/Coins"));
            Assert.True(coins >= 65);
            w.Do("click Board/Menu", "wait 2");
            // Four correct towers in the first level must give its best state, and the main menu
            // must show its medal and unlock level two.
            Assert.Equal(Enums.LevelState.stars_4, GameManager.instance.currentUserProgress.GetStars(0, 0));
            Assert.True(World.Shown("Stage1/Level1/medalImage"));
            Assert.False(World.Shown("Stage1/Level2/Lock"));
            Assert.Equal(coins, GameManager.instance.currentUserProgress.numberOfCoins);
            // Reads the save file on disk, so the state is known to have been written out and not
            // only held in memory.
            Assert.Contains("\"lvlStates\":[6,2,", System.IO.File.ReadAllText(System.IO.Path.Combine(w.DataPath, "Ala_1.txt")));
            NoErrors();
        }
    }

    [Fact]
    public void ALevelWithNoCountdownStartsOnceTheShopCloses()
    {
        using (var w = new World().Start("W01_Lvl01"))
        {
            // Removing the countdown object before Begin checks that the level still starts
            // running without it.
            UnityEngine.Object.Destroy(GameObject.Find("CountDown_anim"));
            Begin(w);
            Assert.True(LevelManager.instance.IsLevelRunning);
            NoErrors();
        }
    }

    [Fact]
    public void EachStartSetsTheTowersAtOtherHeights()
    {
        // Each call builds and disposes its own world, so the tower heights come from separate
        // starts; the cubes are ordered by x so that equal layouts give equal strings.
        string Heights()
        {
            using (var w = new World().Start("W01_Lvl01"))
                return string.Join(",", UnityEngine.Object.FindObjectsOfType<NumberCube>().OrderBy(c => c.transform.position.x).Select(c => c.transform.position.y));
        }
        // A few starts, as two may meet by chance.
        Assert.True(Enumerable.Range(0, 5).Select(i => Heights()).Distinct().Count() > 1);
    }

    [Fact]
    public void EachSteeringMovesTheShipToTheLaneAndTheFrameAndMagnifierFollow()
    {
        using (var w = new World().Start("W01_Lvl01"))
        {
            // The movement type is written into the saved settings before Begin, and the level
            // must pick it up, as the following assert checks.
            foreach (Enums.PlayerMovementType type in Enum.GetValues(typeof(Enums.PlayerMovementType)))
            {
                GameManager.instance.currentUserProgress.userSettings.movementType = type;
                Begin(w);
                Assert.Equal(type, PlayerController.instance.MovementType);
                Steer(w, 8);
                w.Do("wait 1.2");
                float y = PlayerController.instance.transform.position.y;
                // Lane 8 sits at y = 7, since lanes run from 1 at y = 0; discrete steering only
                // has to be on its way there after 1.2 seconds, and every other type must be there
                // to three decimals.
                if (type == Enums.PlayerMovementType.discrete) Assert.True(y > 4.5f && y < 7f, "eases toward the finger, not snapped: " + y);
                else Assert.Equal(7f, y, 3);
                // The lane frame's x is compared with a precision of 0, so it must round to 297
                // for lane 8 under every steering type.
                Assert.Equal(297f, GameObject.Find("LaneFrame").GetComponent<RectTransform>().anchoredPosition.x, 0);
                if (type == Enums.PlayerMovementType.discrete)
                {
                    // The touch area and the handle's graphic have their own sizes; a drag past the track's end stops there.
                    var handle = DashboardController.instance.inputSlider.GetComponent<RectTransform>();
                    Assert.Equal(new Vector2(300, 300), handle.sizeDelta);
                    Assert.Equal(new Vector2(100, 100), handle.GetChild(0).GetComponent<RectTransform>().sizeDelta);
                    // A drag of 2000 pixels goes far past the track, so the slider must clamp at
                    // 100 percent.
                    w.Do("drag Handle 2000 300");
                    Assert.Equal(1f, DashboardController.instance.GetSliderPercentage(), 3);
                }
                // Reloading the level gives each steering type a fresh run from the start lane.
                Engine.LoadScene("W01_Lvl01");
                Engine.Run(1);
            }
            Begin(w);
            // A swipe 300 pixels to the left should enlarge the magnifier's second digit more than
            // its third.
            Engine.Drag(GameObject.Find("Swipe"), Vector2.zero, new Vector2(-300, 0));
            Assert.True(GameObject.Find("Digit2").transform.localScale.x > GameObject.Find("Digit3").transform.localScale.x);
            NoErrors();
        }
    }

    [Fact]
    public void EquationsHideDigitsTheAnswerLaneSolvesThemAndALaserHitDropsCoins()
    {
        using (var w = new World().Start("W01_Lvl03"))
        {
            int solved = 0;
            Messenger.AddListener<Enums.EquationType>("PL_PlayerSolvedEquation", t => solved++);
            // Set before the level begins so that the laser hit on the first tower leaves a
            // DropCoin, which the test checks at once.
            LevelAssetsManager.instance.CoinSpawnPropability = 100;
            Begin(w);
            var digits = GameObject.Find("NumberPanel").GetComponentsInChildren<UnityEngine.UI.Text>();
            // Two of the number panel's digits start blank in this level.
            Assert.Equal(2, digits.Count(d => d.text == ""));
            Steer(w, Answer());
            w.Do("wait 1", "click Fire");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Coin>(), c => c.name == "DropCoin(Clone)");
            Until(() => Equation == "");
            Towers(w, 1, miss: true);
            var measured = LevelMeasurmentManager.instance.measurmentDataToSave;
            // Exactly one tower was answered correctly, so the solved counter is 1 and the two
            // stored measurements record a right and then a wrong answer.
            Assert.Equal((1, true, false), (solved, measured[0].correctAnswer, measured[1].correctAnswer));
            // The one missed tower costs a single life, which leaves 2.
            Assert.Equal(2, PlayerController.instance.GetNumberOfLifes());
            NoErrors();
        }
    }

    [Fact]
    public void HitsCostLivesAndLosingAllShowsTheGameOverPanelWithTheFirstLossInfoOnce()
    {
        using (var w = new World().Start("W01_Lvl01"))
        {
            Begin(w);
            // Flying in lane 1 is expected to cost a life; right after the hit, time runs slowed
            // and the ship is invulnerable.
            Steer(w, 1);
            Until(() => PlayerController.instance.GetNumberOfLifes() == 2);
            w.Do("wait 0.3");
            Assert.True(Time.timeScale < 1 && PlayerController.instance.IsInvunerable);
            Towers(w, 2, miss: true);
            Assert.Equal(0, PlayerController.instance.GetNumberOfLifes());
            // All three life icons must show the disabled sprite once the lives reach zero.
            Assert.Equal(3, GameObject.Find("Lifes").GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.sprite == GameObject.Find("Lifes").GetComponent<LifesPanel>().LifeDisabled));
            w.Do("wait 2");
            // The first game over shows the first-loss info, and the restarted run loses all three
            // lives and shows the plain loss panel instead.
            Assert.True(World.Shown("GameOverPanel/FirstLoss") && !World.Shown("GameOverPanel/Lost"));
            w.Do("click GameOverPanel/Restart", "wait 1");
            Begin(w);
            Towers(w, 3, miss: true);
            w.Do("wait 2");
            Assert.True(World.Shown("GameOverPanel/Lost") && !World.Shown("GameOverPanel/FirstLoss"));
            NoErrors();
        }
    }

    [Fact]
    public void ShopSellsUnlockedPowerUpsForCoinsAndThenTheCountdownStarts()
    {
        using (var w = FromMenu(new World()))
        {
            Assert.Equal("10", World.TextOf("Items/Item1/Price"));
            w.Do("click Items/Item1", "wait 1", "click Confirm/Buy", "wait 1");
            // The first buy leaves the confirm dialog open and the level idle; the coins are then
            // set to 30, so a 10-coin item leaves 20.
            Assert.True(World.Shown("Confirm") && !LevelManager.instance.IsLevelRunning);
            w.Do("click Confirm/Cancel", "wait 1");
            GameManager.instance.currentUserProgress.numberOfCoins = 30;
            w.Do("click Items/Item1", "wait 1");
            Assert.Equal("30", World.TextOf("Confirm/Coins"));
            w.Do("click Confirm/Buy", "wait 1");
            Assert.Equal(20, GameManager.instance.currentUserProgress.numberOfCoins);
            Assert.Equal("20", World.TextOf("HUD/Coins"));
            Assert.Equal(Color.white, PowerupControlls.instance.controllersImages[1].color);
            Assert.False(World.Shown("Confirm") || World.Shown("ShopPanel"));
            // Buying closes the shop, so the countdown runs, and the bought magnet can then be
            // fired from the power-up button.
            w.Do("wait 3.5", "click PowerUp");
            Assert.True(LevelManager.instance.IsLevelRunning && PlayerController.instance.CoinMagnet.activeSelf);
            Assert.Contains(Enums.PowerUpType.coinMagnet, GameManager.instance.currentUserProgress.unlockInShop);
            NoErrors();
        }
    }

    [Fact]
    public void PauseResumeRestartLinksAndBackToMenuWithSettings()
    {
        using (var w = new World().Start("W01_Lvl01"))
        {
            Begin(w).Do("key Escape", "wait 0.5");
            Assert.True(Time.timeScale == 0 && World.Shown("PauseMenu") && !World.Shown("HUD") && !LevelManager.instance.IsLevelRunning);
            // While paused, a further second must leave the level root where it was.
            float x = GameObject.Find("Level").transform.position.x;
            w.Do("wait 1");
            Assert.Equal(x, GameObject.Find("Level").transform.position.x);
            w.Do("click PauseMenu/Resume", "wait 1.2");
            Assert.True(Time.timeScale == 1 && !World.Shown("PauseMenu") && World.Shown("HUD") && LevelManager.instance.IsLevelRunning);
            var first = LevelManager.instance;
            // Feedback only logs an OpenURL; Restart must build a new LevelManager and reopen the
            // shop with time running again.
            w.Do("click HUD/Pause", "click PauseMenu/Feedback", "click PauseMenu/Restart", "wait 1");
            Assert.NotSame(first, LevelManager.instance);
            Assert.True(Time.timeScale == 1 && World.Shown("ShopPanel"));
            Assert.Contains(Engine.Logs, l => l.StartsWith("OpenURL: "));
            // Settings from the pause menu returns to the main menu with the settings panel over
            // the level select.
            Begin(w).Do("key Escape", "click PauseMenu/Settings", "wait 2");
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.True(World.Shown("SettingsPanel") && World.Shown("LevelSelect"));
            NoErrors();
        }
    }

    [Fact]
    public void NextLevelLoadsAfterAFinishButTheFreeBuildStopsAtItsLastLevel()
    {
        using (var w = new World().Start("W01_Lvl01"))
        {
            Begin(w);
            Towers(w, 4);
            Until(() => World.Shown("Board/Next"), 30);
            w.Do("click Board/Next", "wait 2");
            Assert.Equal("W01_Lvl02", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        // After a stage's last level the next stage's first level comes.
        using (var w = new World().Start("W01_Lvl13"))
        {
            // Marked unlocked before the finish, so that Next goes on to the next stage's first
            // level.
            GameManager.instance.currentUserProgress.lvlStates[13] = Enums.LevelState.unlocked;
            Begin(w);
            Towers(w, 4);
            Until(() => World.Shown("Board/Next"), 30);
            w.Do("click Board/Next", "wait 2");
            Assert.Equal("W02_Lvl01", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        using (var w = new World())
        {
            // The build type is set before Start, so the free build applies from the first scene.
            BuildConfiguration.instance.buildType = Enums.BuildType.Free;
            w.Start();
            GameManager.instance.currentUserProgress.lvlStates[5] = Enums.LevelState.unlocked;
            w.Do("click Play", "wait 1", "click Stage1/Level6", "wait 2");
            // Every ship already won, so the board offers the next level rather than the hangar.
            foreach (var ship in GameManager.instance.allShipInfo) ship.isUnlockInThisGame = true;
            Begin(w);
            Towers(w, 4);
            Until(() => World.Shown("Board/Next"), 30);
            w.Do("click Board/Next", "wait 2");
            // In the free build Next reloads level 6 itself, and the level after it stays
            // unavailable.
            Assert.Equal("W01_Lvl06", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal(Enums.LevelState.unavaible, GameManager.instance.currentUserProgress.GetStars(0, 6));
            w.Do("click Board/Menu", "wait 2");
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            NoErrors();
        }
    }
}
