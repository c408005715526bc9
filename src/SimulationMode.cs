/// <summary>
/// Two modes; SinglePrefab is 0 and so the default when unset.
/// </summary>
public enum SimulationMode
{
    SinglePrefab,
    MultiplePrefabs
}
