/*
 * Static input wrapper: Press is true while the left mouse button is held, and Pause only on the
 * frame the P key goes down.
 */
using UnityEngine;

public static class PlayerInput
{
    private const int LeftMouseButton = 0;

    public static bool Laser
    {
        get
        {
            return false;
        }
    }

    public static bool Press
    {
        get
        {
            return Input.GetMouseButton(LeftMouseButton);
        }
    }

    public static float Horizontal
    {
        get
        {
            return 0f;
        }
    }


    public static bool Pause
    {
        get
        {
            return Input.GetKeyDown(KeyCode.P);
        }
    }
}
