/*
 * Forwards a press on one tap button to its panel, along with the position set on that button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputTap : MonoBehaviour
{
    public InputTapPanel inputTapPanel;
    public int position;

    public void OnPointerDown()
    {
        inputTapPanel.OnNewPositionSelected(position);
    }

    public void OnPointerUp()
    {

    }
}
