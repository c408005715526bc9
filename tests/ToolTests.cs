/*
 * Drives the game's tool and demo scenes through World. World starts a scene, lets it run for a
 * second and a half, then feeds text commands such as clicks, keys, mouse presses, scrolls, waits
 * and inspector calls, each of which must answer "ok". Every test holds its World in a using
 * block, so disposal resets the engine and deletes that test's data folder. Checks read scene
 * objects by hierarchy path through Build.Find, and also read Engine logs, PlayerPrefs and files
 * written under the data path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Xunit;

public class ToolTests
{
    /// <summary>
    /// Returns localPosition, so slide offsets are measured against the parent; a path that is not
    /// found throws rather than returning a value.
    /// </summary>
    static Vector3 At(string path) => Build.Find(path).transform.localPosition;

    [Fact]
    public void ConferenceMenuSlidesImagesStartsTheTestLevelAndExits()
    {
        using (var w = new World().Start("MainMenu_konferencja"))
        {
            w.Do("click Next");
            // Prev is checked straight after Next, before the three-second wait lets the slide
            // finish.
            Assert.False(Build.Find("Prev").GetComponent<UnityEngine.UI.Button>().interactable);
            w.Do("wait 3");
            // One Next shifts the strip by one 1920-wide screen: Image1 moves to -1920 and Image2
            // to the centre.
            Assert.Equal((-1920f, 0f), (At("Image1").x, At("Image2").x));
            w.Do("click Prev", "wait 3", "click Prev", "wait 3");
            // Two Prev steps back from Image2 leave Image3 centred and Image1 one screen width to
            // the right.
            Assert.Equal((1920f, 0f), (At("Image1").x, At("Image3").x));
            w.Do("click hard", "wait 0.5");
            Assert.Equal("Level03", SceneManager.GetActiveScene().name);
            // The hard button must copy the hard speed into the starting speed on the way into
            // Level03.
            Assert.Equal(LevelSpeedManager.instance.HardLevelSpeed, LevelSpeedManager.instance.StartingLevelSpeed);
        }
        // A second World gives the Exit check a freshly reset engine.
        using (var w = new World().Start("MainMenu_konferencja"))
        {
            w.Do("click Exit");
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void PrefabEditorInsertsEditsAndRemovesPrefabsOnTheGrid()
    {
        using (var w = new World().Start("PrefabEditor"))
        {
            var prefabs = Build.Find("PrefabEditor/Prefabs").transform;
            w.Do("mouse 310 390 down", "mouse 520 180 down");
            // Children are compared in insertion order, so the press at (310,390) lands on cell
            // (3,4) and the press at (520,180) on (5,2).
            Assert.Equal(new[] { new Vector3(3, 4), new Vector3(5, 2) }, prefabs.Cast<Transform>().Select(t => t.position));
            w.Do("scroll -1");
            // Scrolling moves the container rather than the children; the scroll 1 that follows
            // restores x so later presses hit the same cells.
            Assert.Equal(-6f, prefabs.position.x);
            // In Edit mode the press at (300,400) takes the prefab at (3,4) and the press at
            // (800,600) leaves it at (8,6); Remove at (500,200) deletes the one at (5,2).
            w.Do("scroll 1", "inspect PrefabEditor Mode Edit", "mouse 300 400 down", "mouse 800 600 down", "inspect PrefabEditor Mode Remove", "mouse 500 200 down");
            Assert.Equal(new Vector3(8, 6), prefabs.Cast<Transform>().Single().position);
            w.Do("inspect PrefabEditor Mode Insert", "inspect PrefabEditor PrefabToInsert Block(Clone)", "mouse 310 390 down");
            Assert.Equal(new[] { new Vector3(8, 6), new Vector3(3, 4) }, prefabs.Cast<Transform>().Select(t => t.position));
            // A tilemap's right bound is the right edge of its last tile.
            var tile = ScriptableObject.CreateInstance<TileBase>();
            // Tiles at x=2 and x=9 give a left bound of 2 and a right bound of 9 plus one cell,
            // which is 10.
            Build.Set(Build.Node<Tilemap>("Tiles", prefabs), "tiles", new Dictionary<Vector3Int, TileBase> { [new Vector3Int(2, 0, 0)] = tile, [new Vector3Int(9, 1, 0)] = tile });
            var bounds = prefabs.gameObject.AddComponent<PrefabBoundaries>();
            w.Do("inspect Prefabs CalculateBounds");
            Assert.Equal((2f, 10f), (bounds.LeftBound, bounds.RightBound));
        }
    }

    [Fact]
    public void PrefabEditorSimulationRunsThePrefabPastTheShip()
    {
        using (var w = new World().Start("PrefabEditor"))
        {
            w.Do("mouse 310 390 down", "key S", "wait 5");
            var run = Build.Find("SimulationContainer/Prefabs(Clone)").transform;
            // After five seconds the running copy must lie between the player's x and 29.
            Assert.InRange(run.position.x, LevelScene.PlayerX, 29f);
            Assert.Null(Build.Find("PrefabEditor"));
            Assert.True(LevelManager.instance.IsLevelRunning);
            w.Do("wait 20");
            // Unity's overloaded == treats a destroyed object as null, which Assert.Null on the
            // reference would not.
            Assert.True(run == null);
            Assert.NotNull(Build.Find("PrefabEditor/Prefabs/Block(Clone)"));
            // Stopped on S and started again at once, the new run stays; stopped while repeating, the editor comes back.
            w.Do("key S", "wait 1", "key S", "wait 1", "key S", "wait 2");
            Assert.NotNull(Build.Find("SimulationContainer/Prefabs(Clone)"));
            Assert.Null(Build.Find("PrefabEditor"));
            w.Do("inspect Simulation Repeating true", "key S", "wait 3");
            Assert.NotNull(Build.Find("PrefabEditor/Prefabs/Block(Clone)"));
            Assert.Null(Build.Find("SimulationContainer"));
            Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Error") || l.Contains("Exception"));
        }
    }

    [Fact]
    public void PngMakerWritesTheFramesOnS()
    {
        using (var w = new World().Start("PNGMaker"))
        {
            // The frames folder sits beside the Assets data folder, not inside the test data path.
            var dir = Path.Combine(Path.GetDirectoryName(Application.dataPath), "PNGsForGIF");
            w.Do("key S", "wait 1.5");
            var frames = Directory.GetFiles(dir, "Capture__*.png");
            var png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(frames[0])));
            // The folder is deleted before the remaining checks, so a failing assertion does not
            // leave frames behind.
            Directory.Delete(dir, true);
            Assert.Contains("Gif Captured!", Engine.Logs);
            Assert.InRange(frames.Length, 20, 25);
            Assert.Equal((512, 288), (png.width, png.height));
        }
    }

    [Fact]
    public void ParticleTesterTakesAParticleFromThePoolOnX()
    {
        using (var w = new World().Start("ParticleTester"))
        {
            w.Do("key X");
            var particle = Build.Find("ParticleTester/Particle(Clone)");
            Assert.Equal(Vector3.one, particle.transform.position);
            w.Do("wait 1");
            Assert.False(particle.activeSelf);
            w.Do("key X");
            // The second X must reuse the same deactivated pooled object instead of cloning a new
            // one.
            Assert.Same(particle, Build.Find("ParticleTester/Particle(Clone)"));
        }
    }

    [Fact]
    public void DistortionEffectGrowsTheSpriteOnD()
    {
        using (var w = new World().Start("DistortionEffect"))
        {
            w.Do("key D", "wait 1");
            var sprite = Build.Find("Distortion").GetComponent<SpriteRenderer>();
            Assert.Equal(new Vector3(2, 2, 1), sprite.transform.localScale);
        }
    }

    [Fact]
    public void WheelSpinsWithTheArrowKeys()
    {
        using (var w = new World().Start("WheelExample"))
        {
            var wheel = Build.Find("Wheel").GetComponent<Rigidbody>();
            w.Do("key UpArrow", "key UpArrow");
            // The comparison uses three decimal places; two UpArrow presses give -10, so each
            // press adds -5, and a DownArrow adds 5 back.
            Assert.Equal(-10f, wheel.angularVelocity.x, 3);
            w.Do("key DownArrow");
            Assert.Equal(-5f, wheel.angularVelocity.x, 3);
        }
    }

    [Fact]
    public void EditorClearCallsRemoveAllSavedData()
    {
        using (var w = new World().Start())
        {
            w.Do("wait 1", "set AddPanel/Name Ala", "click Girl", "drag DatePicker/Year 0 250", "click AddPanel/Ok", "wait 1");
            PlayerPrefs.SetInt("Difficulty", 2);
            w.Do("inspect GameManager ClearAllPrefs");
            // ClearAllPrefs deletes Difficulty, so the default of 1 comes back, while the profile
            // held in memory survives.
            Assert.Equal(1, PlayerPrefs.GetInt("Difficulty", 1));
            Assert.Equal("Ala", GameManager.instance.currentProfil.name);
            w.Do("inspect BuildConfiguration ClearAllGameFiles");
            Assert.Empty(Directory.GetFiles(w.DataPath));
            // The restart reloads from the emptied data path, so no profile exists and the add
            // panel opens.
            w.Restart();
            Assert.Equal("", GameManager.instance.currentProfil.name);
            Assert.True(World.Shown("ProfilesPanel/AddPanel"));
        }
    }

    [Fact]
    public void EditorBuildNumberAndDebugCsv()
    {
        using (var w = new World().Start())
        {
            w.Do("inspect GameManager GenerateBuildNumber");
            Assert.Matches("^[0-9]{8}$", GameManager.instance.BuildNumber);
            Assert.EndsWith("." + GameManager.instance.BuildNumber, GameManager.instance.ApplicationVersion);
            var csv = new DebugToCVS();
            csv.data.AddRange(new[] { "time;speed", "1;5" });
            csv.SaveAll();
            // SaveAll must write exactly one file ending in -id.csv, holding the lines in their
            // original order.
            Assert.Equal(csv.data, File.ReadAllLines(Directory.GetFiles(w.DataPath, "*-id.csv").Single()));
        }
    }
}
