/*
 * Serializable value type holding LeftBound and RightBound, both defaulting to 0.
 */
using System;

[Serializable]
public struct PrefabBounds
{
    public float LeftBound;
    public float RightBound;
}
