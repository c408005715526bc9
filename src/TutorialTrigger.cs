/*
 * Calls Trigger on the first TutorialController found when a Player-tagged object enters.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(Tag.Player))
        {
            FindObjectOfType<TutorialController>().Trigger();
        }
    }
}
