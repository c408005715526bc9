/*
 * Moves an obstacle vertically by whole units and reports the heights of its NumberCube children.
 * Awake records the start height and caches the cubes. Preparation calls RandomizeHeight, which
 * resets to the start height before shifting within MaxDownMove and MaxUpMove;
 * RandomizeHeightWithRange does the same with limits supplied by the caller. The two-argument
 * RandomizeHeight instead places the first cube a given step from a previous height, keeping it
 * within 1..9.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RandomHeightObstacle : LevelComponent
{
    [Range(0, 4)] public int MaxUpMove = 4;

    [Range(0, 4)] public int MaxDownMove = 4;

    [Tooltip("Jeśli zaznaczone, suwaki nie mają wpływu na losowanie. Losowanie w klasie ObstacleManager.cs")]
    public bool isMeasurmentObstacle;

    private float _startHeight;

    /// <summary>
    /// Cached including inactive children; the first cube is the reference for the position and
    /// height queries.
    /// </summary>
    private List<NumberCube> numberCubes;

    private void Awake()
    {
        _startHeight = transform.position.y;
        numberCubes = GetComponentsInChildren<NumberCube>(true).ToList();
    }

    protected override void OnPrepareLevel()
    {
        RandomizeHeight();
    }

    public void RandomizeHeight()
    {
        // Resetting first keeps repeated calls from piling up offsets.
        transform.position = new Vector3(transform.position.x, _startHeight, transform.position.z);
        // The int upper bound is exclusive, hence the + 1: with both limits at 4 the change is
        // -4..4.
        int heightChange = Random.Range(-1 * MaxDownMove, MaxUpMove + 1);
        transform.Translate(0, heightChange, 0);
    }

    public void RandomizeHeightWithRange(int maxDownMove, int maxUpMove)
    {
        transform.position = new Vector3(transform.position.x, _startHeight, transform.position.z);
        int heightChange = Random.Range(-1 * maxDownMove, maxUpMove + 1);
        transform.Translate(0, heightChange, 0);
    }

    public void RandomizeHeight(int lastHeight, int heightChange)
    {
        int newHeight;
        int height = (int)GetCubeHeight();
        // A coin flip picks down or up, and a step that would leave 1..9 goes the other way. For
        // example, with last 2, change 3 and a downward flip, -1 is below 1, so the new height is
        // 5.
        int yDir = Random.Range(0, 2);
        if (yDir == 0)
        {
            if (lastHeight - heightChange >= 1) newHeight = lastHeight - heightChange;
            else newHeight = lastHeight + heightChange;
        }
        else
        {
            if (lastHeight + heightChange <= 9) newHeight = lastHeight + heightChange;
            else newHeight = lastHeight - heightChange;
        }

        // Translating by the difference puts the first cube at newHeight, moving the whole
        // obstacle with it.
        transform.Translate(0, newHeight - height, 0);
        Debug.Log("last: " + lastHeight + " zmiana: " + heightChange + " końcowy height: " + transform.position.y);
    }

    public bool NeedsManagement()
    {
        if (isMeasurmentObstacle) return false;
        // Measurement obstacles report false whatever the sliders say. Others need handling only
        // if they have cubes and at least one nonzero move limit.
        return numberCubes.Any() && (MaxUpMove > 0 || MaxDownMove > 0);
    }

    public float? GetCubePosition()
    {
        if (numberCubes == null)
        {
            return null;
        }

        return (int)numberCubes[0].gameObject.transform.position.x;
    }

    public int? GetCubeHeight()
    {
        if (numberCubes == null)
        {
            return null;
        }

        // Heights are one-based: a cube at y = 3 reports 4.
        return (int)numberCubes[0].gameObject.transform.position.y + 1;
    }

    public int[] GetAllCubesHeights()
    {
        if (numberCubes == null)
        {
            // Fills the cache if this is called before Awake has run.
            numberCubes = GetComponentsInChildren<NumberCube>(true).ToList();
        }

        if (!numberCubes.Any())
        {
            return new int[0];
        }

        return numberCubes.Select(cube => (int)cube.gameObject.transform.position.y + 1).ToArray();
    }
}
