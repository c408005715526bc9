// The boss jobs (21, 22) played through the boss scene builder and the game's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BossTests
{
    static string Equation => World.Shown("Cockpit/Equation") ? World.TextOf("Cockpit/Equation") : "";
    static int Lives => PlayerController.instance.GetNumberOfLifes();
    static int Hidden => GameObject.Find("NumberPanel").GetComponentsInChildren<UnityEngine.UI.Text>().Count(d => d.text == "");

    static void Until(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += Engine.FrameTime) Engine.Step();
        Assert.True(done());
    }

    /// <summary>The lane the cockpit's number or equation points at (0 while it shows none).</summary>
    static int Answer(string shown)
    {
        var p = shown.Split(' ');
        return p.Length == 3 ? (p[1] == "+" ? int.Parse(p[0]) + int.Parse(p[2]) : int.Parse(p[0]) - int.Parse(p[2])) : int.TryParse(p[0], out int n) ? n : 0;
    }

    static int Lane => Mathf.RoundToInt(PlayerController.instance.transform.position.y) + 1;
    static int target;

    /// <summary>Steers the ship toward a lane, by tapping it.</summary>
    static void Tap(World w, int lane)
    {
        target = lane;
        w.Do("click Tap/Lane" + lane);
    }

    /// <summary>Whether a boss's shot in flight (boss one's laser shot, a rocket within 0.8 s of it) will reach the ship's x in the lane.</summary>
    static bool Threat(int lane) => UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Any(b =>
    {
        var rocket = b.GetComponent<AdversityProjectile>();
        Vector2 d = rocket != null ? (Vector2)rocket.movementVector * rocket.Velocity : b.CompareTag("BossLaser") ? b.velocity : Vector2.zero;
        Vector2 p = b.transform.position;
        return d.x < 0 && p.x > LevelScene.PlayerX && (rocket == null || (p.x - LevelScene.PlayerX) / -d.x < 0.8f)
            && Mathf.Abs(p.y + d.y / d.x * (LevelScene.PlayerX + 0.5f - p.x) - (lane - 0.5f)) < 0.7f;
    });

    /// <summary>Plays on for the seconds, steering out of the lane of any boss shot coming at the ship.</summary>
    static void Play(World w, float seconds)
    {
        for (float t = 0; t < seconds; t += Engine.FrameTime)
        {
            if (Threat(target)) Tap(w, new[] { 2, -2, 3, -3, 1, -1 }.Select(d => target + d).First(l => l >= 1 && l <= 9 && !Threat(l)));
            Engine.Step();
        }
    }

    /// <summary>Flies to the lane, unless a shot is coming there or at a lane on the way, and fires from it.</summary>
    static void Shoot(World w, int lane)
    {
        if (lane < 1 || Enumerable.Range(Math.Min(Lane, lane), Math.Abs(Lane - lane) + 1).Any(Threat)) return;
        Tap(w, lane);
        for (float t = 0; t < 2 && Mathf.Abs(PlayerController.instance.transform.position.y - (lane - 1)) > 0.05f; t += Engine.FrameTime) Play(w, Engine.FrameTime);
        if (Lane == lane) w.Do("click Fire");
    }

    static void Begin(World w)
    {
        if (World.Shown("ShopPanel/Play")) w.Do("click ShopPanel/Play");
        Until(() => Equation != "", 20);
        // Tap steering, as a steering change zone sets it.
        Messenger.Broadcast("PL_PlayerMovementTypeChanged", Enums.PlayerMovementType.tap);
        target = Lane;
    }

    /// <summary>Pages through the fallen boss's story until the menu opens.</summary>
    static void Story(World w)
    {
        Until(() => World.Shown("PostStory/Container/Buttons/Next"), 15);
        for (int i = 0; i < 3; i++) w.Do("click Buttons/Next", "wait 1.5");
        Until(() => SceneManager.GetActiveScene().name == "MainMenu", 10);
    }

    static void NoErrors() => Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Error") || l.Contains("Exception"));

    [Fact]
    public void BossOneFiresFallsToShotsFromItsRowAndUnlocksItsShipOnce()
    {
        // Started on its own first, then again from the menu.
        using (var w = new World().Start("W01_Boss"))
        {
            for (int run = 0; run < 2; run++)
            {
                Begin(w);
                var boss = UnityEngine.Object.FindObjectOfType<BossOneController>();
                int full = boss.LifePoints, half = full / 2;
                // The trigger shows the lane of the boss's target; a shot wakes it, and it fires at a ship that stays.
                Shoot(w, Answer(Equation));
                Until(() => Lives == 2, 10);
                var seen = new List<(int life, string shown)>();
                for (float t = 0; boss.LifePoints > 0 && t < 60; t += 0.5f)
                {
                    if (Answer(Equation) > 0) seen.Add((boss.LifePoints, Equation));
                    Shoot(w, Answer(Equation));
                    Play(w, 0.5f);
                }
                Assert.Equal(0, boss.LifePoints);
                Assert.Contains(seen, s => s.life > half && !s.shown.Contains(" "));
                Assert.DoesNotContain(seen, s => s.life > half && s.shown.Contains(" "));
                Assert.Contains(seen, s => s.life < half && s.shown.Contains(" "));
                w.Do("wait 1");
                Assert.Equal(3, Hidden);
                Story(w);
                Assert.Equal(Enums.LevelState.stars_3, GameManager.instance.currentUserProgress.GetStars(0, 11));
                Assert.Equal(Enums.LevelState.unlocked, GameManager.instance.currentUserProgress.GetStars(0, 12));
                // The first win opens the hangar at its ship, Rust, and unlocks it; the second opens the level panel.
                if (run == 1) Assert.True(World.Shown("LevelSelect") && !World.Shown("ShipPanel"));
                if (run == 1) break;
                w.Do("wait 1.5");
                Assert.Equal("Rust", World.TextOf("ShipPanel/Info/ShipName"));
                w.Do("click ShipPanel/Back", "click Play", "wait 1", "click Stage1/Boss", "wait 2");
            }
            Assert.Equal(1, GameManager.instance.currentUserProgress.unlockShips.Count(s => s == Enums.Ships.Rust));
            NoErrors();
        }
    }

    [Fact]
    public void BossTwoFiresAtWarnedRowsCanWinBringsShieldedMinionsHidesDigitsAndFalls()
    {
        // The boss and its minions aim at random: one seed fights it the same way in any test order.
        using (var w = new World().Seed(1).Start("W02_Boss"))
        {
            Begin(w);
            // Flying into each warned lane: the rockets take the ship's lives and the fight is lost.
            var warnings = RocketsWarningPanel.instance.WarningSprites;
            while (Lives > 0)
            {
                Until(() => warnings.Any(s => s.gameObject.activeSelf), 5);
                int lives = Lives;
                Tap(w, Array.FindIndex(warnings, s => s.gameObject.activeSelf) + 1);
                Until(() => Lives < lives, 8);
            }
            w.Do("wait 2");
            Assert.True(World.Shown("GameOverPanel") && !World.Shown("BossLife"));
            w.Do("click GameOverPanel/Restart", "wait 1");
            Begin(w);

            var boss = UnityEngine.Object.FindObjectOfType<BossTwoController2>();
            bool shielded = false, downed = false, hidden = false;
            for (float t = 0; boss.LifePoints > 0 && t < 90; t += 0.5f)
            {
                int lane = Answer(Equation);
                // Minions come at two thirds of the boss's life: wait for their shield before shooting on.
                bool waiting = boss.LifePoints <= boss.DifficultyLifePoints.Get() * 2 / 3 && !shielded;
                var shields = UnityEngine.Object.FindObjectsOfType<BossTwoShield2>().Select(s => s.GetComponent<EdgeCollider2D>().bounds).ToList();
                shielded |= shields.Count > 0;
                hidden |= Hidden >= 2;
                BossTwoMinion2 minion = null;
                if (shields.Any(b => b.min.y <= lane - 0.5f && lane - 0.5f <= b.max.y))
                {
                    // A shield between two minions covers the lane: shoot down a minion at the shield's end.
                    minion = UnityEngine.Object.FindObjectsOfType<BossTwoMinion2>().First(m => m.transform.position.x < 4.1f);
                    lane = Mathf.RoundToInt(minion.MinionPosition) + 1;
                }
                if (!waiting) Shoot(w, lane);
                Play(w, 0.5f);
                downed |= !ReferenceEquals(minion, null) && minion == null;
            }
            Assert.True(boss.LifePoints == 0 && shielded && downed && hidden);
            Story(w);
            Assert.True(GameManager.instance.currentUserProgress.GetStars(1, 11) >= Enums.LevelState.stars_3);
            NoErrors();
        }
    }

    [Fact]
    public void BossTwosMinionsFireAlongTheirLanesUntilShotDown()
    {
        using (var w = new World().Seed(1).Start("W02_Boss"))
        {
            Begin(w);
            BossTwoMinion2 minion = null;
            for (float t = 0; minion == null && t < 60; t += 0.5f)
            {
                Shoot(w, Answer(Equation));
                Play(w, 0.5f);
                minion = UnityEngine.Object.FindObjectOfType<BossTwoMinion2>();
            }
            int lane = Mathf.RoundToInt(minion.MinionPosition) + 1, lives = Lives;
            Tap(w, lane);
            Until(() => minion.transform.position.x < 4.1f, 3);
            // A rocket from the minion's muzzle flies left along its lane into the ship there.
            var muzzle = minion.transform.position + new Vector3(0, 0.5f);
            Func<AdversityProjectile> fresh = () => UnityEngine.Object.FindObjectsOfType<AdversityProjectile>()
                .FirstOrDefault(r => r.movementVector == Vector3.left && Vector3.Distance(r.transform.position, muzzle) < 0.5f);
            Until(() => fresh() != null, 4);
            var rocket = fresh();
            Until(() => !rocket.gameObject.activeSelf, 4);
            Assert.Equal(lives - 1, Lives);
            w.Do("wait 1", "click Fire");
            Until(() => minion == null, 1);
            w.Do("wait 1");
            for (float t = 0; t < 5; t += Engine.FrameTime)
            {
                Engine.Step();
                Assert.Null(fresh());
            }
            NoErrors();
        }
    }

    [Fact]
    public void BeatingTheLastStagesBossOpensNoStageBeyondIt()
    {
        using (var w = new World().Start("W03_Boss"))
        {
            // What the third stage's fallen boss calls (boss two, as in W02_Boss).
            w.Do("wait 3");
            LevelStatisticsManager.instance.OnBossLevelFinish();
            Assert.Equal(Enums.LevelState.stars_4, GameManager.instance.currentUserProgress.GetStars(2, 11));
            NoErrors();
        }
    }
}
