// Scene builder for the endless levels W0n_Endless: the parts a level shares, EndlessManager with obstacles grouped
// by difficulty (the levels they come from) and a coin randomizer, each with its PrefabBoundaries, the record flag,
// the distance panel and the run-over panel.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Build;

public static class EndlessScene
{
    /// <summary>Obstacle groups and the obstacles in each.</summary>
    public const int Groups = 6, PerGroup = 2;

    public static void Register()
    {
        for (int s = 0; s < 3; s++)
        {
            int stage = s;
            Engine.RegisterScene("W0" + (s + 1) + "_Endless", () => Create(stage));
        }
    }

    /// <summary>The endless level of a stage: the stage's thirteenth level panel starts it.</summary>
    public static void Create(int stage)
    {
        var lv = LevelScene.Parts(stage, 12, Enums.LevelType.Endless);
        // One hit ends the run (the lives panel hides itself in endless mode).
        lv.player.LifeCount = 1;
        // No digit is hidden at the start; EndlessManager hides more as the distance grows.
        lv.assets.W01_hiddenNumbers = lv.assets.W02_hiddenNumbers = Enumerable.Repeat(Enums.HiddenNumbers._0, 13).ToList();

        var em = Node<EndlessManager>("EndlessManager");
        lv.deserializer.transform.SetParent(em.transform, false);
        lv.deserializer.EndlessObstacles = Obstacles(lv);
        em.World = stage + 1;
        em.ItemRandomizersPrefabs = new List<GameObject> { CoinRandomizer() };
        em.IgnoreLvls = new string[0];
        var flag = Engine.Prefab("RecordFlag");
        Node<SpriteRenderer>("Flag", flag.transform).sprite = lv.sprite;
        Label("Record", flag.transform);
        em.DistanceFlagPrefab = flag;

        Label("Text", UiNode<EndlessDistancePanel>("Distance", lv.gui.Find("HUD")).transform);
        RunOver(lv);
    }

    /// <summary>
    /// Measured towers grouped by the level they come from: in harder groups the cube (the answer's lane) strays
    /// farther from the middle lane; the second tower of a group has a special coin behind its cube. Each prefab's
    /// bounds come from its PrefabBoundaries.
    /// </summary>
    static List<EndlessManager.LevelObstacles> Obstacles(LevelScene.Level lv)
    {
        var groups = new List<EndlessManager.LevelObstacles>();
        for (int n = 0; n < Groups; n++)
        {
            var g = new EndlessManager.LevelObstacles { LevelNumber = n + 1, Obstacles = new List<GameObject>(), ObstaclesMeta = new List<PrefabBounds>(), ObstaclesCount = PerGroup };
            for (int v = 0; v < PerGroup; v++)
            {
                var tower = LevelScene.Tower(lv, "L" + (n + 1) + "Tower" + (v + 1), 0, v == 1);
                // EndlessManager places a prefab at height 0: the column stands at lane 5, for RandomHeightObstacle to move.
                tower.transform.Find("Column").localPosition = new Vector3(0, 4);
                var height = tower.GetComponent<RandomHeightObstacle>();
                height.MaxUpMove = height.MaxDownMove = Mathf.Min(n, 4);
                var b = Bounds(tower);
                g.Obstacles.Add(tower);
                g.ObstaclesMeta.Add(new PrefabBounds { LeftBound = b.LeftBoundRelative, RightBound = b.RightBoundRelative });
            }
            groups.Add(g);
        }
        return groups;
    }

    /// <summary>Coins in groups at lanes 3 to 6 over twelve units.</summary>
    static GameObject CoinRandomizer()
    {
        var go = Engine.Prefab("CoinRandomizer");
        var r = go.AddComponent<ItemRandomizer>();
        r.item = LevelScene.Coin(null, "RandomCoin", 0, 0, Enums.CoinType.normal).gameObject;
        r.points = new List<Vector3Int> { new Vector3Int(0, 2, 0), new Vector3Int(0, 6, 0), new Vector3Int(12, 6, 0), new Vector3Int(12, 2, 0) };
        Bounds(go);
        return go;
    }

    /// <summary>The prefab's horizontal bounds, as the prefab editor stores them.</summary>
    static PrefabBoundaries Bounds(GameObject prefab)
    {
        var b = prefab.AddComponent<PrefabBoundaries>();
        b.CalculateBounds();
        return b;
    }

    /// <summary>The run-over panel: distance, best distance, the new-record star, restart and menu.</summary>
    static void RunOver(LevelScene.Level lv)
    {
        var end = UiNode<EndlessFinishedPanel>("EndlessFinished", lv.gui);
        end.GameAreaBlackout = lv.blackout;
        end.EndlessBackgroundAnimator = UiNode<Animator>("RunOver", end.transform);
        var board = Ui("Board", end.EndlessBackgroundAnimator.transform);
        Set(end, "_scoreBoardPanel", board.GetComponent<RectTransform>());
        end.ActualDistanceText = Label("Distance", board.transform);
        end.BestDistanceText = Label("Best", board.transform);
        end.StarAnim = Label("NewRecord", board.transform, "New record!").gameObject;
        Button("Restart", board.transform, lv.pause, "RestartLevel");
        Button("Menu", board.transform, lv.pause, "BackToMenu");
        foreach (var off in new[] { end.StarAnim, board, end.EndlessBackgroundAnimator.gameObject }) off.SetActive(false);
    }
}
