// The level layout: prefabs the level's LevelDeserializer lists, in the order LevelPrefabManager switches them on,
// each with its horizontal bounds in level-root space. Lanes 1..9 stand at y 0..8.
using System.Linq;
using UnityEngine;
using static Build;

public static partial class LevelScene
{
    /// <summary>Coins at lane 5, rocks at lanes 1-2, four measured towers (special coins behind the first three cubes), a power-up; the level end.</summary>
    static void Layout(Level lv)
    {
        var coins = Engine.Prefab("Coins");
        coins.transform.position = new Vector3(6, 0);
        for (int i = 0; i < 5; i++) Coin(coins.transform, "Coin" + (i + 1), i, 4, Enums.CoinType.normal);
        Add(lv, coins, 6, 11);
        for (int i = 0; i < TowerX.Length; i++)
            Add(lv, Tower(lv, "Tower" + (i + 1), TowerX[i], i < 3), TowerX[i] - 17, TowerX[i] + 3);

        var powerUp = Engine.Prefab("PowerUp");
        powerUp.transform.position = new Vector3(TowerX[0] + 12, 2);
        Collider(powerUp, 0.1f, 0.1f, 0.8f, 0.8f, "PowerUp", Layer.Powerup);
        var sinus = powerUp.AddComponent<SinusPowerUp>();
        sinus.powerUpType = Enums.PowerUpType.level;
        sinus.moveSpeed = 0;
        sinus.collectParticleSystem = Node<ParticleSystem>("Collect", powerUp.transform);
        Add(lv, powerUp, TowerX[0] + 12, TowerX[0] + 13);

        var rocks = Engine.Prefab("Rocks");
        rocks.transform.position = new Vector3(8, 0);
        Collider(rocks, 0, 0, 1, 2, "Obstacle", Layer.Obstacle);
        rocks.AddComponent<SpriteRenderer>().sprite = lv.sprite;
        Add(lv, rocks, 8, 9);

        // The level end stands in the level itself (not a switched-on prefab), so the HUD's progress bar finds it from the start.
        var end = Go("LevelEnd", lv.levelRoot);
        end.transform.localPosition = new Vector3(LevelEndX, -12);
        end.AddComponent<LevelEnd>();
        Collider(end, 0, 0, 1, 30, "LevelEndPrefab", Layer.Trigger);

        // LevelPrefabManager switches prefabs on strictly in list order, so the list runs by left bound.
        var order = Enumerable.Range(0, lv.deserializer.LevelPrefabs.Count).OrderBy(i => lv.deserializer.LevelPrefabsMeta[i].LeftBound).ToList();
        lv.deserializer.LevelPrefabs = order.Select(i => lv.deserializer.LevelPrefabs[i]).ToList();
        lv.deserializer.LevelPrefabsMeta = order.Select(i => lv.deserializer.LevelPrefabsMeta[i]).ToList();
        for (int i = 0; i < order.Count; i++) lv.deserializer.LevelPrefabsMeta[i].Index = i;
    }

    /// <summary>Adds a prefab to the level with its left and right bounds (level-root x).</summary>
    public static void Add(Level lv, GameObject prefab, float left, float right)
    {
        lv.deserializer.LevelPrefabs.Add(prefab);
        lv.deserializer.LevelPrefabsMeta.Add(new PrefabSpawnParameters { LeftBound = left, RightBound = right, AssetPath = prefab.name });
    }

    /// <summary>
    /// A measured tower: rock above and below a number cube at lane 5 (moved by RandomHeightObstacle and
    /// ObstaclesManager); the cube's block falls to the laser; a trigger 16 units ahead shows the equation
    /// whose answer is the cube's lane, and one just behind tells that the tower is passed.
    /// </summary>
    public static GameObject Tower(Level lv, string name, float x, bool specialCoin)
    {
        var tower = Engine.Prefab(name);
        tower.transform.position = new Vector3(x, 4);
        tower.AddComponent<RandomHeightObstacle>().isMeasurmentObstacle = true;
        tower.AddComponent<ObstacleMeasurment>();
        var column = Go("Column", tower.transform);
        var cube = Node<NumberCube>("NumberCube", column.transform);
        Collider(cube.gameObject, 0, 0, 1, 1, "Untagged", Layer.Trigger);
        var block = Go("Cube", cube.transform);
        Collider(block, 0, 0, 1, 1, "NumberCube", Layer.Obstacle);
        cube.NumberCubeSprite = block.AddComponent<SpriteRenderer>();
        cube.warningSprite = lv.sprite;
        cube.WarningAnimationTime = 1f;
        if (specialCoin) Coin(cube.transform, "SpecialCoin", 2, 0, Enums.CoinType.special);
        Collider(Go("RockBelow", column.transform), 0, -12, 1, 12, "TowerRock", Layer.Obstacle);
        Collider(Go("RockAbove", column.transform), 0, 1, 1, 12, "TowerRock", Layer.Obstacle);
        Collider(Go("Passed", tower.transform), 2, -12, 1, 30, "TowerPassedTrigger", Layer.Trigger);
        var trigger = Go("EquationTrigger", tower.transform);
        Collider(trigger, -16, -12, 1, 30, "Untagged", Layer.Trigger);
        trigger.AddComponent<Trigger>().TriggeredObject = cube;
        return tower;
    }

    /// <summary>A coin (under parent, or a prefab when parent is null) with its sprite and particle systems.</summary>
    public static Coin Coin(Transform parent, string name, float x, float y, Enums.CoinType type)
    {
        var go = parent == null ? Engine.Prefab(name) : Go(name, parent);
        go.transform.localPosition = new Vector3(x, y);
        Collider(go, 0.2f, 0.2f, 0.6f, 0.6f, "Coin", 0);
        var coin = go.AddComponent<Coin>();
        coin.coinType = type;
        coin.coinSprite = Node<SpriteRenderer>("Sprite", go.transform);
        coin.normalParticleSystem = Node<ParticleSystem>("Normal", go.transform);
        coin.collectParticleSystem = Node<ParticleSystem>("Collect", go.transform);
        coin.specialParticleSystem = Node<ParticleSystem>("Special", go.transform);
        return coin;
    }
}
