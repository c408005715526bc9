/// <summary>
/// One of three editor actions: inserting, editing or removing.
/// </summary>
public enum EditorMode
{
    Insert,
    Edit,
    Remove
}
