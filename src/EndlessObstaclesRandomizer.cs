/*
 * Picks obstacles for endless mode in two steps: a weighted roulette chooses a level, then a
 * uniform draw chooses an obstacle in that level that has not been used yet. Each level's weight
 * is the inverse of the distance between a running counter of generated obstacles and that level's
 * target value. As the counter grows, higher levels become more likely. The counter starts at 4
 * and is scaled down by 0.7 once it passes 1.2 times the parameter times the level count. A jagged
 * bool table records used obstacles per level and clears a level's row once every entry in it is
 * used.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EndlessObstaclesRandomizer
{
    public List<EndlessManager.LevelObstacles> AllObstacles;
    private int _noOfLevels;
    private int _obstaclesGenerated;
    /// <summary>
    /// Indexed [level][obstacle]; true means the obstacle was drawn since that level's row was last
    /// cleared.
    /// </summary>
    private bool[][] _avoidDuplicateGenerationHelper;
    /// <summary>
    /// Spacing between level targets from level 5 upward; it also scales the threshold that shrinks
    /// the counter.
    /// </summary>
    private int _lvlObstaclesParameter = 7;

    public EndlessObstaclesRandomizer(List<EndlessManager.LevelObstacles> allObstacles)
    {
        AllObstacles = allObstacles;
        _noOfLevels = AllObstacles.Count();
        // A start of 4 gives level 4 an exact match on its target, so that level gets the highest
        // weight on the first draws.
        _obstaclesGenerated = 4;
        InitAvoidDuplicatesHelper();
    }

    public int ObstaclesGenerated
    {
        get { return _obstaclesGenerated; }
    }

    public EndlessManager.ObstacleAndMeta RandomizeObstacle()
    {
        float[] equation1Desirability = new float[_noOfLevels];
        float[] equation2Desirability = new float[_noOfLevels];
        float[] equation3Desirability = new float[_noOfLevels];
        float[] equation4Probability = new float[_noOfLevels];
        float[] equation5ObstacleRange = new float[_noOfLevels];

        float wheelSize = 1000;

        for (int i = 0; i < _noOfLevels; i++)
        {
            //equation 1
            if (i < 5) 
            { 
                equation1Desirability[i] = i;
            }
            else 
            {
                // Levels 0 to 4 target their own index, and later levels jump: level 5 targets 35
                // and level 6 targets 42.
                equation1Desirability[i] = i * _lvlObstaclesParameter;
            }
            //equation 2
            float distance = Mathf.Abs(_obstaclesGenerated - equation1Desirability[i]);
            // An exact match would make the division below divide by zero, so it becomes weight
            // 10. Example with counter 4: levels 0 to 4 get weights 0.25, 0.33, 0.5, 1 and 10.
            equation2Desirability[i] = distance == 0 ? 0.1f : distance;
            //equation 3
            equation3Desirability[i] = 1 / equation2Desirability[i];
        }

        float equation3DesirabilitySum = equation3Desirability.Sum();

        for (int i = 0; i < _noOfLevels; i++)
        {
            //equation 4
            equation4Probability[i] = equation3Desirability[i] / equation3DesirabilitySum;
            //equation 5
            if (i == 0)
            {
                equation5ObstacleRange[i] = equation4Probability[i] * wheelSize;
            }
            else
            {
                // Cumulative bounds split the 0 to 1000 wheel into one slice per level, each slice
                // proportional to its probability.
                equation5ObstacleRange[i] = equation5ObstacleRange[i - 1] + equation4Probability[i] * wheelSize;
            }

        }

        float random = Random.Range(0f, wheelSize);
        // Falls back to the last level if float rounding leaves the final cumulative bound just
        // below the drawn value.
        int obstacleLevel = _noOfLevels - 1;
        for (int i = 0; i < _noOfLevels; i++)
        {
            if (random < equation5ObstacleRange[i])
            {
                obstacleLevel = i;
                break;
            }
        }

        int choosenNumber = -1;
        // Retries until an unused obstacle comes up. AvoidDuplicatesCheck marks the pick and
        // clears a row once it fills, so a row with entries always has at least one free entry.
        do
        {
            choosenNumber = Random.Range(0, AllObstacles[obstacleLevel].Obstacles.Count);
        } while (!AvoidDuplicatesCheck(obstacleLevel, choosenNumber));
        
        Debug.Log("Wylosowałem obstacla z lvlu: " + obstacleLevel + " - " + choosenNumber);

        var result = new EndlessManager.ObstacleAndMeta
        {
            Obstacle = AllObstacles[obstacleLevel].Obstacles[choosenNumber],
            Meta = AllObstacles[obstacleLevel].ObstaclesMeta[choosenNumber]
        };

        _obstaclesGenerated++;

        // Example with 9 levels and parameter 7: the threshold is 75.6, so a counter of 76 drops
        // to floor(53.2) = 53.
        if (_obstaclesGenerated > (_lvlObstaclesParameter * _noOfLevels) * 1.2f)
        {
            _obstaclesGenerated = Mathf.FloorToInt(_obstaclesGenerated * 0.7f);
        }

        return result;
    }

    private void InitAvoidDuplicatesHelper()
    {
        _avoidDuplicateGenerationHelper = new bool[_noOfLevels][];
        for (var i = 0; i < _avoidDuplicateGenerationHelper.Length; ++i)
        {
            _avoidDuplicateGenerationHelper[i] = new bool[AllObstacles[i].ObstaclesCount];
            _avoidDuplicateGenerationHelper[i].FillWith(false);
        }
    }

    private bool AvoidDuplicatesCheck(int lvlNumber, int obstacleNumber)
    {
        if (_avoidDuplicateGenerationHelper[lvlNumber][obstacleNumber])
        {
            return false;
        }

        _avoidDuplicateGenerationHelper[lvlNumber][obstacleNumber] = true;

        // Once every obstacle in the level has been drawn, its row is cleared so the next draws
        // can use them again.
        if (!_avoidDuplicateGenerationHelper[lvlNumber].Any(check => !check))
        {
            _avoidDuplicateGenerationHelper[lvlNumber].FillWith(false);
        }

        return true;
    }
}
