/*
 * Starts a dolly zoom with the inspector-set parameters when an object tagged Player enters.
 */
using UnityEngine;

public class DollyZoomTrigger : MonoBehaviour
{
    [SerializeField]
    public DollyZoomParams dollyZoomParams;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(Tag.Player))
        {
            PlanManager.instance.StartDollyZoom(dollyZoomParams);
        }
    }
}
