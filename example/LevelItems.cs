// Coins, power-ups, weapons, hazards and zones of the level scenes: the ships' weapons and their pools (every level), the
// rocket power-up with its lane warnings, and from the seventh level on, in turn, an item, hazard or zone section on top of
// the shared layout (levels 1 to 6 keep it alone: the first level's flow, the tutorials). Lanes 1..9 stand at y 0..8.
using System.Linq;
using UnityEngine;
using static Build;

public static partial class LevelScene
{
    enum Section { None, Items, Hazards, Zones }

    /// <summary>The section a level (index 0..12) holds: none before the seventh, then items, hazards and zones in turn.</summary>
    static Section SectionOf(int level) => level < 6 ? Section.None : (Section)(1 + (level - 6) % 3);

    /// <summary>The power-up types of the item levels, five a level (three blocks, a sine and a math task): each stage's three item levels show all of them.</summary>
    static readonly Enums.PowerUpType[] ItemTypes =
    {
        Enums.PowerUpType.antyTurretGun, Enums.PowerUpType.coinMagnet, Enums.PowerUpType.shield_x2, Enums.PowerUpType.slowMo, Enums.PowerUpType.life,
        Enums.PowerUpType.magnetGun, Enums.PowerUpType.coinMagnet_x2, Enums.PowerUpType.slowMo_x2, Enums.PowerUpType.speedDown, Enums.PowerUpType.speedUp,
        Enums.PowerUpType.rocket, Enums.PowerUpType.antyProjectile, Enums.PowerUpType.shield,
    };

    /// <summary>The project's layer collision matrix: enemy shots meet only the player and its shots (rockets pass the boss's own ships);
    /// the player's shots pass the player, its magnet and the triggers.</summary>
    static void LayerMatrix()
    {
        foreach (var l in new[] { 0, Layer.Obstacle, Layer.Trigger, Layer.TurretProjectile, Layer.Powerup, Layer.CoinMagnet })
            Engine.IgnoreLayerCollision(Layer.TurretProjectile, l);
        foreach (var l in new[] { Layer.Player, Layer.Trigger, Layer.CoinMagnet, Layer.PlayerProjectile })
            Engine.IgnoreLayerCollision(Layer.PlayerProjectile, l);
        Engine.IgnoreLayerCollision(Layer.Adversity, Layer.BossEntity);
    }

    /// <summary>The rocket power-up and the lane warnings it shows, then the level's section.</summary>
    static void Items(Level lv, int level)
    {
        var panel = Node<RocketsWarningPanel>("RocketsWarningPanel");
        for (int i = 1; i <= 9; i++) Node<SpriteRenderer>("Warning" + i, panel.transform).gameObject.SetActive(false);
        lv.assets.rocketPowerUpPrefab = Rocket(0, 1, -1).gameObject;
        switch (SectionOf(level))
        {
            case Section.Items: ItemSection(lv, (level - 6) / 3 * 5); break;
            case Section.Hazards: HazardSection(lv); break;
            case Section.Zones: ZoneSection(lv); break;
        }
    }

    /// <summary>Two coin areas, a power-up block behind each of the first three towers, a sine power-up and, after the last tower, a math task.</summary>
    static void ItemSection(Level lv, int k)
    {
        var coin = Coin(null, "AreaCoin", 0, 0, Enums.CoinType.normal);
        foreach (var (x, y0, y1) in new[] { (24, 2, 6), (56, 1, 4) })
        {
            var area = Prefab<ItemRandomizer>("CoinArea", x, 1, "Untagged", 0, 0, 0);
            area.coinItem = coin;
            area.item = coin.gameObject;
            area.points = new System.Collections.Generic.List<Vector3Int> { new Vector3Int(0, y0, 0), new Vector3Int(10, y1, 0) };
            Add(lv, area.gameObject, x, x + 10);
        }
        for (int i = 0; i < 3; i++) Block(lv, TowerX[i] + 9, i % 2 == 0 ? 8 : 2, ItemTypes[(k + i) % 13]);
        var sinus = PowerUp<SinusPowerUp>(lv, "SinusPowerUp", 64, 5, ItemTypes[(k + 3) % 13], -8, 0);
        sinus.sinHeight = 3;
        sinus.frequency = 2;
        var task = PowerUp<MathTaskPowerUp>(lv, "MathTaskPowerUp", 96, 5, ItemTypes[(k + 4) % 13], 0, 0);
        task.GetComponent<BoxCollider2D>().enabled = false;
        task.mathTaskPowerupType = Enums.MathTaskPowerUpType.Equation;
        task.WarningAnimationTime = task.ParticleDelayTime = task.PowerupDelayTime = 0.5f;
        task.SpawnPositionOffset = 0;
        task.spawnParticleSystem = Node<ParticleSystem>("Spawn", task.transform);
    }

    /// <summary>A shield and an anti-projectile block, moving spikes, flying spikes, a turret and a rocket.</summary>
    static void HazardSection(Level lv)
    {
        Block(lv, TowerX[0] + 9, 8, Enums.PowerUpType.shield);
        Block(lv, TowerX[1] + 9, 2, Enums.PowerUpType.antyProjectile);
        var spikes = Prefab<MovingSpikes>("MovingSpikes", 36, 3, "Adversity", Layer.Adversity);
        spikes.yBy = 3;
        spikes.time = 1.5f;
        TriggerOf(spikes, -8, 0);
        Add(lv, spikes.gameObject, 28, 37);

        var flying = Prefab<ItemRandomizer>("FlyingSpikesArea", 46, 1, "Untagged", 0, 0, 0);
        flying.toolbarTabIndex = 4;
        flying.points = new System.Collections.Generic.List<Vector3Int> { new Vector3Int(0, 0, 0), new Vector3Int(16, 8, 0) };
        var porcupine = Node<FlyingSpikes>("FlyingSpikes", flying.transform);
        porcupine.transform.localPosition = new Vector3(0, 5);
        var spike = Go("Spike", Go("Container", porcupine.transform).transform);
        Collider(spike, 0, 0, 1, 1, "Adversity", Layer.Adversity);
        spike.AddComponent<SpriteRenderer>();
        flying.item = spike; // the area spawns nothing (its fifth tab) but wants an item
        Add(lv, flying.gameObject, 46, 62);

        var turret = Prefab<Turret>("Turret", 77, 3, "Obstacle", Layer.Obstacle);
        turret.ProjectilePrefab = Shot<AdversityProjectile>(null, "TurretShot", "TurretProjectile", Layer.TurretProjectile);
        Set(turret, "projectileVelocity", 10f);
        Add(lv, turret.gameObject, 77, 78);
        // The rocket stays until its shot, sent from beyond the screen, has flown past the player.
        Add(lv, Rocket(86, 5, 0).gameObject, 86, 126);
    }

    /// <summary>Hyperspace, cockpit format, speed bonus, vertical boost, slow motion, steering change, a delayed trigger, dolly zoom and a portal.</summary>
    static void ZoneSection(Level lv)
    {
        Portal(lv, "Hyperspace", Enums.PortalType.Hyperspace, 24, 3, 0);
        var format = Zone<CyferBlatFormatArea>(lv, "FormatArea", 48);
        format.HideNumbers = 2;
        format.PanelType = CyferBlat.PanelType.Images;
        var bonus = Zone<HorizontalSpeedBonus>(lv, "SpeedBonus", 50);
        bonus.ChangeSpeedBy = 3;
        bonus.AffectionTime = 3;
        var boost = Prefab<VerticalSpeedBoost>("VerticalBoost", 58, 5, "VerticalSpeedBoost", Layer.Trigger);
        boost.ChangePostionBy = 2;
        Node<ParticleSystem>("Arrows", boost.transform).gameObject.AddComponent<ParticleSystemRenderer>();
        lv.assets.MoveVertUpMaterials = Enumerable.Range(0, 4).Select(i => new Material((Shader)null)).ToList();
        lv.assets.MoveVertDownMaterials = Enumerable.Range(0, 4).Select(i => new Material((Shader)null)).ToList();
        Add(lv, boost.gameObject, 58, 59);
        Zone<SlowMotionTrigger>(lv, "SlowMotionZone", 72).SlowMotionTime = 2;
        Zone<PlayerMovementTypeTrigger>(lv, "SteeringZone", 74).MovmentType = Enums.PlayerMovementType.tap;
        PowerUp<SinusPowerUp>(lv, "DelayedPowerUp", 86, 4, Enums.PowerUpType.random, -10, 1).sinHeight = 3;
        Zone<DollyZoomTrigger>(lv, "DollyZoomZone", 80).dollyZoomParams = new DollyZoomParams { maxZoom = 0.001f, zoomCurve = AnimationCurve.Linear(0, 0, 1, 1), dollyZoomTime = 2 };
        Portal(lv, "Portal", Enums.PortalType.Portal, 97, 7, 3);
    }

    /// <summary>A prefab at (x, lane) with a component T and a box from its corner (w by h; none when w is 0).</summary>
    static T Prefab<T>(string name, float x, int lane, string tag, int layer, float w = 1, float h = 1) where T : Component
    {
        var go = Engine.Prefab(name);
        go.transform.position = new Vector3(x, lane - 1);
        if (w > 0) Collider(go, 0, 0, w, h, tag, layer).gameObject.AddComponent<SpriteRenderer>();
        return go.AddComponent<T>();
    }

    /// <summary>A zone: a column across all lanes at x, added to the level.</summary>
    static T Zone<T>(Level lv, string name, float x, string tag = "Untagged") where T : Component
    {
        var zone = Prefab<T>(name, x, 1, tag, Layer.Trigger, 0);
        Collider(zone.gameObject, 0, -12, 1, 30, tag, Layer.Trigger);
        Add(lv, zone.gameObject, x, x + 1);
        return zone;
    }

    /// <summary>A portal (or hyperspace) whose entrance is a column at x and whose exit stands length units on, at a lane (a column when 0).</summary>
    static void Portal(Level lv, string name, Enums.PortalType type, float x, float length, int lane)
    {
        var portal = Engine.Prefab(name);
        portal.transform.position = new Vector3(x, 0);
        var enter = Node<Portal>("Enter", portal.transform);
        var exit = Node<Portal>("Exit", portal.transform);
        exit.transform.localPosition = new Vector3(length, lane - 1);
        Collider(enter.gameObject, 0, -12, 1, 30, "Portal", Layer.Trigger);
        Collider(exit.gameObject, 0, lane == 0 ? -12 : 0, 1, lane == 0 ? 30 : 1, "Portal", Layer.Trigger);
        enter.Type = exit.Type = type;
        exit.Part = Enums.PortalPart.Exit;
        enter.Exits = new[] { exit };
        Add(lv, portal, x, x + length + 1);
    }

    /// <summary>A trigger column x units from the target (in its space) that fires it after the delay.</summary>
    static void TriggerOf(MonoBehaviour target, float x, float delay)
    {
        var go = Go("Trigger", target.transform);
        go.transform.localPosition = new Vector3(x, 0);
        Collider(go, 0, -20, 1, 40, "Untagged", Layer.Trigger);
        var t = go.AddComponent<Trigger>();
        t.TriggeredObject = target;
        t.Delay = t.easyDelay = t.mediumDelay = delay;
    }

    /// <summary>A power-up of the type at (x, lane), fired by a trigger column triggerX units before it, added to the level.</summary>
    static T PowerUp<T>(Level lv, string name, float x, int lane, Enums.PowerUpType type, float triggerX, float delay) where T : BasePowerUp
    {
        var p = Prefab<T>(name, x, lane, "PowerUp", Layer.Powerup);
        p.powerUpType = type;
        p.collectParticleSystem = Node<ParticleSystem>("Collect", p.transform);
        TriggerOf(p, triggerX, delay);
        Add(lv, p.gameObject, x + triggerX, x + 1);
        return p;
    }

    /// <summary>A power-up of the type inside a block that the player's shots break (and that costs a life when flown into).</summary>
    static void Block(Level lv, float x, int lane, Enums.PowerUpType type)
    {
        var b = Prefab<DestroyablePowerUp>("PowerUpBlock", x, lane, "PowerUp", Layer.Powerup);
        b.GetComponent<BoxCollider2D>().enabled = false;
        b.powerUpType = type;
        b.collectParticleSystem = Node<ParticleSystem>("Collect", b.transform);
        b.destroyableObject = Go("Block", b.transform);
        Collider(b.destroyableObject, 0, 0, 1, 1, "Obstacle", Layer.Obstacle).gameObject.AddComponent<SpriteRenderer>();
        Add(lv, b.gameObject, x, x + 1);
    }

    /// <summary>A rocket at (x, lane), its trigger column triggerX units before it, and its shot (shown once the lane's warning is over).</summary>
    static Rocket Rocket(float x, int lane, float triggerX)
    {
        var rocket = Prefab<Rocket>("Rocket", x, lane, "Untagged", 0, 0);
        TriggerOf(rocket, triggerX, 0);
        rocket.ProjectilePrefab = Shot<AdversityProjectile>(rocket.transform, "RocketShot", "TurretProjectile", Layer.TurretProjectile);
        rocket.ProjectilePrefab.gameObject.SetActive(false);
        return rocket;
    }

    /// <summary>A shot (under parent, or a prefab when parent is null): a small box with its body and sprite.</summary>
    static T Shot<T>(Transform parent, string name, string tag, int layer) where T : Component
    {
        var go = parent == null ? Engine.Prefab(name) : Go(name, parent);
        go.transform.localPosition = new Vector3(0.5f, 0.5f);
        Collider(go, -0.2f, -0.2f, 0.4f, 0.4f, tag, layer);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<SpriteRenderer>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The ships' weapons and their pools: hit, miss, shot and reload particles and sounds for every weapon, the Bumblebee's
    /// own laser, and the player's projectile gun, which fires the magnet gun's coin-pulling series and the anti-turret gun's
    /// shot that splits in three.
    /// </summary>
    static void Weapons(PlayerController p)
    {
        var pools = new[] { "Hit", "Miss", "Shot", "Reload" }.Select(n => Particle(n + "Particle")).ToArray();
        foreach (var w in p.allSpecialWeapon.Append(p.standardWeapon))
        {
            (w.hitParticlePrefab, w.misshitParticlePrefab, w.shotParticlePrefab, w.reloadParticlePrefab) = (pools[0], pools[1], pools[2], pools[3]);
            w.shotSound = w.hitSound = w.misshitSound = new AudioClip();
            w.fireRate = w.weaponType == Enums.WeaponType.Projectile ? 2 : w.fireRate;
            w.projectilePower = 500;
            w.seriesScale = AnimationCurve.Linear(0, 0.6f, 1, 1);
        }
        var magnet = p.allSpecialWeapon[0];
        magnet.projectilePrefab = Shot<Projectile>(null, "MagnetShot", "GetCoinObject", Layer.PlayerProjectile);
        magnet.numberOfShotsInSeries = 3;
        magnet.projectileFireRate = 0.1f;
        var anti = p.allSpecialWeapon[1];
        anti.numberOfShotsInSeries = 1;
        anti.projectileThreeLevelPrefab = Shot<ProjectileThreeLevel>(null, "ThreeWayShot", "Laser", Layer.PlayerProjectile);
        anti.projectileThreeLevelPrefab.weaponSO = anti;
        anti.projectileThreeLevelPrefab.smallProjectilePrefab = Shot<Projectile>(null, "SmallShot", "Laser", Layer.PlayerProjectile);
        anti.projectileThreeLevelPrefab.smallProjectileSpawnTime = 0.2f;
        // Shots start just ahead of the ship.
        var gun = Node<ProjectileWeapon>("ProjectileGun", p.transform);
        gun.transform.localPosition = new Vector3(1.2f, 0.5f);
        gun.playerController = p;
        Set(p, "ProjectileWeaponPrefab", gun);

        var bee = p.allShips.First(s => s.shipEnum == Enums.Ships.Bumblebee);
        var laser = bee.Weapon.gameObject;
        Object.DestroyImmediate(bee.Weapon);
        var beeLaser = laser.AddComponent<BumbleBeeRaycastLaser>();
        beeLaser.playerController = p;
        beeLaser.LightElemntsToDisable = new GameObject[0];
        laser.GetComponent<LineRenderer>().positionCount = 10;
        Set(beeLaser, "_laserAudioClips", Enumerable.Range(0, 9).Select(i => new AudioClip()).ToArray());
        bee.Weapon = beeLaser;
    }
}
