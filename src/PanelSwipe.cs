/*
 * Reads the primary mouse button as a horizontal swipe or a click and raises one of three
 * UnityEvents on release. A press that starts inside the left or right margin is ignored until it
 * is released. While the button is held, the static dragInProgress flag turns true once the
 * pointer moves more than 5 pixels between frames.
 */
using UnityEngine;
using UnityEngine.Events;

public class PanelSwipe : MonoBehaviour
{

    public UnityEvent LeftEvent;
    public UnityEvent RightEvent;
    public UnityEvent ClickEvent;
    public static bool dragInProgress = false;

    [Range(0.0f, 0.5f)]
    public float xLeftMarginPercent = 0;

    [Range(0.0f, 0.5f)]
    public float xRightMarginPercent = 0;

    public bool cancelTouch = false;

    Vector2 startPos;
    Vector2 lastPos;

    public void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            float x = Input.mousePosition.x;

            // Margins are fractions of screen width. With 0.1 on a 1000 px screen, presses with x
            // below 100 or above 900 are cancelled.
            if (x < xLeftMarginPercent * Screen.width || x > Screen.width - xRightMarginPercent * Screen.width)
            {
                cancelTouch = true;
                return;
            }
            startPos = Input.mousePosition;
            lastPos = Input.mousePosition;
        }

        if (Input.GetMouseButton(0) && !cancelTouch)
        {
            if (Vector2.Distance(Input.mousePosition, lastPos) > 5)
            {
                dragInProgress = true;
            }
            lastPos = Input.mousePosition;
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (cancelTouch)
            {
                cancelTouch = false;
                return;
            }

            dragInProgress = false;

            // A move of more than 20 px to the right raises LeftEvent, and more than 20 px to the
            // left raises RightEvent. Anything within ±20 px counts as a click.
            if (Input.mousePosition.x - startPos.x > 20)
            {
                LeftEvent.Invoke();
            }
            else if (Input.mousePosition.x - startPos.x < -20)
            {
                RightEvent.Invoke();
            }
            else
            {
                ClickEvent.Invoke();
            }

        }
    }

}
