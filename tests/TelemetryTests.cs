// Telemetry (job 24): a level's measurements and statistics sent to the server at its end or loss, else saved as CSV and sent later.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TelemetryTests
{
    /// <summary>
    /// Empty while the cockpit shows no equation, so a cleared equation marks a tower passed.
    /// </summary>
    static string Equation => World.Shown("Cockpit/Equation") ? World.TextOf("Cockpit/Equation") : "";

    static void Until(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; t < seconds && !done(); t += Engine.FrameTime) Engine.Step();
        Assert.True(done());
    }

    /// <summary>Flies the next towers as a player reading the cockpit: to the answer's lane (or a wrong one), fire, on past the tower.</summary>
    static void Towers(World w, int count, bool right)
    {
        for (int i = 0; i < count; i++)
        {
            Until(() => Equation.Contains(" "));
            var p = Equation.Split(' ');
            // The equation is split on spaces, so "3 + 4" gives 7 and "9 - 2" gives 7.
            int answer = p[1] == "+" ? int.Parse(p[0]) + int.Parse(p[2]) : int.Parse(p[0]) - int.Parse(p[2]);
            // A wrong run aims at lane 1, or at lane 2 when the answer is 1, so it never hits the
            // answer's lane.
            int lane = right ? answer : answer == 1 ? 2 : 1;
            // Lane 7 gives a drag of 200; lane 1 gives a drag of -400.
            w.Do("drag Swipe " + (lane - 5) * 100 + " 0", "wait 1", "click Fire");
            Until(() => Equation == "");
        }
    }

    static World Menu(World w) => w.Start().Do("wait 1", "set AddPanel/Name Ala", "click Girl", "click AddPanel/Ok", "wait 1", "click SettingsPanel/Close", "wait 1");

    static World Level(World w) => w.Do("click Play", "wait 1", "click Stage1/Level1", "wait 2", "click ShopPanel/Play", "wait 4");

    /// <summary>
    /// Names of the pending telemetry CSV files in the data folder, found by their prefix.
    /// </summary>
    static string[] Files(World w) => Directory.GetFiles(w.DataPath, "Kalkulilo*").Select(Path.GetFileName).ToArray();

    static string[] Texts(string under) =>
        UnityEngine.Object.FindObjectsOfType<Text>().Where(t => Build.PathOf(t.gameObject).Contains(under)).Select(t => t.text).ToArray();

    static void NoErrors() => Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Error") || l.Contains("Exception"));

    [Fact]
    public void AFinishedLevelIsSentAndTheStatisticsViewShowsItsCharts()
    {
        using (var w = Menu(new World().Server()))
        {
            Level(w);
            Towers(w, 4, true);
            Until(() => World.Shown("Board/Menu"), 30);
            w.Do("wait 1", "click Board/Menu", "wait 2", "key Escape", "wait 1", "click Info", "wait 1");
            // A sent level leaves no CSV behind and no profile upload pending.
            Assert.Empty(Files(w));
            Assert.False(ProfilManager.ProfilesDirty);
            Assert.Equal(new[] { "Collected coins", "Time in game", "Levels with stars", "Math operations solved" }, Texts("Data(Clone)/Title"));
            // After the first two values, levels with stars reads 1 and the four towers read 4
            // operations.
            Assert.Equal(new[] { "1", "4" }, Texts("Data(Clone)/Value").Skip(2));
            Assert.True(Build.Find("ChartButtons/NumberLine").GetComponent<Button>().interactable);
            NoErrors();
        }
    }

    [Fact]
    public void WithTheServerStoppedALostLevelIsSavedAsCsvAndTheNextLevelSendsAndDeletesIt()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        using (var w = Menu(new World().Server()))
        {
            // A device whose numbers take a decimal comma still writes one column a value.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
            w.StopServer();
            Level(w);
            Towers(w, 3, false);
            w.Do("wait 2");
            System.Globalization.CultureInfo.CurrentCulture = culture;
            // The CSV names end in the year, month and day without zero padding.
            string day = "_" + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + ".csv";
            Assert.Equal(new[] { "Kalkulilo" + day, "KalkuliloStats" + day }.OrderBy(f => f), Files(w).OrderBy(f => f));
            var stats = File.ReadAllLines(Path.Combine(w.DataPath, "KalkuliloStats" + day));
            Assert.Equal(2, stats.Length);
            // One header and one row; False marks the unfinished level.
            Assert.Contains(",False,3,", stats[1]);
            var rows = File.ReadAllLines(Path.Combine(w.DataPath, "Kalkulilo" + day));
            Assert.Equal(5, rows.Length);
            // Every measurement row splits into exactly 21 fields, which a decimal comma written
            // into a value would break.
            Assert.All(rows.Skip(1), r => Assert.Equal(21, r.Split(',').Length));
            int coins = int.Parse(stats[1].Split(',')[6]); // normalCoinsGot, special coins counted in
            // Server() brings the server back before the menu, so the next level's end sends both
            // saved files.
            w.Server().Do("click GameOverPanel/Menu", "wait 2");
            Level(w);
            Towers(w, 3, false);
            w.Do("wait 2");
            // The send succeeded, so the saved files were deleted.
            Assert.Empty(Files(w));
            var second = LevelStatisticsManager.instance.GetLevelStatistics();
            w.Do("click GameOverPanel/Menu", "wait 2", "key Escape", "wait 1", "click Info", "wait 1");
            // The first chart value sums both levels' coins, so the saved level reached the
            // server.
            Assert.Equal((coins + second.normalCoinsGot).ToString(), Texts("Data(Clone)/Value")[0]);
            NoErrors();
        }
    }
}
