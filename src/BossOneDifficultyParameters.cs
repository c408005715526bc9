/*
 * Groups three timing values into a serializable struct, so they can be edited inline in the Unity
 * inspector.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
[System.Serializable]
public struct BossOneDifficultyParameters
{
    public float PositionChangeTime;

    public float ShootWaitDelay;

    public float PositionChangeDelay;
}
