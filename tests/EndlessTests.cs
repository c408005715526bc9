// Endless mode (job 23) played from the level select through the endless scene builder and the game's own code.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EndlessTests
{
    static void Begin(World w)
    {
        if (World.Shown("ShopPanel/Play")) w.Do("click ShopPanel/Play");
        w.Do("wait 4");
    }

    /// <summary>Flies to the distance: swipes to the lane of the next tower's cube (off it by miss) and fires.</summary>
    static void Fly(World w, int metres, int miss = 0)
    {
        var player = PlayerController.instance.transform;
        while (EndlessManager.instance.GetDistance() < metres && PlayerController.instance.GetNumberOfLifes() > 0)
        {
            var cube = Object.FindObjectsOfType<NumberCube>().Where(c => c.transform.position.x > player.position.x).OrderBy(c => c.transform.position.x).FirstOrDefault();
            if (cube != null && cube.transform.position.x < player.position.x + 14)
                w.Do("drag Swipe " + ((Mathf.RoundToInt(cube.transform.position.y) + miss + 9) % 9 - 4) * 100 + " 0", "click Fire");
            w.Do("wait 0.5");
        }
    }

    static int Digits => GameObject.Find("NumberPanel").GetComponentsInChildren<UnityEngine.UI.Text>().Count(d => d.text != "");

    [Fact]
    public void EndlessRunsRandomObstaclesCountsDistanceHidesDigitsAndEndsWithTheRecordAndCoins()
    {
        using (var w = new World().Start())
        {
            w.Do("wait 1", "set AddPanel/Name Ala", "click Girl", "click AddPanel/Ok", "wait 1", "click SteeringSwipe", "click SettingsPanel/Close", "wait 1");
            var progress = GameManager.instance.currentUserProgress;
            progress.lvlStates[12] = Enums.LevelState.unlocked; // the stage's boss beaten
            w.Do("click Play", "wait 1", "click Stage1/Endless", "wait 2");
            Assert.Equal("W01_Endless", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            // A first run, not steered: the first tower ends it with a record and its star.
            Begin(w);
            int at = EndlessManager.instance.GetDistance();
            w.Do("wait 1");
            Assert.True(EndlessManager.instance.GetDistance() > at);
            Assert.Equal("Distance " + EndlessManager.instance.GetDistance() + " m", World.TextOf("HUD/Distance/Text"));
            while (PlayerController.instance.GetNumberOfLifes() > 0) w.Do("wait 0.5");
            w.Do("wait 5");
            int first = EndlessManager.instance.GetDistance();
            Assert.Equal(("Distance " + first + "m", "Best " + first + "m"), (World.TextOf("RunOver/Distance"), World.TextOf("RunOver/Best")));
            Assert.True(first > 0 && World.Shown("RunOver/NewRecord"));

            // Again: the flag stands at the record; no obstacle comes again before its group is used up; digits hide at 250 m.
            int logs = Engine.Logs.Count, coins = progress.numberOfCoins, shown = 0;
            w.Do("click RunOver/Restart", "wait 1");
            var flag = GameObject.Find("RecordFlag(Clone)").transform;
            Assert.Equal((first + LevelScene.PlayerX, first + " m"), (flag.localPosition.x, flag.GetComponentInChildren<UnityEngine.UI.Text>().text));
            Messenger.AddListener("PL_PlayerLostAllLifes", () => shown = int.Parse(World.TextOf("HUD/Coins")));
            Begin(w);
            Fly(w, 240);
            Assert.Equal((0, 9), (CyferBlat.instance.HiddenNumbers, Digits));
            Fly(w, 255);
            Assert.Equal(2, CyferBlat.instance.HiddenNumbers);
            Fly(w, 1000, miss: 2);
            w.Do("wait 5");
            int best = EndlessManager.instance.GetDistance();
            Assert.True(best > 255 && World.Shown("RunOver/NewRecord") && shown > coins);
            Assert.Equal(("Best " + best + "m", 7), (World.TextOf("RunOver/Best"), Digits));
            var picks = Engine.Logs.Skip(logs).Where(l => l.StartsWith("Wylosowałem")).Select(l => l.Split(':')[1].Split('-').Select(int.Parse).ToArray()).ToList();
            Assert.True(picks.Count >= 12);
            foreach (var group in picks.GroupBy(p => p[0]))
                foreach (var round in group.Select((p, i) => (p[1], i / EndlessScene.PerGroup)).GroupBy(p => p.Item2))
                    Assert.Equal(round.Count(), round.Select(p => p.Item1).Distinct().Count());

            // Back in the menu the record is saved and the run's coins credited once.
            w.Do("click RunOver/Menu", "wait 2");
            Assert.Equal(shown, GameManager.instance.currentUserProgress.numberOfCoins);
            Assert.Contains("\"endlessRecords\":[" + best + ",0,0]", File.ReadAllText(Path.Combine(w.DataPath, "Ala_1.txt")));
            Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Error") || l.Contains("Exception"));
        }
    }
}
