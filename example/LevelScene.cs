// Scene builder for the levels W0n_Lvl01..13: the level's managers, the player with its ships and laser,
// the camera and cockpit, the HUD, dashboard, shop, pause, game-over and score-board panels, and a small
// layout of prefabs (measured towers of number cubes, coins, a power-up, an obstacle, the level end).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

public static partial class LevelScene
{
    /// <summary>Lanes 1..9 stand at y 0..8; the player flies at this x.</summary>
    public const float PlayerX = -5f;
    /// <summary>Where the layout puts its measured towers (level-root x); each tower's number cube starts at lane 5.</summary>
    public static readonly float[] TowerX = { 20, 44, 68, 92 };
    /// <summary>
    /// Level-root x of the level end, 16 units past the last tower at 92; Layout places the
    /// LevelEnd trigger here.
    /// </summary>
    public const float LevelEndX = 108f;

    public static void Register()
    {
        // Registers three stages of thirteen levels, 39 scenes in all, from the zero-based stage
        // and level indices that Create receives.
        for (int s = 0; s < 3; s++)
            for (int l = 0; l < 13; l++)
            {
                // The lambdas capture these copies, not the loop variables. A C# for-loop variable
                // is one shared variable, so without the copies every scene would see the final
                // values s = 3 and l = 13 when it is built.
                int stage = s, level = l;
                // The name uses 1-based, two-digit numbers: s = 0, l = 0 gives "W01_Lvl01", and s
                // = 2, l = 12 gives "W03_Lvl13".
                Engine.RegisterScene("W0" + (s + 1) + "_Lvl" + (l + 1).ToString("00"), () => Create(stage, level));
            }
        // The conference menu's test level: the third level of the first stage.
        Engine.RegisterScene("Level03", () => Create(0, 2));
        LayerMatrix();
    }

    /// <summary>Everything a level holds, then its layout.</summary>
    public static void Create(int stage, int level)
    {
        // Parts must run first. It creates the deserializer's empty prefab lists and the level
        // root, which Layout appends to and then sorts.
        var lv = Parts(stage, level, Enums.LevelType.Normal);
        Items(lv, level);
        // Layout comes after Items, so the sort in Layout also reorders whatever Items added to
        // the deserializer before it.
        Layout(lv);
        LevelStory.Add(lv, stage, level);
    }

    /// <summary>What the parts of a level scene refer to while they are built, for the layouts.</summary>
    public class Level
    {
        /// <summary>
        /// Holds the prefab and meta lists that Add fills in step and that Layout sorts by left
        /// bound.
        /// </summary>
        public LevelDeserializer deserializer;
        public LevelAssetsManager assets;
        /// <summary>
        /// The "Level" root object; the level end is placed under it in local coordinates.
        /// </summary>
        public Transform levelRoot;
        public PlayerController player;
        public PausePanel pause;
        public Transform gui;
        public FadeSprite blackout;
        /// <summary>
        /// One blank sprite, made first in Parts and handed to every renderer, icon and placeholder
        /// that needs a sprite.
        /// </summary>
        public Sprite sprite;
        /// <summary>
        /// Set by CameraAndCockpit; Gui reads it to hand over its canvas scaler, so that order must
        /// hold.
        /// </summary>
        public AspectRatioManager aspect;
        public GameObject manager;
    }

    /// <summary>The parts every level scene shares: managers, player, camera and cockpit, GUI and dashboard.</summary>
    public static Level Parts(int stage, int level, Enums.LevelType type)
    {
        // The shared sprite is created before anything else because Managers (through Assets) and
        // Player both read lv.sprite.
        var lv = new Level { sprite = Sprite() };
        // Persistent runs before the level managers are made, so in a standalone start the
        // GameManager already holds the current level when they are created.
        Persistent(stage, level, Node<BuildManager>("BuildManager"));
        Node<LocalizationManager>("LocalizationManager");
        Node<EventSystem>("EventSystem");
        Managers(lv, type);
        // The blackout is made here, before Gui, which hands this same FadeSprite to the pause
        // panel, score board and game-over panel.
        lv.blackout = Node<FadeSprite>("Blackout");
        // Private fields are set by name: a 0.3 fade time and a maximum alpha of 180.
        Set(lv.blackout, "_fadeTime", 0.3f);
        Set(lv.blackout, "_maxAlpha", 180f);
        var root = Go("Level");
        root.tag = "LevelBasePrefab";
        // The level root carries its own Rigidbody2D.
        root.AddComponent<Rigidbody2D>();
        Go("Prefabs", root.transform);
        lv.levelRoot = root.transform;
        Player(lv);
        // CameraAndCockpit has to precede Gui, because Gui writes to lv.aspect, which only
        // CameraAndCockpit assigns; swapping them leaves lv.aspect null at that point.
        CameraAndCockpit(lv);
        Gui(lv);
        Dashboard(lv);
        return lv;
    }

    /// <summary>The managers that persist from MainMenu (DontDestroyOnLoad); made here only when the scene comes up without the menu (Level03 from the conference menu, the makers' tools).</summary>
    static void Persistent(int stage, int level, BuildManager bm)
    {
        // When a GameManager already exists, nothing here runs, not even the BuildManager setup
        // below; the scene's BuildManager then stays as Node made it.
        if (GameManager.instance != null) return;
        // The progress below is built now, before any Awake, so the scene's BuildManager is known to it early.
        bm.configuration = BuildConfiguration.instance;
        BuildManager.instance = bm;
        var gm = Node<GameManager>("GameManager");
        // Three stages and thirteen levels, the same counts that Register loops over and that
        // UserProgress gets below.
        gm.numberOfStages = 3;
        gm.numberOfLevels = 13;
        gm.heightChanges = new[] { 1, 2, 3, 4 };
        gm.allShipInfo = MainMenuScene.Ships();
        gm.currentProfil = new Profil(1, "Player", 1, 1, 2015, Enums.Gender.unknown);
        gm.currentUserProgress = new UserProgress(3, 13);
        gm.currentUserProgress.unlockShips = new List<Enums.Ships>(); // as the menu's SelectShip makes it
        // Takes the zero-based stage and level passed down from Create; the "Level03" scene passes
        // (0, 2).
        gm.SetCurrentLevel(stage, level);
        Node<MeasurmentManager>("MeasurmentManager");
        Node<MessengerHelper>("MessengerHelper");
        ShopUnlocker();
    }

    /// <summary>The shop's unlocker (it persists from MainMenu into the levels) with its data: four power-ups a stage, one a level, dearer each.</summary>
    public static void ShopUnlocker()
    {
        var unlocker = Node<PowerupShopUnlocker>("PowerupShopUnlocker");
        // Works on however many unlock entries the component already holds; with none, this loop
        // does nothing.
        for (int i = 0; i < unlocker.powerUpUnlock.Count; i++)
        {
            var u = unlocker.powerUpUnlock[i];
            // i / 4 and i % 4 give the stage and level: entry 5 becomes stage 1, level 1, and
            // entry 9 becomes stage 2, level 1.
            u.stageUnlock = (Enums.Stages)(i / 4);
            u.levelUnlock = (Enums.Levels)(i % 4);
            // The price rises by 5 for each entry: entry 0 costs 10, entry 3 costs 25 and entry 9
            // costs 55.
            u.price = 10 + 5 * i;
            u.powerupIcon = Sprite();
        }
    }

    static void Managers(Level lv, Enums.LevelType type)
    {
        // The LevelManager object is kept in lv.manager so that later builders can reach it.
        var go = lv.manager = Go("LevelManager");
        go.AddComponent<LevelManager>().LevelType = type;
        go.AddComponent<LevelPrefabManager>();
        var speed = go.AddComponent<LevelSpeedManager>();
        // Speeds for the easy and hard settings; the hard one is about 1.7 times the easy one.
        speed.EasyLevelSpeed = 3.5f;
        speed.HardLevelSpeed = 6f;
        lv.deserializer = Node<LevelDeserializer>("LevelDeserializer");
        // These lists start empty. Add appends one prefab and one meta entry at a time, keeping
        // the two lists the same length and index-aligned, and Layout depends on that when it
        // reorders them.
        lv.deserializer.LevelPrefabs = new List<GameObject>();
        lv.deserializer.LevelPrefabsMeta = new List<PrefabSpawnParameters>();
        lv.deserializer.EndlessObstacles = new List<EndlessManager.LevelObstacles>();
        // Assets needs lv.sprite, which Parts set before calling Managers.
        lv.assets = Assets(lv.sprite);
        Node<ObstaclesManager>("ObstaclesManager");
        var powerUps = Node<PowerUpsManager>("PowerUpsManager");
        // Four power-up types are listed, each wrapped in a fresh PowerUpAvailable entry.
        powerUps.powerUpAvailability = new[] { Enums.PowerUpType.shield, Enums.PowerUpType.slowMo, Enums.PowerUpType.coinMagnet, Enums.PowerUpType.life }
            .Select(t => new PowerUpAvailable { powerupType = t }).ToList();
        Node<LevelStatisticsManager>("LevelStatisticsManager");
        Node<LevelMeasurmentManager>("LevelMeasurmentManager");
        Node<LevelTimeManager>("LevelTimeManager");
        Node<FPSCounter>("FPSCounter");
        Node<StoryBoardManager>("StoryBoardManager");
        Node<LevelFinishManager>("LevelFinishManager");
        var fx = Go("FxSoundManager");
        fx.AddComponent<AudioSource>();
        Fill(fx.AddComponent<FxSoundManager>());
        Node<LevelMusic>("LevelMusic");
        Plans(lv);
    }

    static LevelAssetsManager Assets(Sprite sp)
    {
        var a = Node<LevelAssetsManager>("LevelAssetsManager");
        // Each call builds a new list of nine references to the one sprite, so no two asset fields
        // share a list object.
        List<Sprite> Nine() => Enumerable.Repeat(sp, 9).ToList();
        a.W01_coinSprites = Nine(); a.W02_coinSprites = Nine(); a.W03_coinSprites = Nine();
        a.W01_coinSpecialSprites = Nine(); a.W02_coinSpecialSprites = Nine(); a.W03_coinSpecialSprites = Nine();
        a.W01_numberCubeSprites = Nine(); a.W01_numberCubeDotsSprites = Nine(); a.W03_numberCubeSprites = Nine();
        a.W01_destroyableCubesSprites = Nine(); a.W02_destroyableCubesSprites = Nine(); a.W03_destroyableCubesSprites = Nine();
        a.W02_numberCubeSprite = sp;
        // Hidden digits on the cockpit panel grow with the level: 1 to 7 in stage 1, 3 to 7 in stage 2.
        a.W01_hiddenNumbers = Enumerable.Range(0, 13).Select(l => (Enums.HiddenNumbers)(1 + l / 2)).ToList();
        a.W02_hiddenNumbers = Enumerable.Range(0, 13).Select(l => (Enums.HiddenNumbers)(3 + l / 3)).ToList();
        a.MoveVertUpMaterials = new List<Material>();
        a.MoveVertDownMaterials = new List<Material>();
        // Fifteen prefabs, named after enum values 1 to 15 followed by "Icon"; the white-sprite
        // list below also has fifteen entries to match.
        a.powerUpPrefabs = Enumerable.Range(1, 15).Select(t => Engine.Prefab(((Enums.PowerUpType)t) + "Icon")).ToList();
        a.rocketPowerUpPrefab = Engine.Prefab("RocketPowerUp");
        a.powerUpWhiteSprites = Enumerable.Repeat(sp, 15).ToList();
        a.bossTwoMinionsSprites = Nine();
        a.speedUpPowerupWarningIcon = a.rocketPowerupWarningIcon = sp;
        // Passing a null parent makes Coin build a standalone prefab rather than a child object.
        a.CoinPrefab = Coin(null, "DropCoin", 0, 0, Enums.CoinType.normal);
        a.CoinSpawnPropability = 50;
        var trigger = Engine.Prefab("MeasurmentTrigger");
        trigger.AddComponent<NumberCubeMeasurmentTrigger>();
        // The box spans x from -10 to -9 and y from -12 to 18, which puts the collider's centre at
        // (-9.5, 3).
        Collider(trigger, -10, -12, 1, 30, "Untagged", Layer.Trigger);
        a.NumberCubeMeasurmentTrigger_prefab = trigger;
        return a;
    }

    /// <summary>Eight background layers (the stage-one finish pauses layers 3 to 7), each a strip of blank sprites.</summary>
    static void Plans(Level lv)
    {
        var pm = Node<PlanManager>("PlanManager");
        pm.plans = new List<PlanStruct>();
        // One shared element prefab with a 2000 by 100 sprite serves as the only sprite for all
        // eight layers.
        var element = Engine.Prefab("PlanElement");
        Node<SpriteRenderer>("Sprite", element.transform).sprite = Sprite(2000, 100);
        for (int i = 0; i < 8; i++)
        {
            var plan = Node<Plan>("Plan" + (i + 1), pm.transform);
            // Depth grows by 5 per layer: Plan1 sits at z 10 and Plan8 at z 45.
            plan.transform.position = new Vector3(0, 4, 10 + 5 * i);
            Go("Graphics", plan.transform);
            plan.Stages = new[] { new PlanStage { Sprites = new[] { element } } };
            // The speed multiplier drops by 0.1 per layer: Plan1 gets 1.0 and Plan8 gets 0.3, so
            // the deeper layers move slower.
            pm.plans.Add(new PlanStruct { planGO = plan, speedMuliplier = 1f - 0.1f * i });
        }
    }

    static void Player(Level lv)
    {
        var go = Go("Player");
        go.tag = "Player";
        go.layer = Layer.Player;
        go.transform.position = new Vector3(PlayerX, 4, 0);
        // Collider sets the tag and layer again, to the same values, and makes the box a trigger;
        // the next line turns the player's body back into a solid collider.
        var body = Collider(go, 0.1f, 0.2f, 0.8f, 0.6f, "Player", Layer.Player);
        body.isTrigger = false;
        var p = go.AddComponent<PlayerController>();
        lv.player = p;
        // The player starts with three lives. On death, slow motion lasts one second at 0.4 times
        // speed.
        p.LifeCount = 3;
        p.DeadSlowMotionTime = 1f;
        p.DeadSlowMotionRatio = 0.4f;
        var render = Go("Render", go.transform);
        render.AddComponent<SpriteRenderer>().sprite = lv.sprite;
        render.AddComponent<Animator>();
        p.RenderChild = render;
        p.RubParticle = Particle("RubParticle");
        p.TeleportDisappearParticle = Particle("TeleportDisappearParticle");
        p.TeleportShowUpParticle = Particle("TeleportShowUpParticle");
        // The two magnets differ only in radius, 3 and 5, and Magnet creates both inactive.
        p.CoinMagnet = Magnet(go.transform, "CoinMagnet", 3);
        p.SuperCoinMagnet = Magnet(go.transform, "SuperCoinMagnet", 5);
        p.shieldObject = Go("Shield", go.transform);
        p.superShieldObject = Go("SuperShield", go.transform);
        p.AntiProjectile = Go("AntiProjectile", go.transform);
        p.AntiProjectile.tag = "AntiProjectileShield";
        // The shield, super shield and anti-projectile objects start switched off.
        foreach (var off in new[] { p.shieldObject, p.superShieldObject, p.AntiProjectile }) off.SetActive(false);
        p.standardWeapon = Weapon(Enums.WeaponType.Laser, 0.4f);
        // Weapon makes a separate ScriptableObject on each call, so the two special weapons are
        // distinct instances with equal settings.
        p.allSpecialWeapon = new List<Weapon> { Weapon(Enums.WeaponType.Projectile, 0.3f), Weapon(Enums.WeaponType.Projectile, 0.3f) };
        p.allShips = new List<PlayerShip>();
        var ships = Go("Ships", go.transform);
        foreach (var s in MainMenuScene.Ships().Select(info => info.shipEnum)) // the hangar's order: selectedShipId indexes it
        {
            var ship = Node<PlayerShip>(s.ToString(), ships.transform);
            ship.shipEnum = s;
            ship.CockpitMaterial = new Material((Shader)null);
            // Each ship gets its own laser child object, and every laser points back to the one
            // PlayerController.
            ship.Weapon = Laser(ship.transform, p);
            p.allShips.Add(ship);
        }
        // Weapons runs only after allShips is filled and the weapon fields are set.
        Weapons(p);
        Fill(p);
    }

    /// <summary>A ship's basic raycast laser: 25 units to the right, against obstacles and number cubes.</summary>
    static WeaponBase Laser(Transform ship, PlayerController p)
    {
        var go = Go("Laser", ship);
        // The muzzle sits 0.8 units right of the ship's origin and 0.5 units up.
        go.transform.localPosition = new Vector3(0.8f, 0.5f, 0);
        go.AddComponent<LineRenderer>();
        go.AddComponent<AudioSource>();
        var laser = go.AddComponent<BasicRaycastLaser>();
        laser.playerController = p;
        laser.LightElemntsToDisable = new GameObject[0];
        laser.AmplitudeCurve = new AnimationCurve();
        laser.Frequency = 8;
        laser.MaxAmplitude = 0.1f;
        // The private clip array is filled by name with nine new, empty clips.
        Set(laser, "_laserAudioClips", Enumerable.Range(0, 9).Select(i => new AudioClip()).ToArray());
        return laser;
    }

    static Weapon Weapon(Enums.WeaponType type, float fireRate)
    {
        var w = ScriptableObject.CreateInstance<Weapon>();
        // The name is built from the enum value, so a laser weapon is named "LaserWeapon".
        w.name = type + "Weapon";
        w.weaponType = type;
        w.fireRate = fireRate;
        w.preShotTime = 0.05f;
        w.shotTime = 0.1f;
        w.postShotTime = 0.1f;
        w.seriesScale = new AnimationCurve();
        return w;
    }

    static ParticlePoolObject Particle(string name)
    {
        var pp = Engine.Prefab(name).AddComponent<ParticlePoolObject>();
        // The pool object's list holds just the one ParticleSystem added to the same prefab.
        pp.ps = new List<ParticleSystem> { pp.gameObject.AddComponent<ParticleSystem>() };
        return pp;
    }

    static GameObject Magnet(Transform player, string name, float radius)
    {
        var go = Go(name, player);
        go.tag = "CoinMagnet";
        go.layer = Layer.CoinMagnet;
        // Each magnet is a trigger circle on the CoinMagnet layer, and it starts inactive.
        var c = go.AddComponent<CircleCollider2D>();
        c.isTrigger = true;
        c.radius = radius;
        go.SetActive(false);
        return go;
    }

    static void CameraAndCockpit(Level lv)
    {
        var cam = Node<Camera>("Camera");
        cam.tag = "MainCamera";
        // In orthographic mode, a size of 6 gives a view 12 units tall. Centred at y 4.5, it shows
        // y from -1.5 to 10.5, which covers lanes 1 to 9 at y 0 to 8.
        cam.orthographicSize = 6;
        cam.transform.position = new Vector3(0, 4.5f, -10);
        var go = cam.gameObject;
        go.AddComponent<CameraTransformManager>();
        var idle = go.AddComponent<CameraIdleMovement>();
        idle.MovementAmplitude = 0.05f;
        idle.RotationAmplitude = 0.5f;
        var zoom = go.AddComponent<CameraLevelEndZoom>();
        zoom.AnimationCurve = new AnimationCurve();
        go.AddComponent<CameraShake>();
        go.AddComponent<CameraShootRecoil>().RotationRatioCurve = new AnimationCurve();

        // The cockpit panel: digits 1..9 (some hidden), an image row and the equation shown above them.
        var cockpit = Go("Cockpit", cam.transform);
        var canvas = Ui("Panel", cockpit.transform);
        canvas.AddComponent<Canvas>();
        var cb = canvas.AddComponent<CyferBlat>();
        cb.HighlightNumberFontColor = Color.yellow;
        cb.standardColor = Color.white;
        // The show curve rises linearly from 0 to 10 over one unit of time; the hide curve is its
        // reverse, and animCurve falls from 1 to 0.
        cb.showEquationAnim = AnimationCurve.Linear(0, 0, 1, 10);
        cb.hideEquationAnim = AnimationCurve.Linear(0, 10, 1, 0);
        cb.animCurve = AnimationCurve.Linear(0, 1, 1, 0);
        var numbers = Ui("NumberPanel", canvas.transform);
        var images = Ui("ImagePanel", canvas.transform);
        for (int i = 1; i <= 9; i++)
        {
            // The labels are the only children added directly to NumberPanel, so label i is child
            // i - 1, and the next line uses that index to attach its background.
            Label(i.ToString(), numbers.transform, i.ToString());
            UiNode<Image>("Background", numbers.transform.GetChild(i - 1));
            UiNode<Image>(i.ToString(), images.transform);
        }
        var equation = Label("Equation", canvas.transform);
        UiNode<Image>("Warning", equation.transform);
        cb.EquationPanel = equation.gameObject;
        cb.EquationFrame = UiNode<Animator>("EquationFrame", canvas.transform);
        cb.CorrectAnswerCheckbox = UiNode<Animator>("Correct", canvas.transform);
        cb.CockpitModel = Node<MeshRenderer>("Model", cockpit.transform);
        cb.sparksPS = Node<ParticleSystem>("Sparks", cockpit.transform);
        Fill(cb);

        var ar = lv.aspect = Node<AspectRatioManager>("AspectRatioManager");
        ar.cocpit = cockpit.transform;
        // The equation frame has to exist first; the cockpit code above creates it.
        ar.equationFrame = cb.EquationFrame.GetComponent<RectTransform>();
        ar.equationPanel = equation.rectTransform;
        var impact = Engine.Prefab("Impact");
        impact.AddComponent<ParticleSystem>();
        // All four aspect-ratio settings share one impact prefab.
        ar.fullHd_ARS = new AspectRatioSetting { inpactPrefab = impact };
        ar._16_10 = new AspectRatioSetting { inpactPrefab = impact };
        ar.iphoneX_ARS = new AspectRatioSetting { inpactPrefab = impact };
        ar.ipad_ARS = new AspectRatioSetting { inpactPrefab = impact };

        var end = Node<Animator>("LevelEnd_anim");
        end.gameObject.AddComponent<TriggerableAnimation>();
        Node<Animator>("Dog", end.transform);
        // The level-end animation gets a two-second duration, while the countdown in Gui gets
        // three.
        Engine.OnTrigger(end, "Run", 2f, "OnAnimationEnded");
    }

    static void Gui(Level lv)
    {
        // A null parent makes the GUI canvas a root object.
        var gui = Ui("GUI", null);
        gui.AddComponent<Canvas>();
        var scaler = gui.AddComponent<CanvasScaler>();
        gui.AddComponent<AudioSource>();
        gui.AddComponent<GUISoundManager>();
        var g = lv.gui = gui.transform;
        // The pause panel is created before the HUD, because the HUD's pause button and every
        // later menu button target it.
        var pause = lv.pause = UiNode<PausePanel>("Pause", g);
        // This line needs lv.aspect, which CameraAndCockpit assigned.
        lv.aspect.GUICanvasScaler = scaler;

        var hud = UiNode<HUD_Panel>("HUD", g);
        var h = hud.transform;
        hud.coinCounter = Ui("CoinCounter", h);
        hud.coinCounterText = Label("Coins", hud.coinCounter.transform);
        hud.coinAnimator = hud.coinCounter.AddComponent<Animator>();
        hud.pointPanel = Ui("Points", h);
        hud.pointImage = UiNode<Image>("Point", hud.pointPanel.transform).gameObject;
        hud.PointDisabled = lv.sprite;
        hud.PointEnabled = Sprite();
        var progress = Ui("Progress", h);
        // The progress track is 500 by 5 units, and its Bar child becomes the HUD's progress
        // slider.
        progress.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 5);
        hud.progressSlider = Ui("Bar", progress.transform).GetComponent<RectTransform>();
        hud.lvlText = Label("LevelText", h);
        pause.PauseButton = Button("Pause", h, pause, "Pause");
        pause.HUD_Panel = hud.gameObject;
        var lifes = UiNode<LifesPanel>("Lifes", h);
        UiNode<Image>("Life", lifes.transform);
        lifes.LifeEnabled = lv.sprite;
        lifes.LifeDisabled = Sprite();
        var pc = UiNode<PowerupControlls>("Powerups", h);
        // Ten icon images, named Icon1 to Icon10, in index order.
        pc.controllersImages = Enumerable.Range(1, 10).Select(i => UiNode<Image>("Icon" + i, pc.transform)).ToList();
        pc.disabledColor = Color.grey;
        pc.enabledColor = Color.white;
        pc.powerUpTimeControll = UiNode<Image>("Time", pc.transform);
        pc.powerUpBulletControll = UiNode<Image>("Ammo", pc.transform);
        pc.powerUpTimeFrame = UiNode<Image>("TimeFrame", pc.transform);
        pc.powerUpBulletFrame = UiNode<Image>("AmmoFrame", pc.transform);
        pc.newPowerupAnimator = UiNode<Animator>("NewPowerup", pc.transform);

        // Pause menu (the score board and game-over panel call its handlers too)
        var menu = UiNode<Animator>("PauseMenu", pause.transform);
        // The pause menu starts hidden, and the PausePanel fields below point at it.
        menu.gameObject.SetActive(false);
        pause.PausePanelContainer = menu.GetComponent<RectTransform>();
        pause.PauseBackgroundAnimator = menu;
        pause.GameAreaBlackout = lv.blackout;
        var m = menu.transform;
        Button("Resume", m, pause, "Pause");
        Button("Restart", m, pause, "RestartLevel");
        Button("Menu", m, pause, "BackToMenu");
        Button("Settings", m, pause, "BackToMenuWithSettings");
        Button("Feedback", m, pause, "GoToURL");
        Button("Store", m, pause, "GoToPremiumInMarket");
        pause.sliderSettingPanel = Ui("SliderSettings", pause.transform);
        pause.BossLife_Panel = Ui("BossLife", g);
        // The boss-life panel hangs under the GUI root, not under the pause panel, and it starts
        // hidden.
        pause.BossLife_Panel.SetActive(false);

        // Score board: stars, medal, coins and the ways on
        var board = UiNode<InLevelScoreBoard>("ScoreBoard", g);
        var panel = Ui("Board", board.transform);
        // The board panel starts both inactive and scaled to zero.
        panel.SetActive(false);
        panel.transform.localScale = Vector3.zero;
        Set(board, "_scoreBoardPanel", panel.GetComponent<RectTransform>());
        var b = panel.transform;
        // Picks the label text from the name: "Star2Fail" gets "-", "Medal" gets "medal", and
        // "Star1" gets "*". Each item starts inactive.
        GameObject Star(string name) { var s = Label(name, b, name.Contains("Fail") ? "-" : name == "Medal" ? "medal" : "*").gameObject; s.SetActive(false); return s; }
        board.Star1 = Star("Star1"); board.Star2 = Star("Star2"); board.Star3 = Star("Star3"); board.Medal = Star("Medal");
        board.Star1_fail = Star("Star1Fail"); board.Star2_fail = Star("Star2Fail"); board.Star3_fail = Star("Star3Fail");
        board.hud_panel = hud;
        board.coinCounterText = Label("Coins", b);
        board.GameAreaBlackout = lv.blackout;
        // The board's next-level and new-ship buttons call PausePanel handlers, as the menu and
        // restart buttons do.
        board.nextLvlImage = Button("Next", b, pause, "LoadNextLevel").gameObject;
        board.newShipImage = Button("NewShip", b, pause, "LoadMainMenuNewShip").gameObject;
        Button("Menu", b, pause, "BackToMenu");
        Button("Restart", b, pause, "RestartLevel");

        // Game over: the first-loss info once, else the plain panel
        var over = UiNode<GameOverText>("GameOver", g);
        over.GameAreaBlackout = lv.blackout;
        over.GameOverBackgroundPanel = UiNode<Animator>("GameOverPanel", over.transform);
        var o = over.GameOverBackgroundPanel.transform;
        // The background panel and the first-loss text both start hidden, while the plain "Game
        // over" label is left active.
        over.GameOverBackgroundPanel.gameObject.SetActive(false);
        over.FirstGameOverPanel = Label("FirstLoss", o, "Watch the towers: fly to the lane of the answer and shoot the cube.").rectTransform;
        over.FirstGameOverPanel.gameObject.SetActive(false);
        over.GameOverPanel = Label("Lost", o, "Game over").rectTransform;
        Button("Restart", o, pause, "RestartLevel");
        Button("Menu", o, pause, "BackToMenu");

        Shop(lv, g);

        var countdown = UiNode<Animator>("CountDown_anim", g);
        countdown.gameObject.AddComponent<TriggerableAnimation>();
        // The countdown runs for three seconds.
        Engine.OnTrigger(countdown, "Run", 3f, "OnAnimationEnded");
    }

    static void Shop(Level lv, Transform g)
    {
        var shop = UiNode<ShopManager>("Shop", g);
        shop.ShopPanelAnimator = UiNode<Animator>("ShopPanel", shop.transform);
        var p = shop.ShopPanelAnimator.transform;
        shop.coinsText = Label("Coins", p);
        shop.itemContainerPanel = Panel("Items", p);
        shop.items = new List<ShopItemButton>();
        for (int i = 1; i <= 10; i++)
        {
            var button = Button("Item" + i, shop.itemContainerPanel.transform);
            // All ten item buttons start non-interactable.
            button.interactable = false;
            var item = button.gameObject.AddComponent<ShopItemButton>();
            // One click on an item both calls BuyItem and hides the shop panel, in the order these
            // two listeners are wired.
            Engine.Wire(button.onClick, item, "BuyItem");
            Engine.Wire(button.onClick, shop.ShopPanelAnimator.gameObject, "SetActive", false);
            item.button = button;
            item.img = UiNode<Image>("Icon", button.transform);
            item.price = Label("Price", button.transform);
            item.newItemFrame = UiNode<Image>("New", button.transform);
            item.newItemFrame.gameObject.SetActive(false);
            item.pulseColor = Color.yellow;
            shop.items.Add(item);
        }
        shop.newItems = new List<ShopItemButton>();
        // The panel's show and hide animations: the list leaves the screen while the confirmation is open and once play starts.
        Engine.Wire(Button("Play", p, shop, "StartLevel").onClick, p.gameObject, "SetActive", false);
        shop.confirmationPanel = Panel("Confirm", shop.transform, false);
        var c = shop.confirmationPanel.transform;
        shop.confImage = UiNode<Image>("Icon", c);
        shop.confText = Label("Price", c);
        shop.confCoinsText = Label("Coins", c);
        Button("Buy", c, shop, "BuyAndCloseWindow");
        // Cancel closes the confirmation and shows the item panel again, undoing the hide that the
        // item click performed.
        Engine.Wire(Button("Cancel", c, shop, "CloseConfirmationWindow", true).onClick, p.gameObject, "SetActive", true);
        shop.backgroundImage = Panel("ShopBackground", shop.transform, false);
        shop.randomSprite = lv.sprite;
        shop.enableColor = Color.white;
        shop.pulseColor = Color.red;
    }

    /// <summary>The steering panels (slider, tap lanes, tap and swipe), fire and power-up buttons, the lane frame and the digit magnifier.</summary>
    static void Dashboard(Level lv)
    {
        var dash = Ui("Dashboard", null);
        dash.AddComponent<Canvas>();
        var dc = dash.AddComponent<DashboardController>();
        // The dashboard keeps its own canvas scaler, separate from the GUI's.
        dc.sliderCanvasScaler = dash.AddComponent<CanvasScaler>();
        var d = dash.transform;
        dc.FireButton = Button("Fire", d);
        dc.PowerUpButton = Button("PowerUp", d);

        dc.standardFramePanel = Ui("Slider", d);
        var track = Ui("Track", dc.standardFramePanel.transform).GetComponent<RectTransform>();
        // The slider track is 900 by 100 units, and the handle takes the track as its parent
        // rectangle.
        track.sizeDelta = new Vector2(900, 100);
        dc.inputSlider = UiNode<InputSlider>("Handle", track);
        UiNode<Image>("Graphic", dc.inputSlider.transform);
        dc.inputSlider.parentRT = track;

        var tap = UiNode<InputTapPanel>("Tap", d);
        dc.tapPanel = tap.gameObject;
        for (int i = 1; i <= 9; i++)
        {
            var lane = Button("Lane" + i, tap.transform);
            var input = lane.gameObject.AddComponent<InputTap>();
            input.inputTapPanel = tap;
            // Lane buttons carry positions 1 to 9, matching the lane numbers, and a click on one
            // calls OnPointerDown.
            input.position = i;
            Engine.Wire(lane.onClick, input, "OnPointerDown");
        }

        dc.inputTapAndSwipePanel = UiNode<InputTapAndSwipePanel>("Swipe", d);
        dc.inputTapAndSwipePanel.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 100);
        dc.swipeAndTapPanel = dc.inputTapAndSwipePanel.gameObject;

        var line = UiNode<Image>("NumberLine", d);
        var vm = line.gameObject.AddComponent<VerticalMovementHandlerController>();
        Set(vm, "_frameTransform", UiNode<Image>("LaneFrame", line.transform).rectTransform);
        var numbers = Ui("Numbers", line.transform).GetComponent<RectTransform>();
        numbers.sizeDelta = new Vector2(900, 100);
        for (int i = 1; i <= 9; i++) UiNode<Image>("Number" + i, numbers);
        // The number panel and the cyferblat field receive the same RectTransform.
        Set(vm, "_numberPanelTransform", numbers);
        Set(vm, "_cyferblatTransform", numbers);

        var magnifier = Ui("Magnifier", d);
        // Nine digit labels, Digit1 to Digit9, with texts "1" to "9".
        for (int i = 1; i <= 9; i++) Label("Digit" + i, magnifier.transform, i.ToString());
        magnifier.AddComponent<AboveNumberPanel>();
        var pitch = Ui("PitchSound", d);
        pitch.AddComponent<AudioSource>();
        pitch.AddComponent<PitchSoundManager>();
    }

    /// <summary>A trigger box from (x, y) to (x + w, y + h) in the object's space.</summary>
    public static BoxCollider2D Collider(GameObject go, float x, float y, float w, float h, string tag, int layer)
    {
        // Every call replaces the object's tag and layer, so the last Collider call on an object
        // decides both.
        go.tag = tag;
        go.layer = layer;
        var c = go.AddComponent<BoxCollider2D>();
        c.isTrigger = true;
        c.size = new Vector2(w, h);
        // The offset centres the box on the given span: x 2, y -12, w 1, h 30 gives size (1, 30)
        // and offset (2.5, 3), so the box covers x 2 to 3 and y -12 to 18.
        c.offset = new Vector2(x + w / 2, y + h / 2);
        return c;
    }
}
