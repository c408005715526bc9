/*
 * Activates the first BossTwoExposure found, including inactive ones, when any collider enters.
 */
using System.Linq;
using UnityEngine;

public class BossTwoExposureTrigger : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D other)
    {
        Extensions.FindObjectsOfTypeIncludingInactive<BossTwoExposure>().First().gameObject.SetActive(true);
    }

}
