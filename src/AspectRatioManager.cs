/*
 * Adapts the camera and UI layout to the screen's proportions. Awake keeps a single instance,
 * sorts the width-to-height ratio into one of four presets and places the cockpit from it. Start
 * then resolves the camera and canvas scalers and applies the rest of the chosen preset, including
 * the player's impact prefab. The preset stays in current_ARS, which SetFinishParameters reads
 * later to change the GUI scaler match value.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioManager : MonoBehaviour
{
    public enum ScreenRatio
    {
        FullHD,
        IphoneX,
        Ipad,
        _16_10
    }

    public static AspectRatioManager instance;

    public ScreenRatio currentScreenRatio;

    Camera mainCamera;
    public Transform cocpit;

    public RectTransform equationFrame;
    public RectTransform equationPanel;

    public CanvasScaler sliderCanvasScaler;


    public CanvasScaler StoryboardCanvasScaler;
    public CanvasScaler GUICanvasScaler;

    public AspectRatioSetting current_ARS;
    [Header("16:9")]
    public AspectRatioSetting fullHd_ARS;

    [Header("16:10")]
    public AspectRatioSetting _16_10;

    [Header("IphoneX")]
    public AspectRatioSetting iphoneX_ARS;

    [Header("Ipad")]
    public AspectRatioSetting ipad_ARS;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        FindCurrentARS();

        cocpit.localPosition = current_ARS.cocpitPosition;
    }

    private void Start()
    {
        FindComponents();

        SetProperties(current_ARS);

        PlayerController.instance.ImpactExplostion = current_ARS.inpactPrefab;
    }

    /// <summary>
    /// The checks run in order, so the ranges are: up to 1.5 is Ipad, 2 and above is IphoneX, above
    /// 1.5 and below 1.7 is 16:10, and 1.7 up to 2 is FullHD. For example 1920x1080 gives about
    /// 1.78 and FullHD, 1280x800 gives 1.6 and 16:10, and 1024x768 gives 1.33 and Ipad.
    /// </summary>
    private void FindCurrentARS()
    {
		int height = Screen.height;
		int width = Screen.width;//get screen width



		// The cast to float comes first because integer division would drop the fraction.
		float ratio = (float)width / height;

        Debug.Log("AspectRatioManager.Ratio: " + ratio);
        if (ratio <= 1.5f)
        {
            currentScreenRatio = ScreenRatio.Ipad;

            current_ARS = ipad_ARS;
        }
        else if (ratio >= 2f)
        {
            currentScreenRatio = ScreenRatio.IphoneX;

            current_ARS = iphoneX_ARS;
        }
        else if (ratio < 1.7f)
        {
            currentScreenRatio = ScreenRatio._16_10;
            current_ARS = _16_10;
        }
        else {//ration 16:9

            currentScreenRatio = ScreenRatio.FullHD;
            current_ARS = fullHd_ARS;
        }
    }

    private void FindComponents()
    {
        mainCamera = Camera.main;



        // An inspector value wins. Otherwise the scaler is taken from the first
        // DashboardController found, and an error is logged if it is still unset.
        if (sliderCanvasScaler == null)
        {
            sliderCanvasScaler = FindObjectOfType<DashboardController>().sliderCanvasScaler;
        }

        if (sliderCanvasScaler == null)
        {
            Debug.LogError("GUI->SliderCanvasScaler not set!");
        }

        if (GUICanvasScaler == null)
        {
            GUICanvasScaler = GUISoundManager.instance.GetComponent<CanvasScaler>();
        }
        if (GUICanvasScaler == null)
        {
            Debug.LogError("GUI->GUICanvasScaler not set!");
        }

    }

    internal void SetFinishParameters()
    {
        GUICanvasScaler.matchWidthOrHeight = current_ARS.Finish_CSmatchValue;
    }

    private void SetProperties(AspectRatioSetting ars)
    {
        mainCamera.orthographicSize = ars.cameraSize;

        cocpit.localPosition = ars.cocpitPosition;

        // The offset is added to the current anchored position rather than assigned, so each call
        // shifts the frame and panel further. Start calls this once.
        equationFrame.anchoredPosition += Vector2.up * ars.equationFrameOffsetY;
        equationPanel.anchoredPosition += Vector2.up * ars.equationFrameOffsetY;

        sliderCanvasScaler.matchWidthOrHeight = ars.sliderCSmatchValue;

        if (StoryboardCanvasScaler != null)
        {
            StoryboardCanvasScaler.matchWidthOrHeight = ars.storyCSmatchValue;
        }
        GUICanvasScaler.matchWidthOrHeight = ars.HUD_CSmatchValue;
    }
}
