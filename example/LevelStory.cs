// Story boards and tutorials of the level scenes: a pre-level story opens stages two and three, a post-level story ends
// the last level before each boss (the levels whose finish shows the score board at once) and opens the menu; stage one's
// levels 2, 4 and 5 teach moving, the laser and power-ups (level 1 and level 3, the conference's test level, stay plain).
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

public static class LevelStory
{
    /// <summary>Where the tutorial levels move the shared layout, to make room for their lesson in front of it.</summary>
    const float LessonLength = 30f;

    /// <summary>Adds the level's stories and tutorial, if it has any, to a built level scene.</summary>
    public static void Add(LevelScene.Level lv, int stage, int level)
    {
        if (stage > 0 && level == 0) Part<StoryBoardManager>(lv).PreLevelStory = Story(lv, "PreStory", false);
        if (stage < 2 && level == 10) PostStory(lv, false);
        if (stage != 0) return;
        if (level == 1) Movement(lv);
        if (level == 3) Laser(lv);
        if (level == 4) Bonus(lv);
    }

    /// <summary>Gives the level a story that plays 2 s after the level ends (or its boss falls) and then opens the menu, on the next stage's panel if asked.</summary>
    public static StoryBoard PostStory(LevelScene.Level lv, bool showNextStage)
    {
        var manager = Part<StoryBoardManager>(lv);
        manager.PostLevelStory = Story(lv, "PostStory", true);
        manager.PostLevelStory.showNextStageAnim = showNextStage;
        manager.onLevelFinishStoryDelay = 2f;
        return manager.PostLevelStory;
    }

    static T Part<T>(LevelScene.Level lv) where T : Component =>
        lv.levelRoot.gameObject.scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<T>(true)).First();

    /// <summary>A story of three pages under the story canvas: fade masks, background, pages, and the previous, next and hold-to-skip buttons.</summary>
    static StoryBoard Story(LevelScene.Level lv, string name, bool toMenu)
    {
        var canvas = Ui("Story", null).transform;
        canvas.gameObject.AddComponent<Canvas>();
        lv.aspect.StoryboardCanvasScaler = canvas.gameObject.AddComponent<CanvasScaler>();
        var story = UiNode<StoryBoard>(name, canvas);
        story.goToMenuOnFinish = story.fadePre = toMenu;
        story.musicAS = story.gameObject.AddComponent<AudioSource>();
        story.disableColor = Color.grey;
        story.container = Ui("Container", story.transform);
        story.container.SetActive(false);
        var c = story.container.transform;
        story.FadeImagePre = Mask("FadePre", c, Color.black, 255);
        story.BackgroundImage = UiNode<Image>("Background", c);
        story.allImages = Enumerable.Range(1, 3).Select(i =>
        {
            var page = UiNode<Image>("Page" + i, c).gameObject;
            Label("Caption", page.transform, name + " " + i + "/3");
            page.SetActive(false);
            return new StoryImage { imageGO = page };
        }).ToList();
        story.FadeImagePost = Mask("FadePost", c, Color.black, 255);
        // A story before the level opens on black and fades the first page in.
        if (!toMenu) story.FadeImagePost.GetComponent<Image>().color = Color.black;
        story.ButtonsFrame = Ui("Buttons", c);
        story.ButtonsFrame.SetActive(false);
        var b = story.ButtonsFrame.transform;
        story.PrevButton = Button("Prev", b, story, "GoToPrevImage");
        story.NextButton = Button("Next", b, story, "GoToNextImage");
        story.SkipButtonImage = UiNode<Image>("Skip", b);
        story.SkipButtonImage.gameObject.AddComponent<SkipHold>().story = story;
        Label("Label", story.SkipButtonImage.transform, "Hold to skip");
        story.skipProgressImage = UiNode<Image>("Progress", story.SkipButtonImage.transform);
        return story;
    }

    /// <summary>A fade mask (transparent until faded in) over a part of the screen.</summary>
    static FadeImage Mask(string name, Transform parent, Color color, float maxAlpha = 180)
    {
        var mask = UiNode<FadeImage>(name, parent);
        Set(mask, "_fadeTime", 0.5f);
        Set(mask, "_maxAlpha", maxAlpha);
        color.a = 0;
        mask.GetComponent<Image>().color = color;
        return mask;
    }

    /// <summary>
    /// The tutorial controller of type T: the frame ghost and its cursor on the number line, the cockpit model, and each
    /// mask, highlight and click cursor the controller declares, over the part its name says (cockpit panel, fire or
    /// power-up button, number line), with a blackout of the game area.
    /// </summary>
    static T Tutorial<T>(LevelScene.Level lv) where T : TutorialController
    {
        var dash = Part<DashboardController>(lv);
        var cockpit = Part<CyferBlat>(lv);
        var line = Part<VerticalMovementHandlerController>(lv).GetComponent<RectTransform>();
        var t = Node<T>(typeof(T).Name);
        t.Frame = line;
        t.KabinaMesh = cockpit.CockpitModel;
        var ghost = UiNode<Image>("FrameGhost", line).gameObject.AddComponent<FrameGhost>();
        ghost.CursorImage = UiNode<Image>("GhostCursor", line);
        Label("Hint", ghost.CursorImage.transform, "move here");
        ghost.CursorClick = Sprite();
        ghost.CursorNoClick = Sprite();
        ghost.gameObject.SetActive(false);
        ghost.CursorImage.gameObject.SetActive(false);
        t.FrameGhost = ghost;
        var blackout = Node<FadeSprite>("TutorialBlackout");
        Set(blackout, "_fadeTime", 0.5f);
        Set(blackout, "_maxAlpha", 180f);
        blackout.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
        foreach (var f in typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
        {
            var over = f.Name.StartsWith("Cyferblat") ? cockpit.transform : f.Name.StartsWith("NumberLine") ? line
                : f.Name.StartsWith("Bonus") ? dash.PowerUpButton.transform : dash.FireButton.transform;
            if (f.FieldType == typeof(FadeSprite)) f.SetValue(t, blackout);
            else if (f.FieldType == typeof(FadeImage)) f.SetValue(t, Mask(f.Name, over, f.Name.Contains("Highlight") ? Color.yellow : Color.black));
            else if (f.FieldType == typeof(Image))
            {
                var cursor = UiNode<Image>(f.Name, over);
                Label("Hint", cursor.transform, "tap");
                cursor.gameObject.SetActive(false);
                f.SetValue(t, cursor);
            }
        }
        return t;
    }

    /// <summary>A tutorial trigger: a column across all lanes at x (level-root x, or the parent's space).</summary>
    static GameObject Trigger(Transform parent, float x)
    {
        var go = parent == null ? Engine.Prefab("TutorialTrigger") : Go("TutorialTrigger", parent);
        go.transform.localPosition = new Vector3(x, 0);
        LevelScene.Collider(go, 0, -12, 1, 30, "Untagged", Layer.Trigger);
        go.AddComponent<TutorialTrigger>();
        return go;
    }

    /// <summary>The movement lesson: a trigger, then coins at the lanes the tutorial's stages ask for (its heights and coin sums).</summary>
    static void Movement(LevelScene.Level lv)
    {
        var t = Tutorial<MovementTutorialController>(lv);
        Lesson(lv);
        float x = 6;
        for (int s = 0; s < 3; s++)
        {
            int count = t._stageCoinsSum[s] - (s == 0 ? 0 : t._stageCoinsSum[s - 1]);
            var coins = Engine.Prefab("TutorialCoins" + (s + 1));
            coins.transform.position = new Vector3(x, t._tutorialHeights[s] - 1);
            coins.AddComponent<TutorialFocusObject>().Stage = (s + 1).ToString();
            for (int i = 0; i < count; i++) LevelScene.Coin(coins.transform, "Coin" + (i + 1), i, 0, Enums.CoinType.normal);
            LevelScene.Add(lv, coins, x, x + count);
            x += count + 5;
        }
        Order(lv.deserializer);
    }

    /// <summary>The laser lesson: a trigger 8 units before each measured tower's cube, which gets the focus.</summary>
    static void Laser(LevelScene.Level lv)
    {
        Tutorial<LaserTutorialController>(lv);
        foreach (var tower in lv.deserializer.LevelPrefabs.Where(p => p.GetComponent<ObstacleMeasurment>() != null))
        {
            Trigger(tower.transform, -8);
            tower.AddComponent<TutorialFocusObject>().Stage = "";
        }
    }

    /// <summary>The power-up lesson: a trigger, then the layout's power-up, a shield, brought forward to lane 6.</summary>
    static void Bonus(LevelScene.Level lv)
    {
        Tutorial<BonusTutorialController>(lv);
        var d = lv.deserializer;
        int i = d.LevelPrefabs.FindIndex(p => p.GetComponent<SinusPowerUp>() != null);
        Lesson(lv);
        var powerUp = d.LevelPrefabs[i];
        powerUp.transform.position = new Vector3(12, 5);
        powerUp.GetComponent<SinusPowerUp>().powerUpType = Enums.PowerUpType.shield;
        powerUp.AddComponent<TutorialFocusObject>().Stage = "";
        d.LevelPrefabsMeta[i].LeftBound = 12;
        d.LevelPrefabsMeta[i].RightBound = 13;
        Order(d);
    }

    /// <summary>Moves the shared layout (its prefabs and the level end) on by the lesson's length and puts the lesson's trigger in front.</summary>
    static void Lesson(LevelScene.Level lv)
    {
        foreach (var p in lv.deserializer.LevelPrefabs) p.transform.position += Vector3.right * LessonLength;
        foreach (var m in lv.deserializer.LevelPrefabsMeta) { m.LeftBound += LessonLength; m.RightBound += LessonLength; }
        foreach (Transform t in lv.levelRoot) if (t.name != "Prefabs") t.localPosition += Vector3.right * LessonLength;
        LevelScene.Add(lv, Trigger(null, 2), 2, 3);
    }

    /// <summary>LevelPrefabManager switches prefabs on in list order: the list runs by left bound.</summary>
    static void Order(LevelDeserializer d)
    {
        var pairs = d.LevelPrefabs.Zip(d.LevelPrefabsMeta, (p, m) => (p, m)).OrderBy(x => x.m.LeftBound).ToList();
        d.LevelPrefabs = pairs.Select(x => x.p).ToList();
        d.LevelPrefabsMeta = pairs.Select(x => x.m).ToList();
        for (int i = 0; i < pairs.Count; i++) pairs[i].m.Index = i;
    }
}

/// <summary>The story's skip button: pointer down starts the hold, pointer up stops it, as the scene's EventTrigger does (a disabled button is no raycast target).</summary>
public class SkipHold : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public StoryBoard story;
    public void OnPointerDown(PointerEventData eventData) { if (GetComponent<Image>().raycastTarget) story.StartSkipHold(); }
    public void OnPointerUp(PointerEventData eventData) => story.StopSkipHold();
}
