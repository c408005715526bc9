/*
 * Spawned by ObstacleMeasurment under the number cube; when a Player-tagged object enters, it
 * starts that obstacle's statistics.
 */
using UnityEngine;

public class NumberCubeMeasurmentTrigger : MonoBehaviour
{
    
    ObstacleMeasurment obstacleMeasurment;
    internal void SetObstacleMeasurment(ObstacleMeasurment _obstacleMeasurment)
    {
        obstacleMeasurment = _obstacleMeasurment;
    }
    void StartObstacle()
    {
        obstacleMeasurment.StartObstacleStats();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        switch (other.gameObject.tag)
        {
            case Tag.Player:
                DoTrigger();
                break;
        }
    }

    /// <summary>
    /// Destroying itself makes the start happen only once per trigger.
    /// </summary>
    void DoTrigger()
    {
        StartObstacle();
        Destroy(gameObject);
    }

}
