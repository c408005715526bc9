/// <summary>
/// Two modes; InOrder is 0 and so the value of unset fields.
/// </summary>
public enum MultiplePrefabsMode
{
    InOrder,
    Random
}
