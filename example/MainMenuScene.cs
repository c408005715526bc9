// Scene builder for MainMenu: the managers, the menu canvas with its panels, the level select, the
// settings, the profile panel with its date picker and the ship hangar, wired as the Unity scene is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the main menu scene from code: Create makes the managers, then the canvas with the
/// MainMenuController and every panel it points to, then the hangar and the profile manager, and
/// calls Fill on the menu last. Ships and BlankProgress supply the GameManager's data.
/// </summary>
public static class MainMenuScene
{
    /// <summary>Localization ids of the ships' names (60+), descriptions (70+) and unlock descriptions (80+).</summary>
    public const int ShipNameId = 60, ShipDescriptionId = 70, ShipUnlockId = 80;

    /// <summary>
    /// Each step adds objects to the open scene and hands them to the controller fields that use
    /// them. Handlers are named as strings, so renaming a controller method means changing the
    /// matching string here as well.
    /// </summary>
    public static void Create()
    {
        // Managers first: the menu's Awake calls read them.
        Node<BuildManager>("BuildManager");
        Node<LocalizationManager>("LocalizationManager");
        var gm = Node<GameManager>("GameManager");
        // These counts match the level select below, which loops over three stages of thirteen
        // level panels each.
        gm.numberOfStages = 3;
        gm.numberOfLevels = 13;
        gm.heightChanges = new[] { 1, 2, 3, 4 };
        gm.currentProfil = new Profil(0, "", 1, 1, 2000, Enums.Gender.unknown);
        // The progress starts with empty lists and no level states until a profile is loaded.
        gm.currentUserProgress = BlankProgress();
        // Ships creates fresh ShipInfo instances on every call. When a GameManager instance
        // already exists, the hangar uses that instance's list instead of this one.
        gm.allShipInfo = Ships();
        Go("MeasurmentManager").AddComponent<MeasurmentManager>();
        Node<MessengerHelper>("MessengerHelper");
        LevelScene.ShopUnlocker();
        var fx = Go("FxSoundManager");
        fx.AddComponent<AudioSource>();
        Fill(fx.AddComponent<FxSoundManager>());
        var gui = Go("GUISoundManager");
        gui.AddComponent<AudioSource>();
        gui.AddComponent<GUISoundManager>();
        var cam = Node<Camera>("MainCamera");
        // The tag lets Camera.main find this camera.
        cam.tag = "MainCamera";
        cam.gameObject.AddComponent<MenuAspectRatioManager>();
        // The EventSystem's GameObject is passed to the menu once the canvas exists.
        var eventSystem = Node<EventSystem>("EventSystem");

        var canvas = Ui("Canvas", null);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        // The canvas is sized to a 1920 by 1080 rectangle.
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        var menu = canvas.AddComponent<MainMenuController>();
        menu.eventSystem = eventSystem.gameObject;
        var c = canvas.transform;

        // Main menu
        menu.mainmenuPanel = Panel("MainMenu", c);
        var m = menu.mainmenuPanel.transform;
        menu.titleAnimator = UiNode<Animator>("Title", m);
        menu.frontAnimator = UiNode<Animator>("Front", m);
        Button("Play", m, menu, "OpenLevelPanel", 0);
        menu.ProfilesButton = Button("Profiles", m, menu, "OpenProfilPanel");
        menu.SettingsButton = Button("Settings", m, menu, "OpenSettings");
        // BuyNow calls a GoToAppstoreFull component made under the main menu panel, not a method
        // on the menu controller.
        menu.BuyNowButton = Button("BuyNow", m, Node<GoToAppstoreFull>("Store", m), "GoToPremiumInMarket");
        menu.EmptyButton = Button("Empty", m);
        // The Empty button is created so the controller has a reference to it, but it starts
        // hidden.
        menu.EmptyButton.gameObject.SetActive(false);
        menu.FreeText = Label("FreeText", m, "Free version");
        Button("Info", m, menu, "OpenInfo");
        Button("Hangar", m, menu, "OpenSelectShip", false);
        Button("Exit", m, menu, "ExitGame");
        Button("Website", m, menu, "GoToURL");
        Button("Survey", m, menu, "GoToSurvey");
        menu.GoldText = Label("Gold", m, "0");
        var planets = Ui("Planets", c).transform;
        menu.planet1_Image = UiNode<Image>("Planet1", planets);
        menu.planet2_Image = UiNode<Image>("Planet2", planets);
        menu.cluds_Image = UiNode<Image>("Clouds", planets);
        menu.planetWhole_Image = UiNode<Image>("PlanetWhole", planets);
        // Each colour array has three entries, one for each of the three stages built below. The
        // rotations are a third of a turn apart.
        menu.planet1_StageColors = new[] { Color.red, Color.yellow, Color.grey };
        menu.planet2_StageColors = new[] { Color.yellow, Color.grey, Color.red };
        menu.planetWholeRotations = new[] { 0f, 120f, 240f };
        menu.planet1_MainMenuColor = menu.planet2_MainMenuColor = Color.white;
        menu.musicAS = Node<AudioSource>("Music", c);

        // Level select: three stages of thirteen levels (the last one the boss, then the endless level)
        menu.selectLevelPanel = Panel("LevelSelect", c, false);
        // Panel is called with false, and the panel also starts fully transparent.
        menu.selectLevelPanel.alpha = 0;
        var ls = menu.selectLevelPanel.transform;
        menu.stagesPanel = new List<RectTransform>();
        menu.starCounterText = new List<Text>();
        menu.levelPanels = new List<MainMenuController.ListWrapper>();
        menu.levelUnavailable = Color.grey;
        menu.levelAvailable = Color.white;
        // The stage index s runs from 0 to 2, and each stage gets its own panel, star counter and
        // list of level panels, appended in the same order.
        for (int s = 0; s < 3; s++)
        {
            var stage = Ui("Stage" + (s + 1), ls).GetComponent<RectTransform>();
            menu.stagesPanel.Add(stage);
            menu.starCounterText.Add(Label("Stars", stage));
            var list = new MainMenuController.ListWrapper { myList = new List<SingleLevelPanel>() };
            for (int l = 0; l < 13; l++)
            {
                // Index 11 is the boss and index 12 is the endless level. For example, l = 0 is
                // named "Level1", l = 10 is "Level11", and l = 11 is named "Boss" after the enum.
                var type = l == 11 ? Enums.LevelType.Boss : l == 12 ? Enums.LevelType.Endless : Enums.LevelType.Normal;
                var name = type == Enums.LevelType.Normal ? "Level" + (l + 1) : type.ToString();
                var panel = UiNode<SingleLevelPanel>(name, stage);
                // Stage and level are stored zero-based, matching the loop indices.
                panel.stage = s; panel.level = l; panel.levelType = type;
                panel.onColor = Color.yellow; panel.offColor = Color.grey;
                panel.star1 = UiNode<Image>("Star1", panel.transform);
                panel.star2 = UiNode<Image>("Star2", panel.transform);
                panel.star3 = UiNode<Image>("Star3", panel.transform);
                panel.lockImage = UiNode<Image>("Lock", panel.transform).gameObject;
                Fill(panel);
                // Each level panel gets its own Button, so a click calls StartLevel on that panel
                // and not on the menu.
                Engine.Wire(panel.gameObject.AddComponent<Button>().onClick, panel, "StartLevel");
                list.myList.Add(panel);
            }
            menu.levelPanels.Add(list);
        }
        // Both buttons call ChangeStage, one passing -1 and the other +1.
        menu.prevStageButton = Button("PrevStage", ls, menu, "ChangeStage", -1);
        menu.nextStageButton = Button("NextStage", ls, menu, "ChangeStage", 1);
        Button("Back", ls, menu, "CloseLevelPanel");
        // The lock info panel is a child of the canvas rather than of the level select, so it sits
        // beside the stage panels instead of inside them.
        menu.stageLockInfoPanel = Panel("StageLockInfo", c, false);
        menu.stageLockInfoText = Label("StarsToCollect", menu.stageLockInfoPanel.transform);
        Button("Close", menu.stageLockInfoPanel.transform, menu, "CloseStageLockInfo");

        // Settings
        var settings = UiNode<Animator>("SettingsPanel", c);
        settings.gameObject.SetActive(false);
        menu.settingsPanel = settings;
        var st = settings.transform;
        // All three toggles, including Fps, call ChangeSoundSettings.
        menu.musicTgl = Toggle("Music", st, menu, "ChangeSoundSettings");
        menu.fxTgl = Toggle("Fx", st, menu, "ChangeSoundSettings");
        menu.fpsTgl = Toggle("Fps", st, menu, "ChangeSoundSettings");
        menu.gameSpeedSlider = Slider("Speed", st, 0, 1, false, menu, "DifficultySliderValueChanged");
        menu.gameSpeedSliderDev = Slider("SpeedDev", st, 0, 1, false, menu, "GameSpeedSliderValueChanged");
        menu.gameSpeedText = Label("SpeedValue", st);
        menu.gameDifficultySlider = Slider("Difficulty", st, 0, 2, true, menu, "DifficultySliderValueChanged");
        // This label is localized with id 3.
        menu.gameDifficultyText = Localized(Label("DifficultyName", st), 3);
        var steering = UiNode<ToggleGroup>("Steering", st);
        menu.swipeTgl = Toggle("SteeringSlider", steering.transform);
        // Because both steering toggles belong to one ToggleGroup, at most one of them is on at a
        // time. Each toggle passes its own value, 0 or 1, to SteeringChanged.
        menu.swipeTgl.group = steering;
        Engine.Wire(menu.swipeTgl.onValueChanged, menu, "SteeringChanged", 0);
        menu.swipeAnddragTgl = Toggle("SteeringSwipe", steering.transform);
        menu.swipeAnddragTgl.group = steering;
        Engine.Wire(menu.swipeAnddragTgl.onValueChanged, menu, "SteeringChanged", 1);
        Button("Close", st, menu, "CloseSettings");

        // Free panel with the social and web links
        menu.freePanel = UiNode<Animator>("FreePanel", c);
        menu.freePanel.gameObject.SetActive(false);
        var fp = menu.freePanel.transform;
        // Each handler name is built as "GoTo" plus the link, for example GoToYouTube. Adding a
        // link therefore needs a matching method on MainMenuController.
        foreach (var link in new[] { "Facebook", "YouTube", "Twitter", "Instagram", "Website", "Subscribe" })
            Button(link, fp, menu, "GoTo" + link);
        Button("Close", fp, menu, "CloseFreePanel");

        // Loading
        menu.loadingPanel = Panel("Loading", c, false);
        // The loading progress slider runs from 0 to 1.
        menu.loadingSlider = Slider("Progress", menu.loadingPanel.transform, 0, 1, false);
        menu.percentageText = Label("Percentage", menu.loadingPanel.transform);

        // Bonus ship
        menu.bonusShipPanel = Panel("BonusShip", c, false);
        Button("Close", menu.bonusShipPanel.transform, menu, "CloseBonusShipPanel");

        // The hangar's SelectShip wakes before ProfilManager, whose Awake selects the last profile.
        // Ship infos are assets: back from a level, the hangar shares the lasting GameManager's (a boss may have unlocked one).
        Hangar(c, menu, GameManager.instance != null ? GameManager.instance.allShipInfo : gm.allShipInfo);
        Profiles(c, menu);
        Fill(menu);
    }

    /// <summary>
    /// Builds the ProfilManager, the profiles panel, the row template used for profile entries, the
    /// add panel with its date picker, and the delete confirmation panel.
    /// </summary>
    static void Profiles(Transform c, MainMenuController menu)
    {
        var pm = Node<ProfilManager>("ProfilManager");
        var background = UiNode<Animator>("ProfilesPanel", c);
        background.gameObject.SetActive(false);
        // The menu and the ProfilManager both point to this same background GameObject.
        menu.profilPanel = background.gameObject;
        pm.MainProfilBackground = background;
        var p = background.transform;
        pm.MainProfilPanel = background.gameObject;
        pm.profilListRT = UiNode<VerticalLayoutGroup>("List", p).GetComponent<RectTransform>();
        // A new RectOffset has zero padding on all sides.
        pm.profilListRT.GetComponent<VerticalLayoutGroup>().padding = new RectOffset();
        pm.AddProfileBtn = Button("Add", p, pm, "ShowAddProfilePanel");
        pm.DeleteProfileBtn = Button("Delete", p, pm, "ShowDeletePanel");
        Button("Close", p, menu, "CloseProfilPanel");
        // The current profile's image and name are placed on the main menu panel, not the profiles
        // panel, so they show without opening the profiles.
        pm.currentProfilImage = UiNode<Image>("CurrentImage", menu.mainmenuPanel.transform);
        pm.currentProfilText = Label("CurrentProfile", menu.mainmenuPanel.transform);
        pm.manIcon = Sprite();
        pm.womanIcon = Sprite();
        pm.normalProfilColor = Color.white;
        pm.selectedProfilColor = Color.yellow;
        pm.profilNameTextColor = Color.white;

        var row = Engine.Prefab("Profile");
        row.AddComponent<RectTransform>();
        // The row template holds a ProfilPanel whose background is the row's own Image. Clicking
        // the row calls SelectProfil on that row.
        var rowPanel = row.AddComponent<ProfilPanel>();
        rowPanel.profilNameText = Label("Name", row.transform);
        rowPanel.profileImage = UiNode<Image>("Icon", row.transform);
        rowPanel.backgroundImage = row.AddComponent<Image>();
        Engine.Wire(row.AddComponent<Button>().onClick, rowPanel, "SelectProfil");
        pm.profilPanelPrefab = row;

        var add = Panel("AddPanel", p, false);
        pm.addPanel = add.gameObject;
        var a = add.transform;
        pm.newProfilName = UiNode<InputField>("Name", a);
        pm.noProfilNameText = Label("NameLabel", a, "Name");
        // The gender buttons pass 1 and 2 to SelectGender. Only their Images are kept on the
        // manager.
        pm.manButton = Button("Boy", a, pm, "SelectGender", 1).GetComponent<Image>();
        pm.womanButton = Button("Girl", a, pm, "SelectGender", 2).GetComponent<Image>();
        Button("Ok", a, pm, "AddProfile");
        Button("Cancel", a, pm, "HideAddProfilePanel");
        pm.datePicker = DatePicker(a);

        var del = Panel("DeletePanel", p, false);
        pm.deletePanel = del.gameObject;
        // The delete panel has its own ProfilPanel, which has a name label but no icon or
        // background.
        var shown = UiNode<ProfilPanel>("Profile", del.transform);
        shown.profilNameText = Label("Name", shown.transform);
        Fill(shown);
        pm.profilOnDeletePanel = shown;
        Button("Yes", del.transform, pm, "DeleteProfil");
        Button("No", del.transform, pm, "HideDeletePanel");
    }

    /// <summary>
    /// The GameObject is deactivated before DatePicker is added, so Unity delays the component's
    /// Awake until the SetActive(true) at the end. By then its scroll rects and content panels have
    /// been assigned.
    /// </summary>
    static DatePicker DatePicker(Transform parent)
    {
        var go = Ui("DatePicker", parent);
        go.SetActive(false);
        var dp = go.AddComponent<DatePicker>();
        var row = Engine.Prefab("DateRow");
        // Every date row the template produces is 100 by 25.
        row.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 25);
        row.AddComponent<Text>();
        dp.datePickerTextPrefab = row;
        foreach (var part in new[] { "Day", "Month", "Year" })
        {
            var sr = UiNode<ScrollRect>(part, go.transform);
            var content = Ui("Content", sr.transform).GetComponent<RectTransform>();
            // Fields are set by name from the lowered part name. For example, "Month" fills
            // monthSR and monthContentPanel, and scrolling calls MonthListChanged.
            Set(dp, part.ToLower() + "SR", sr);
            Set(dp, part.ToLower() + "ContentPanel", content);
            sr.content = content;
            Engine.Wire(sr.onValueChanged, dp, part + "ListChanged");
        }
        go.SetActive(true);
        return dp;
    }

    /// <summary>
    /// Builds the ship panel UI and a separate Hangar object whose SelectShip holds one ShipHolder
    /// per entry of ships, in the list's order.
    /// </summary>
    static void Hangar(Transform c, MainMenuController menu, List<ShipInfo> ships)
    {
        menu.SelectShipPanel = Panel("ShipPanel", c, false);
        var sp = menu.SelectShipPanel.transform;
        menu.shipPanelCG = Panel("Info", sp);
        var info = menu.shipPanelCG.transform;
        menu.shipName = Localized(Label("ShipName", info), ShipNameId);
        menu.shipDesc = Localized(Label("ShipDescription", info), ShipDescriptionId);
        menu.PricePanel = Ui("Price", info);
        menu.priceStarImage = UiNode<Image>("StarIcon", menu.PricePanel.transform).gameObject;
        menu.priceSpecialCoinImage = UiNode<Image>("SpecialCoinIcon", menu.PricePanel.transform).gameObject;
        menu.shipStarPrice = Label("Amount", menu.PricePanel.transform);
        menu.shipLvlPrice = Localized(Label("HowToUnlock", menu.PricePanel.transform), ShipUnlockId);
        menu.starsText = Label("Stars", sp);
        menu.shipGUIImage = UiNode<Image>("ShipImage", sp);
        menu.prevShipButton = Button("PrevShip", sp, menu, "SwipeShip", -1);
        menu.nextShipButton = Button("NextShip", sp, menu, "SwipeShip", 1);
        // One icon is made per ship on the main menu panel, named after the enum (for example
        // "NysaIcon"), in the same order as ships.
        menu.allShipsImages = ships.Select(s => UiNode<Image>(s.shipEnum + "Icon", menu.mainmenuPanel.transform)).ToList();

        var hangar = Go("Hangar");
        var shipsGo = Go("Ships", hangar.transform);
        shipsGo.SetActive(false);
        menu.SelectShipGO = shipsGo;
        var select = hangar.AddComponent<SelectShip>();
        menu.selectShip = select;
        select.leftPos = Go("Left", hangar.transform).transform;
        // Left and right sit at x = -10 and x = 10; the center stays at the origin.
        select.leftPos.position = new Vector3(-10, 0, 0);
        select.centerPos = Go("Center", hangar.transform).transform;
        select.rightPos = Go("Right", hangar.transform).transform;
        select.rightPos.position = new Vector3(10, 0, 0);
        select.allShips = new List<ShipHolder>();
        foreach (var info2 in ships)
        {
            var holder = Node<ShipHolder>(info2.shipEnum.ToString(), shipsGo.transform);
            holder.shipInfo = info2;
            // allShips is empty only on the first iteration, so only the first ship in the list
            // starts unlocked.
            holder.isUnlocked = select.allShips.Count == 0;
            // Each holder gets a single SpriteRenderer in its list of sprites to colour.
            holder.spritesToColorize = new List<SpriteRenderer> { Node<SpriteRenderer>("Sprite", holder.transform) };
            select.allShips.Add(holder);
        }
        Button("Select", sp, select, "SelectNewShip");
        Button("Back", sp, menu, "CloseSelectShip");
    }

    /// <summary>One ShipInfo per ship, in the hangar's order: index 2 is the bonus ship for players of the free
    /// version (hidden in the free build), 3 costs special coins, 6 is the first boss's ship.</summary>
    public static List<ShipInfo> Ships()
    {
        var list = new List<ShipInfo>();
        var S = Enums.UnlockMethod.Stars;
        // Each tuple holds the ship, its unlock method, price, stage and level of unlock, and an
        // offset for the unlock description id.
        var ships = new (Enums.Ships ship, Enums.UnlockMethod method, int price, int stage, int level, int unlockText)[]
        {
            (Enums.Ships.Nysa, S, 0, 0, 0, 0),
            (Enums.Ships.Wannolot, Enums.UnlockMethod.LevelEnd, 0, 0, 5, 0),
            (Enums.Ships.Hornet, Enums.UnlockMethod.OtherEvent, 0, 0, 0, 1),
            (Enums.Ships.Ball, Enums.UnlockMethod.SpecialCoins, 13, 0, 0, 0),
            (Enums.Ships.Bumblebee, S, 3, 0, 0, 0),
            (Enums.Ships.Schnurrbart, S, 2, 0, 0, 0),
            (Enums.Ships.Rust, Enums.UnlockMethod.OtherEvent, 0, 0, 0, 2),
            (Enums.Ships.Porcee, Enums.UnlockMethod.SpecialCoins, 25, 0, 0, 0),
            (Enums.Ships.Firefly, S, 6, 0, 0, 0),
            (Enums.Ships.Roadhog, Enums.UnlockMethod.LevelEnd, 0, 1, 11, 3),
        };
        foreach (var s in ships)
        {
            // ShipInfo instances are created in memory and named after their enum value.
            var info = ScriptableObject.CreateInstance<ShipInfo>();
            info.name = s.ship.ToString();
            info.shipEnum = s.ship;
            // Ids are offsets from the constants. A ship whose enum value is 3 gets name id 63 and
            // description id 73.
            info.shipName = new LocalizedString(ShipNameId + (int)s.ship);
            info.description = new LocalizedString(ShipDescriptionId + (int)s.ship);
            info.unlockMethod = s.method;
            // The one price fills both the star price and the special coin price. For Ball, both
            // are set to 13.
            info.starPriceUnlock = info.specialCoinPriceUnlock = s.price;
            info.stageUnlock = s.stage;
            info.levelUnlock = s.level;
            // Ships with an unlockText of 0 all share description id 80; Roadhog's value of 3
            // gives id 83.
            info.unlockDescription = new LocalizedString(ShipUnlockId + s.unlockText);
            list.Add(info);
        }
        return list;
    }

    /// <summary>A progress as the scene holds it before a profile is loaded: settings and empty lists, no level states.</summary>
    public static UserProgress BlankProgress()
    {
        // GetUninitializedObject skips every constructor and field initializer, so each field not
        // assigned below stays null or zero.
        var up = (UserProgress)RuntimeHelpers.GetUninitializedObject(typeof(UserProgress));
        up.userSettings = new UserSettings();
        up.lvlStates = new List<Enums.LevelState>();
        up.endlessRecords = new List<int>();
        up.unlockInShop = new List<Enums.PowerUpType>();
        up.unlockShips = new List<Enums.Ships>();
        up.seenCharts = new List<string>();
        return up;
    }

    /// <summary>A LocalizedText on the label with the id set as the scene stores it (its Awake fills the text).</summary>
    public static LocalizedText Localized(Text text, int id)
    {
        var lt = text.gameObject.AddComponent<LocalizedText>();
        // The id is written to the component's field by its name, so renaming that field in
        // LocalizedText needs this string changed too.
        Set(lt, "_localizationId", id);
        return lt;
    }
}
