/*
 * Checks the statistics view, the user-info send and the bonus ship against the World harness's
 * server. SendLevel posts a finished level through the game's own request builder, so the server
 * holds data before the view opens. Menu starts the game and creates a profile. Texts reads labels
 * under a path. Stopping the server or turning reachability off reaches the error and no-internet
 * states. The last test runs the game as a separate process.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StatisticsTests
{
    /// <summary>
    /// The same profile form as in the menu tests, without the year drag.
    /// </summary>
    static World Menu(World w) =>
        w.Start().Do("wait 1", "set AddPanel/Name Ala", "click Girl", "click AddPanel/Ok", "wait 1", "click SettingsPanel/Close", "wait 1");

    /// <summary>What a played level sends, through the game's own request.</summary>
    static void SendLevel(int profileId, int levelId, int specialCoins)
    {
        // Ten normal coins, the given special coins and three correct additions; the General and
        // Addition charts show these numbers.
        var stats = new LevelStatisticsDTO { profileId = profileId, levelId = levelId, levelFinished = true, normalCoinsGot = 10, specialCoinsGot = specialCoins, additionOperationsCorrectSolved = 3 };
        // The measurement list is empty, so this request carries only the level statistics.
        var request = KalkuliloServer.GetPostLevelDataRequest(new List<ObstacleMeasurmentData>(), stats);
        // The request is polled every 5 ms until it is done, so each call blocks until the server
        // answers.
        request.SendWebRequest();
        while (!request.isDone) System.Threading.Thread.Sleep(5);
        // A network or HTTP error fails the test here, before any view opens.
        Assert.False(request.isNetworkError || request.isHttpError);
    }

    /// <summary>
    /// Matches any Text whose full path contains the fragment, so cloned and nested labels are
    /// found alike.
    /// </summary>
    static string[] Texts(string under) =>
        Object.FindObjectsOfType<Text>().Where(t => Build.PathOf(t.gameObject).Contains(under)).Select(t => t.text).ToArray();

    [Fact]
    public void StatisticsViewUploadsProfilesShowsTheDefaultChartAndLoadsAnother()
    {
        using (var w = Menu(new World().Server()))
        {
            SendLevel(1, 2, 2);
            // A level stored on the server marks the profiles for upload; opening Info uploads
            // them and clears the mark.
            Assert.True(ProfilManager.ProfilesDirty);
            w.Do("click Info", "wait 1");
            Assert.False(ProfilManager.ProfilesDirty);
            Assert.Equal("General", World.TextOf("Statistics/Header"));
            Assert.Contains("Collected coins", Texts("Chart(Clone)/Data"));
            Assert.Contains("10", Texts("Chart(Clone)/Data")); // the 10 coins hold the 2 special ones
            // Opening a chart records it as seen. Addition has not been opened yet, so it still
            // shows its New marker.
            Assert.Contains("General", GameManager.instance.currentUserProgress.seenCharts);
            Assert.True(World.Shown("ChartButtons/Addition/New"));
            // Only additions were sent, so the Subtraction button does not take the click.
            Assert.Equal("ChartButtons/Subtraction did not take it", Program.Command("click ChartButtons/Subtraction"));
            w.Do("click ChartButtons/Addition", "wait 1");
            Assert.Equal("Addition", World.TextOf("Statistics/Header"));
            // The Addition chart shows the three correct additions sent above.
            Assert.Contains("3", Texts("Chart(Clone)/Data"));
            w.Do("click Statistics/Close", "wait 0.5");
            // Closing unloads the statistics scene and leaves only the menu's scene.
            Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.sceneCount);
            w.Do("key Escape", "wait 1");
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void StatisticsViewShowsNoDataErrorAndNoInternet()
    {
        using (var w = Menu(new World().Server()))
        {
            w.Do("click Info", "wait 1");
            // No level was sent for this profile, so the view has nothing to chart.
            Assert.True(World.Shown("NoDataIcon(Clone)"));
            w.Do("key Escape", "wait 0.5");
            // Once the server is gone, the same click ends on the error icon.
            w.StopServer();
            w.Do("click Info", "wait 1");
            Assert.True(World.Shown("ErrorIcon(Clone)"));
            w.Do("click Statistics/Close", "wait 0.5");
            // With profiles still to upload, the failed upload also ends on the error icon and
            // does not leave the loading indicator up.
            ProfilManager.ProfilesDirty = true;
            w.Do("click Info", "wait 1");
            Assert.True(World.Shown("ErrorIcon(Clone)"));
            Assert.False(World.Shown("Statistics/Loading"));
            w.Do("click Statistics/Close", "wait 0.5");
            // An unreachable network shows its own message rather than the error icon.
            Engine.InternetReachable = false;
            w.Do("click Info", "wait 1");
            Assert.True(World.Shown("Statistics/NoInternet"));
        }
    }

    [Fact]
    public void ReachingTheMenuSendsUserInfoAndOnlyTheFreeBuildsPlayUnlocksTheBonusShipAndImportsItsProgress()
    {
        using (var w = Menu(new World().Server()))
        {
            // Reaching the menu sends the user info, and the send is recorded in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("UserInfoSent"));
            SendLevel(1, 3, 2);
            w.Restart().Do("click Play", "wait 1");
            // A level sent from this build does not unlock the bonus ship.
            Assert.False(Flags.Check(Flag.CheckPlayedLiveFree) || World.Shown("BonusShip"));
            // The free build, then the Premium build installed anew on the same device.
            Application.Quit();
            Engine.Reset();
            // Deleting the data folder makes the next start a fresh install on the same device.
            System.IO.Directory.Delete(w.DataPath, true);
            BuildConfiguration.instance.buildType = Enums.BuildType.Free;
            w.Start();
            SendLevel(1, 3, 2);
            Application.Quit();
            Engine.Reset();
            System.IO.Directory.Delete(w.DataPath, true);
            Menu(w).Do("click Play", "wait 1");
            // The new install imports the free play: level id 3 lands on index 3 of stage 0 at
            // stars_3, and index 4 unlocks.
            Assert.True(Flags.Check(Flag.CheckPlayedLiveFree));
            Assert.True(World.Shown("BonusShip"));
            Assert.Equal(Enums.LevelState.stars_3, GameManager.instance.currentUserProgress.GetStars(0, 3));
            Assert.Equal(Enums.LevelState.unlocked, GameManager.instance.currentUserProgress.GetStars(0, 4));
            Assert.Equal(100, GameManager.instance.currentUserProgress.numberOfCoins);
            // Closing the bonus panel adds the Hornet to the unlocked ships; the wait of 3 lets
            // that finish.
            w.Do("click BonusShip/Close", "wait 3");
            Assert.Contains(Enums.Ships.Hornet, GameManager.instance.currentUserProgress.unlockShips);
        }
    }

    [Fact]
    public void UserInfoIsSentOnceTheServerAnswers()
    {
        using (var w = new World().Server())
        {
            w.StopServer();
            w.Start();
            // With the server down at start, the send fails and the flag stays 0.
            Assert.Equal(0, PlayerPrefs.GetInt("UserInfoSent"));
            // Server() brings the server back and returns the World, so the restart sends the user
            // info again and sets the flag.
            w.Server().Restart();
            Assert.Equal(1, PlayerPrefs.GetInt("UserInfoSent"));
        }
    }

    [Fact]
    public void TheStartRunsAsOnADeviceWithoutInternet()
    {
        using (var w = new World())
        {
            // Runs the game's own entry point as a new process. The data folder and an unreachable
            // network reach it only through its environment, and the commands go in on standard
            // input.
            var start = new System.Diagnostics.ProcessStartInfo("dotnet", typeof(Program).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = w.DataPath;
            start.Environment["UNITY_INTERNET_REACHABILITY"] = "NotReachable";
            using (var game = System.Diagnostics.Process.Start(start))
            {
                game.StandardInput.WriteLine("click Info\nwait 1\nshow\nquit");
                // ReadToEnd returns once quit ends the process, and show prints each shown label
                // as path = "text".
                Assert.Contains("Statistics/NoInternet = \"No internet connection\"", game.StandardOutput.ReadToEnd());
            }
        }
    }
}
