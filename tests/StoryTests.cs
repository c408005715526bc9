// The story-board and tutorial jobs (19, 20) played through the level scene builder and the game's own code.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests
{
    /// <summary>
    /// Steps the engine one frame at a time until the condition holds or the budget runs out, then
    /// asserts it. The budget counts frame time, not wall-clock time.
    /// </summary>
    static void Until(Func<bool> done, float seconds = 40)
    {
        for (float t = 0; t < seconds && !done(); t += Engine.FrameTime) Engine.Step();
        Assert.True(done());
    }

    /// <summary>
    /// True while the level prefab is paused, as it is during a tutorial step.
    /// </summary>
    static bool Paused => LevelPrefabManager.instance.LevelPrefabPaused;

    /// <summary>Swipes to a lane with the new player's steering (tap and swipe).</summary>
    static void Steer(World w, int lane) => w.Do("drag Swipe " + (lane - 5) * 100 + " 0", "wait 0.5");

    /// <summary>Closes the shop when it opened and lets the countdown run.</summary>
    static void Begin(World w)
    {
        if (World.Shown("ShopPanel/Play")) w.Do("click ShopPanel/Play");
        w.Do("wait 4");
    }

    /// <summary>
    /// Fails on any log that starts with Error or contains Exception.
    /// </summary>
    static void NoErrors() => Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Error") || l.Contains("Exception"));

    [Fact]
    public void StoriesPageOnAndBackSkipWhenHeldThenTheLevelStartsOrAfterTheLevelTheMenuOpens()
    {
        using (var w = new World().Start("W02_Lvl01"))
        {
            // The pre-level story of this scene, kept to read its finished state and skip fill.
            var story = UnityEngine.Object.FindObjectOfType<StoryBoardManager>().PreLevelStory;
            w.Do("wait 1.5", "click PreStory/Next", "wait 1.5");
            Assert.True(World.Shown("PreStory/Page2"));
            w.Do("click PreStory/Prev", "wait 1.5", "press PreStory/Skip", "wait 1", "release PreStory/Skip", "wait 1");
            // Holding Skip for 1 second is too short: the story stays on page 1 unfinished, and
            // the fill drops back to 0 on release.
            Assert.True(World.Shown("PreStory/Page1") && !story.Finished && story.skipProgressImage.fillAmount == 0);
            w.Do("click ShopPanel/Play", "press PreStory/Skip", "wait 2.2", "release PreStory/Skip");
            // Held for 2.2 seconds, Skip ends the story, but the level only starts frames later,
            // so it is not yet running.
            Assert.False(LevelManager.instance.IsLevelRunning);
            Until(() => LevelManager.instance.IsLevelRunning);
            Assert.True(story.Finished && !World.Shown("PreStory/Container"));
            NoErrors();
        }
        // The level's hazards aim at random: one seed flies it the same way in any test order.
        using (var w = new World().Seed(10).Start("W01_Lvl11"))
        {
            Begin(w);
            for (int i = 0; i < 4; i++)
            {
                // Each pass takes the cube nearest the ship. It waits until the cube is within x
                // 8, steers to the cube's lane, fires, and waits until the cube is behind the
                // ship.
                var cube = PlayerController.instance.transform.GetClosestNumberCube().transform;
                Until(() => cube.position.x < 8);
                Steer(w, cube.position.ToKalkuliloPosition());
                w.Do("wait 0.5", "click Fire");
                Until(() => cube.position.x < PlayerController.instance.transform.position.x);
            }
            Until(() => World.Shown("PostStory/Page1"));
            w.Do("wait 2");
            Assert.True(World.Shown("ScoreBoard/Board/Star1"));
            // Three Next clicks page the after-level story to its end, which returns to the main
            // menu's level select.
            w.Do("click PostStory/Next", "wait 1.5", "click PostStory/Next", "wait 1.5", "click PostStory/Next", "wait 5");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.True(World.Shown("Stage1/Level11") && World.Shown("Stage1/Level1"));
            NoErrors();
        }
    }

    [Fact]
    public void TutorialsPauseTheLevelShowTheTargetAndGoOnAfterTheMoveTheShotAndThePowerUp()
    {
        using (var w = new World().Start("W01_Lvl02"))
        {
            Begin(w);
            // The move tutorial pauses four times, each for one lane in this order. The lane is
            // highlighted, and steering there resumes the level.
            foreach (int lane in new[] { 2, 5, 8, 6 })
            {
                Until(() => Paused);
                Assert.True(World.Shown("FrameGhost") && CyferBlat.instance.HighlightNumberFontColor.Equals(Build.Find("NumberPanel/" + lane).GetComponent<UnityEngine.UI.Text>().color));
                Steer(w, lane);
                Assert.False(Paused || World.Shown("FrameGhost"));
            }
            // The four tutorial moves end with 8 coins.
            Assert.Equal("8", World.TextOf("HUD/Coins"));
            NoErrors();
        }
        using (var w = new World().Start("W01_Lvl04"))
        {
            Begin(w);
            Until(() => Paused);
            int lane = PlayerController.instance.transform.GetClosestNumberCube().transform.position.ToKalkuliloPosition();
            // Lane 5 is a zero-length swipe, so no drag is sent when the cube is already there.
            if (lane != 5) Steer(w, lane);
            // Steering keeps the shot tutorial paused, and the swipe hint stays hidden until Fire
            // is clicked.
            Assert.True(Paused && World.Shown("LaserClickCursor") && !World.Shown("Swipe"));
            w.Do("click Fire", "wait 0.5");
            Assert.False(Paused || World.Shown("LaserClickCursor"));
            Assert.True(World.Shown("Swipe"));
            NoErrors();
        }
        using (var w = new World().Start("W01_Lvl05"))
        {
            Begin(w);
            Until(() => Paused);
            // Steering to lane 6 ends the first pause. The second pause waits for the power-up,
            // which turns on the shield.
            Steer(w, 6);
            Assert.False(Paused);
            Until(() => Paused);
            Assert.True(World.Shown("BonusClickCursor"));
            w.Do("click PowerUp", "wait 0.5");
            Assert.False(Paused || World.Shown("BonusClickCursor"));
            Assert.True(PlayerController.instance.shieldObject.activeSelf);
            NoErrors();
        }
    }
}
