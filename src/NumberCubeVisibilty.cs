/*
 * Starts obstacle statistics when this object's renderer becomes visible to a camera;
 * SetObstacleMeasurment must be called before that happens.
 */
using UnityEngine;

public class NumberCubeVisibilty : MonoBehaviour {
    ObstacleMeasurment obstacleMeasurment;
    internal void SetObstacleMeasurment(ObstacleMeasurment _obstacleMeasurment) {
        obstacleMeasurment = _obstacleMeasurment;
    }
    private void OnBecameVisible() {
        obstacleMeasurment.StartObstacleStats();
    }
}
