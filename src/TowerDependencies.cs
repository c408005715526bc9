/*
 * Plain holder for a tower generation point and for clone and destruction coordinates.
 */
using UnityEngine;

public class TowerDependencies
{
    public Vector3 TowerGenerationPoint { get; set; }
    public float TowerClonePoint { get; set; }
    public float TowerDestructionPoint { get; set; }
}
