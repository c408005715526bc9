/*
 * Declares a component with no members that also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelSerializationManager : MonoBehaviour
{
}
