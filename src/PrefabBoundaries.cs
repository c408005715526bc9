/*
 * Stores horizontal bounds from PrefabEditor.GetPrefabBounds in world space and relative to the
 * object's x, e.g. LeftBound 3 at x 5 gives -2.
 */
using UnityEngine;

public class PrefabBoundaries : MonoBehaviour
{
    public float LeftBound;
    public float RightBound;
    public float LeftBoundRelative;
    public float RightBoundRelative;

    public void CalculateBounds()
    {
        var bound = PrefabEditor.GetPrefabBounds(gameObject);
        LeftBound = bound.LeftBound;
        RightBound = bound.RightBound;

        LeftBoundRelative = LeftBound - transform.position.x;
        RightBoundRelative = RightBound - transform.position.x;
    }
} 
