/*
 * Abstract boss base holding life points and a fight-start entry point.
 */
using UnityEngine;

public abstract class BossController : LevelComponent
{
    public DifficultyDependentInt DifficultyLifePoints;
    public abstract void BeginBossFight();
    public int LifePoints = 10;
}
