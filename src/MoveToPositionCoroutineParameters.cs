/// <summary>
/// Target position index plus an optional time, null when unset.
/// </summary>
public struct MoveToPositionCoroutineParameters
{
	public int Position { get; set; }
	public float? OverridePositionChangeTime { get; set; }
}
