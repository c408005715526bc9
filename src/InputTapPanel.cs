/*
 * Reports a tapped position by moving the vertical frame to it and broadcasting it as the standard
 * player position, logging each call.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputTapPanel : MonoBehaviour
{
    public void OnNewPositionSelected(int position)
    {
        Debug.Log("InputTapPanel: OnNewPositionSelected " + position);
        DashboardController.instance.verticalMovementHandlerController.SetFramePosition(position, false);
        DashboardController.instance.SetStandardPlayerPosition(position);
    }
}
