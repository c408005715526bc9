// Coins and power-ups, weapons and zones (jobs 14, 15, 16) played in the level scenes' item and zone sections.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests
{
    static PlayerController P => PlayerController.instance;
    /// <summary>The player's x in level-root space, where the layout places things.</summary>
    static float At => LevelScene.PlayerX - GameObject.Find("Level").transform.position.x;

    static void Until(Func<bool> done, float seconds = 20)
    {
        for (float t = 0; t < seconds && !done(); t += Engine.FrameTime) Engine.Step();
        Assert.True(done());
    }

    /// <summary>Starts a level (with a seed, after a change to the saved progress, when given), closes the shop and lets the countdown run.</summary>
    static World Level(string scene, Action<UserProgress> progress = null, int? seed = null)
    {
        var w = new World();
        if (seed != null) w.Seed(seed.Value);
        w.Start(scene);
        if (progress != null)
        {
            progress(GameManager.instance.currentUserProgress);
            Engine.LoadScene(scene);
            Engine.Run(1);
        }
        if (World.Shown("ShopPanel/Play")) w.Do("click ShopPanel/Play");
        return w.Do("wait 4");
    }

    /// <summary>Steers to a lane with the handler every steering panel calls, and waits until the ship is there.</summary>
    static void To(int lane)
    {
        DashboardController.instance.SetStandardPlayerPosition(lane);
        Until(() => Mathf.Abs(P.transform.position.y + 1 - lane) < 0.01f);
    }

    /// <summary>The lane of the next tower's number cube.</summary>
    static int Cube() => GameObject.Find("Level").GetComponentsInChildren<NumberCube>(true).Select(c => c.transform.position)
        .Where(p => p.x > P.transform.position.x).OrderBy(p => p.x).Select(p => Mathf.RoundToInt(p.y) + 1).First();

    /// <summary>Flies through the i-th tower: 10 units before it to its number cube's lane, fire, and on past it.</summary>
    static void Pass(World w, int i)
    {
        Until(() => At > LevelScene.TowerX[i] - 10);
        To(Cube());
        w.Do("click Fire");
        Until(() => At > LevelScene.TowerX[i] + 1.5f);
    }

    /// <summary>Breaks the power-up block at x in a lane with a shot and flies through its power-up.</summary>
    static void Block(World w, float x, int lane)
    {
        To(lane);
        Until(() => At > x - 4);
        w.Do("click Fire");
        Until(() => At > x + 1);
    }

    static bool Lit(int icon) => PowerupControlls.instance.controllersImages[icon].color.Equals(Color.white);
    static int Shown(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");
    static void NoErrors() => Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Error") || l.Contains("Exception"));

    [Fact]
    public void ABrokenBlockGivesAMagnetThatPullsACoinAreaInAndTheHudCountsIt()
    {
        using (var w = Level("W01_Lvl07"))
        {
            Pass(w, 0);
            Pass(w, 1);
            Block(w, LevelScene.TowerX[1] + 9, 2);
            Assert.True(Lit(1) && !P.CoinMagnet.activeSelf);
            int hud = int.Parse(World.TextOf("HUD/Coins"));
            w.Do("click PowerUp");
            Assert.True(P.CoinMagnet.activeSelf && !Lit(1));
            // The second coin area lies in lanes 2 to 4: from lane 2 the magnet takes every coin of it.
            var area = GameObject.Find("Level").GetComponentsInChildren<ItemRandomizer>().OrderBy(r => r.transform.position.x).Last().GetComponentsInChildren<Coin>();
            Until(() => At > 67);
            Assert.All(area, c => Assert.False(c.coinSprite.gameObject.activeSelf));
            Assert.Equal(hud + area.Length, int.Parse(World.TextOf("HUD/Coins")));
            Assert.InRange(PowerupControlls.instance.powerUpTimeControll.fillAmount, 0.01f, 0.99f);
            NoErrors();
        }
    }

    [Fact]
    public void TwoAvailablePowerUpTypesComeInTurnAndExcludingBothGivesNone()
    {
        using (new World().Start())
        {
            var go = new GameObject("PowerUpsManager");
            go.SetActive(false);
            var manager = go.AddComponent<PowerUpsManager>();
            manager.powerUpAvailability = new[] { Enums.PowerUpType.shield, Enums.PowerUpType.slowMo }.Select(t => new PowerUpAvailable { powerupType = t }).ToList();
            go.SetActive(true);
            Assert.Equal(new[] { Enums.PowerUpType.shield, Enums.PowerUpType.slowMo, Enums.PowerUpType.shield },
                Enumerable.Range(0, 3).Select(i => manager.GetRandomPowerUpType()).ToArray());
            var pick = System.Threading.Tasks.Task.Run(() => manager.GetRandomPowerUpTypeExcept(Enums.PowerUpType.shield, Enums.PowerUpType.slowMo));
            Assert.True(pick.Wait(2000) && pick.Result == Enums.PowerUpType.none);
        }
    }

    [Fact]
    public void BumblebeeLaserBreaksCubesAndBlocksAndTheAntiTurretGunFiresAThreeWayShot()
    {
        using (var w = Level("W01_Lvl07", p => p.selectedShipId = MainMenuScene.Ships().FindIndex(s => s.shipEnum == Enums.Ships.Bumblebee)))
        {
            Assert.IsType<BumbleBeeRaycastLaser>(P.CurrentShip.Weapon);
            Pass(w, 0);
            Block(w, LevelScene.TowerX[0] + 9, 8);
            Assert.True(Lit(0));
            w.Do("click PowerUp");
            Assert.Same(P.allSpecialWeapon[1], P.currentWeapon);
            Assert.Equal(1f, PowerupControlls.instance.powerUpBulletControll.fillAmount);
            To(Cube());
            w.Do("click Fire");
            Until(() => Shown("SmallShot") == 3);
            Until(() => At > LevelScene.TowerX[1] + 1.5f);
            Assert.Equal((3, 4, 0.8f), (P.GetNumberOfLifes(), P.currentAmmo, PowerupControlls.instance.powerUpBulletControll.fillAmount));
            NoErrors();
        }
    }

    [Fact]
    public void ZonesChangeSpeedLaneTimeSteeringCockpitAndDepthAndThePortalCarriesTheShip()
    {
        // The towers' lanes are random: one seed leaves time to reach each after the zones move the ship.
        using (var w = Level("W01_Lvl09", seed: 10))
        {
            var speed = LevelSpeedManager.instance;
            Pass(w, 0);
            Until(() => speed.LevelSpeed == LevelSpeedManager.MaximumSpeed);
            Until(() => speed.LevelSpeed == speed.StartingLevelSpeed);
            Pass(w, 1);
            To(5);
            Until(() => At > 51);
            Assert.Equal((2, CyferBlat.PanelType.Images), (CyferBlat.instance.HiddenNumbers, CyferBlat.instance.VisiblePanel));
            Assert.True(speed.LevelSpeed > speed.StartingLevelSpeed + 2);
            Until(() => At > 62);
            Assert.Equal(7, P.GetPlayerPosition());
            Pass(w, 2);
            var sinus = UnityEngine.Object.FindObjectsOfType<SinusPowerUp>().Single(s => s.name == "DelayedPowerUp(Clone)");
            float x = sinus.transform.localPosition.x;
            Until(() => At > 74);
            Assert.True(Time.timeScale < 0.9f && World.Shown("Tap/Lane1") && !World.Shown("Swipe"));
            // The delayed trigger at 76 sets the power-up off a second later, 4.5 units on.
            Until(() => sinus.transform.localPosition.x < x);
            Assert.True(At > 79);
            var far = UnityEngine.Object.FindObjectOfType<PlanManager>().plans.Last().planGO.transform;
            Until(() => far.localScale.x < 0.9f);
            Pass(w, 3);
            Until(() => !P.GetComponent<BoxCollider2D>().enabled);
            Assert.True(speed.LevelSpeed > 20 && P.IsInvunerable);
            Until(() => P.GetComponent<BoxCollider2D>().enabled);
            Assert.Equal(3, P.GetPlayerPosition());
            Assert.True(At > 104 && !P.IsInvunerable);
            NoErrors();
        }
    }
}
