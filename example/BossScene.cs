// Scene builder for the boss levels W01_Boss (boss one), W02_Boss and W03_Boss (boss two): the parts a level shares,
// a row of coins on the way in, the boss trigger, BossFightManager, the boss life panel, the boss, whose animators
// send the animation-end events its controller waits for, and the story that follows the boss's fall.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class BossScene
{
    /// <summary>Level-root x of the boss trigger; the boss stands 16 further on, so it is at world x 12 when the fight begins.</summary>
    public const float TriggerX = 30f;

    public static void Register()
    {
        Engine.RegisterScene("W01_Boss", () => Create(0));
        Engine.RegisterScene("W02_Boss", () => Create(1));
        Engine.RegisterScene("W03_Boss", () => Create(2));
    }

    static void Create(int stage)
    {
        var lv = LevelScene.Parts(stage, 11, Enums.LevelType.Boss);
        // The boss hides the cockpit's digits itself; the level starts with all of them shown.
        lv.assets.W01_hiddenNumbers[11] = lv.assets.W02_hiddenNumbers[11] = Enums.HiddenNumbers._0;
        lv.manager.AddComponent<BossFightManager>();
        var life = lv.pause.BossLife_Panel;
        life.SetActive(true);
        var bar = UiNode<Image>("Bar", life.transform);
        bar.gameObject.SetActive(false);
        life.AddComponent<BossPanel>().BossLifeBar = bar;

        var coins = Engine.Prefab("Coins");
        coins.transform.position = new Vector3(8, 0);
        for (int i = 0; i < 5; i++) LevelScene.Coin(coins.transform, "Coin" + (i + 1), 2 * i, 4, Enums.CoinType.normal);
        LevelScene.Add(lv, coins, 8, 17);
        // The trigger is a line across the lanes: where the level stops, it stands just behind the ship's nose, so rockets reach the ship first.
        var trigger = Go("BossTrigger", lv.levelRoot);
        trigger.transform.localPosition = new Vector3(TriggerX, 0);
        trigger.layer = Layer.Trigger;
        var line = trigger.AddComponent<EdgeCollider2D>();
        line.isTrigger = true;
        line.points = new[] { new Vector2(0, -12), new Vector2(0, 18) };
        trigger.AddComponent<BossTrigger>();
        // Off screen on the left: rockets end here, back in their pool.
        LevelScene.Collider(Go("Bounds"), -14, -20, 1, 60, "Untagged", 0);

        var boss = Go(stage == 0 ? "BossOne" : "BossTwo", lv.levelRoot);
        boss.transform.localPosition = new Vector3(TriggerX + 16, stage == 0 ? 1 : 0);
        var explosion = Engine.Prefab("Explosion");
        explosion.AddComponent<ParticleSystem>();
        Lasting(explosion, 1);
        if (stage == 0) BossOne(boss, explosion);
        else BossTwo(boss, explosion);
        // The fallen boss's story, then the menu (on the next stage's panel, where there is one).
        LevelStory.PostStory(lv, stage < 2);
    }

    /// <summary>Boss one: a target at lane 2 that the first shot wakes, a hit box, a pointer line and three lasers.</summary>
    static void BossOne(GameObject boss, GameObject explosion)
    {
        var pointer = boss.AddComponent<LineRenderer>();
        pointer.SetPosition(0, new Vector3(-0.2f, 0.5f));
        pointer.enabled = false;
        var c = boss.AddComponent<BossOneController>();
        c.DifficultyLifePoints = new DifficultyDependentInt { Values = new[] { 6, 8, 10 } };
        c.DifficultyParameters = new[]
        {
            new BossOneDifficultyParameters { PositionChangeTime = 2f, ShootWaitDelay = 1f, PositionChangeDelay = 0.5f },
            new BossOneDifficultyParameters { PositionChangeTime = 1.5f, ShootWaitDelay = 0.8f, PositionChangeDelay = 0.3f },
        };
        c.MovementAreaWidth = 4;
        c.firstHiddenNumbersLifePoints = 4;
        c.hiddenNumbers = 3;
        c.BossDefeatedExplosionParticle = explosion;
        var anim = Animated("Body", boss.transform).AddComponent<BossOneAnimatorHelper>();
        Engine.OnTrigger(anim.GetComponent<Animator>(), "Showup", 1.5f, "ShowupAnimationEnded");
        Engine.OnTrigger(anim.GetComponent<Animator>(), "BossLostBattle", 2f, "EscapeAnimationEnded");
        var target = Go("Target", boss.transform);
        c.ActivationTriggerToDestroy = target;
        c.BossActivationTrigger = LevelScene.Collider(target, 0, 0, 2, 1, "Adversity", Layer.BossEntity);
        c.BossHitCollider = LevelScene.Collider(Go("HitBox", boss.transform), 0, 0, 2, 1, "Adversity", Layer.BossEntity);
        c.BossHitCollider.enabled = false;

        var laser = c._laser = Node<BossOneLaser>("Lasers", boss.transform);
        laser.LaserTransforms = Enumerable.Range(0, 3).Select(i =>
        {
            var t = Go("Laser" + (i + 1), laser.transform).transform;
            t.localPosition = new Vector3(0, 0.2f + 0.3f * i);
            return t;
        }).ToArray();
        laser.ShootPositions = Enumerable.Repeat(new Vector2(-0.5f, 0), 3).ToArray();
        laser.WarmupParticleSystem = Node<ParticleSystem>("Warmup", laser.transform);
        laser.firePower = 60;
        var shot = Engine.Prefab("BossLaserShot");
        LevelScene.Collider(shot, -0.2f, -0.1f, 0.4f, 0.2f, "BossLaser", Layer.BossLaser);
        laser.ProjectilePrefab = shot.AddComponent<Rigidbody2D>();
        Lasting(shot, 3);
    }

    /// <summary>Boss two: a ship with seven cannons, the corsair on its rope (hit box one lane below its pivot), minions and shields.</summary>
    static void BossTwo(GameObject boss, GameObject explosion)
    {
        var c = boss.AddComponent<BossTwoController2>();
        c.DifficultyLifePoints = new DifficultyDependentInt { Values = new[] { 6, 9, 12 } };
        c.DifficultyParameters = new[]
        {
            new BossTwoifficultyParameters2 { RocketShootDelay = 2.5f, HiddenNumbers = 0, MinionSpawnDelay = 4f },
            new BossTwoifficultyParameters2 { RocketShootDelay = 2f, HiddenNumbers = 2, MinionSpawnDelay = 3f },
            new BossTwoifficultyParameters2 { RocketShootDelay = 1.5f, HiddenNumbers = 4, MinionSpawnDelay = 3f },
        };
        c.BossDefeatedExplosionParticle = explosion;
        var ship = Animated("Ship", boss.transform);
        ship.transform.localPosition = new Vector3(1.5f, 4);
        ship.AddComponent<BossTwoAnimatorHelper>();
        c.ShipAnimator = ship.GetComponent<Animator>();
        Engine.OnTrigger(c.ShipAnimator, "ShowUp", 2f, "ShowupAnimationEnded");
        // Cannons 0-1 aim at lanes 7-9, 2-3 at 5-6, 4 at 4-5, 5-6 at 1-3 (BossTwoController2's map), so each stands near its lanes.
        var heights = new[] { 8f, 7f, 5.5f, 4.5f, 3.5f, 2f, 1f };
        c.Cannons = heights.Select((y, i) => { var t = Go("Cannon" + (i + 1), boss.transform).transform; t.localPosition = new Vector3(0, y); return t; }).ToArray();

        var rope = Node<LineRenderer>("Rope", boss.transform);
        c.ropeLineRend = rope;
        c.ropeStartPoint = Go("RopeStart", boss.transform).transform;
        c.ropeStartPoint.localPosition = new Vector3(3, 12);
        var corsair = c.Corrsair = Animated("Corrsair", boss.transform);
        corsair.transform.localPosition = new Vector3(3, 12);
        corsair.AddComponent<BossTwoAnimatorHelper>();
        c.CorrsairAnimator = corsair.GetComponent<Animator>();
        Engine.OnTrigger(c.CorrsairAnimator, "BossDies", 2f, "EscapeAnimationEnded");
        LevelScene.Collider(corsair, -0.5f, -1.5f, 1, 1, "Adversity", Layer.BossEntity);
        c.ropeEndPoint = Go("RopeEnd", corsair.transform).transform;

        var rocket = Engine.Prefab("BossRocket");
        rocket.AddComponent<Rigidbody2D>();
        LevelScene.Collider(rocket, -0.3f, -0.2f, 0.6f, 0.4f, "Adversity", Layer.Adversity);
        c.RocketPrefab = rocket.AddComponent<AdversityProjectile>();
        c.RocketPrefab.PlayerHitParticle = Engine.Prefab("RocketHit");
        Lasting(c.RocketPrefab.PlayerHitParticle, 1);
        c.RocketVelocity = 10;

        var minion = Engine.Prefab("Minion").AddComponent<BossTwoMinion2>();
        LevelScene.Collider(minion.gameObject, -0.5f, 0, 1, 1, "Adversity", Layer.BossEntity);
        minion.gameObject.AddComponent<SpriteRenderer>();
        // Once the minion has flown in, its animation's event starts its rockets.
        Engine.OnTrigger(minion.gameObject.AddComponent<Animator>(), "Fly", 2f, "MinionCoroutine");
        minion.MaskObjects = new List<GameObject> { Go("Mask1", minion.transform), Go("Mask2", minion.transform) };
        minion.ConnectedShields = new List<BossTwoShield2>();
        minion.RocketPrefab = c.RocketPrefab;
        minion.RocketVelocity = 6;
        c.MinionPrefab = minion;
        c.MinionSpawnX = new[] { 4f };
        var shield = Engine.Prefab("Shield");
        shield.AddComponent<LineRenderer>();
        shield.tag = "Adversity";
        shield.layer = Layer.BossEntity;
        shield.AddComponent<EdgeCollider2D>().isTrigger = true;
        c.BossShieldPrefab = shield.AddComponent<BossTwoShield2>();

        var warnings = Go("RocketWarnings");
        for (int i = 1; i <= 9; i++)
        {
            var w = Node<SpriteRenderer>("Warning" + i, warnings.transform);
            w.transform.position = new Vector3(-8, i - 0.5f);
            w.gameObject.SetActive(false);
        }
        warnings.AddComponent<RocketsWarningPanel>();
    }

    /// <summary>A blank animated part: a sprite and its Animator.</summary>
    static GameObject Animated(string name, Transform parent)
    {
        var go = Go(name, parent);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        return go;
    }

    /// <summary>The object removes itself some seconds after it is made (ObjectDestruction by time).</summary>
    static void Lasting(GameObject go, float seconds)
    {
        var d = go.AddComponent<ObjectDestruction>();
        d.Type = Enums.ObjectDestructionType.Time;
        d.TimeToDie = seconds;
    }
}
