/*
 * Picks the main camera's orthographic size from the screen's width-to-height ratio when the menu
 * starts, using one inspector value per aspect class.
 */
using UnityEngine;

public class MenuAspectRatioManager : MonoBehaviour
{   
    private Camera mainCamera;

    [Range(3f, 9f)]
    public float fullHD_size = 5f;
    [Range(3f, 9f)]
    public float _16_10_size = 5f;
    [Range(3f, 9f)]
    public float iPad_size = 5f;
    [Range(3f, 9f)]
    public float iPhoneX_size = 5f;

    void Awake()
    {
        mainCamera = GetComponent<Camera>();
    }

    // Use this for initialization
    void Start()
    {
        int height = Screen.height;
        int width = Screen.width;
        float ratio = width / (float)height;
        Debug.Log("AspectRatioManager.Ratio: " + ratio);
        // The checks run in order. For example, 2048x1536 gives 1.33 and uses iPad, 2436x1125
        // gives 2.17 and uses iPhoneX, 1280x800 gives 1.6 and uses 16:10, and 1920x1080 gives 1.78
        // and uses fullHD.
        if (ratio <= 1.5)
            mainCamera.orthographicSize = iPad_size;
        else if (ratio >= 2)
            mainCamera.orthographicSize = iPhoneX_size;
        else if (ratio < 1.7)
            mainCamera.orthographicSize = _16_10_size;
        else mainCamera.orthographicSize = fullHD_size;
    }
}
