/*
 * Sets obstacle heights under the tagged level base prefab when a level is prepared, then records
 * where number cubes sit. Obstacles needing management get random heights, ordered by cube
 * position, so that neighbours never repeat a height. The first four measurement obstacles get
 * heights chained through a shuffled copy of GameManager.heightChanges. Finally, CubesPositions
 * gets one rounded-up y value per distinct cube x position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObstaclesManager : LevelComponent
{
    public static ObstaclesManager instance;

    List<RandomHeightObstacle> _allObstacles;
    List<RandomHeightObstacle> _measurmentObstacles;
    public List<Int32> CubesPositions = new List<Int32>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }

    protected override void OnPrepareLevel()
    {
        var basePrefab = GameObject.FindGameObjectWithTag(Tag.LevelBasePrefab);
        // Passing true includes inactive children, so disabled obstacles are managed too.
        _allObstacles = basePrefab.GetComponentsInChildren<RandomHeightObstacle>(true).ToList();
        _measurmentObstacles = _allObstacles.Where(obs => obs.isMeasurmentObstacle == true).ToList();

        Manage();
        ManageMeasurments();
        GetCubesPositions();
    }

    void Manage()
    {
        List<RandomHeightObstacle> orderedObstacles = _allObstacles.Where(obstacle => obstacle.NeedsManagement())
                                                                   .OrderBy(obstacle => obstacle.GetCubePosition()).ToList();
        // Starts at 10, so the first obstacle is also rerolled away from height 10.
        int? prevCubeHeight = 10;
        foreach (var obstacle in orderedObstacles)
        {
            do
            {
                obstacle.RandomizeHeight();
            } while (obstacle.GetCubeHeight() == prevCubeHeight);

            prevCubeHeight = obstacle.GetCubeHeight();
        }
    }

    private void ManageMeasurments()
    {
        if(_measurmentObstacles.Any())
        {
            // Works on a copy, so shuffling leaves GameManager's list unchanged.
            var indexMix = GameManager.instance.heightChanges.ToList();

            Shuffle(indexMix);

            var prevHeight = 10;
            // The first measurement obstacle starts the chain; the next three each use the
            // previous height plus one shuffled change, which needs at least four measurement
            // obstacles and three changes.
            _measurmentObstacles[0].RandomizeHeightWithRange(3, 3);
            prevHeight = _measurmentObstacles[0].GetCubeHeight().Value;

            for (int i = 1; i < 4; i++)
            {
                _measurmentObstacles[i].RandomizeHeight(prevHeight, indexMix[i - 1]);
                prevHeight = _measurmentObstacles[i].GetCubeHeight().Value;
            }
        }
    }

    public void Shuffle(List<int> list)
    {
        int n = list.Count;
        // This is a Fisher–Yates shuffle: each step swaps position n with a random index from 0 to
        // n inclusive.
        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1);
            int value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    private void GetCubesPositions()
    {
        List<NumberCube> numberCubes = new List<NumberCube>();
        foreach (var obs in _allObstacles)
        {
            numberCubes.AddRange(obs.GetComponentsInChildren<NumberCube>().ToList());
        }

        // Cubes sharing an exact x value are grouped, and only one randomly chosen cube per group
        // is kept.
        var groupedCubesWithToManyAmountInTheSameXPosition = numberCubes.GroupBy(cube => cube.transform.position.x).Where(grouping => grouping.Count() > 1).ToList();
        foreach (var group in groupedCubesWithToManyAmountInTheSameXPosition)
        {
            var randomIndex = UnityEngine.Random.Range(0, group.Count());
            numberCubes.RemoveAll(cube => group.Contains(cube) && cube != group.ElementAt(randomIndex));
        }

        // The cast truncates toward zero before adding 1, e.g. y 2.7 becomes 3 and y -0.5 becomes
        // 1.
        CubesPositions = numberCubes.Select(cube => (int)cube.transform.position.y + 1).ToList();
    }
}

[Serializable]
public class PlanStage
{
    public float StageStartPosition;
    public GameObject[] Sprites = new GameObject[1] { null };
}
