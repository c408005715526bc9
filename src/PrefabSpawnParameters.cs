/*
 * Serializable record of a prefab's index, horizontal bounds and asset path.
 */
using System;

[Serializable]
public class PrefabSpawnParameters
{
    public int Index;
    public float LeftBound;
    public float RightBound;
    public string AssetPath;
}
