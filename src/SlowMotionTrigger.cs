/*
 * Passes SlowMotionTime and 0.5 to the first LevelTimeManager's SlowMotionInTime when a
 * Player-tagged object enters.
 */
using UnityEngine;

public class SlowMotionTrigger : MonoBehaviour
{
    [SerializeField] 
    public float SlowMotionTime;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(Tag.Player))
        {
            FindObjectOfType<LevelTimeManager>().SlowMotionInTime(SlowMotionTime, 0.5f);
        }
    }
}
