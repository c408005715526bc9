/*
 * Serializable trio of a rocket delay, a count and a minion delay.
 */
using UnityEngine;

[System.Serializable]
public struct BossTwoifficultyParameters2
{
    public float RocketShootDelay;

    public int HiddenNumbers;

    public float MinionSpawnDelay;
}
