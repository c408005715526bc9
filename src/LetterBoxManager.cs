/*
 * Sizes black bars around the screen to fit the current aspect ratio, and for ratios near 2:1
 * switches every AspectRatioFitter to height-controlled and every CanvasScaler to match height.
 * One instance is kept in the static instance field; later copies destroy themselves in Awake.
 * Start applies both the scaler settings and the bars, while a scene load reapplies only the
 * scaler settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class LetterBoxManager : MonoBehaviour
{
    /// <summary>
    /// Each pair is {top and bottom bar height, left and right bar width}; only one of the two is
    /// ever nonzero.
    /// </summary>
    static readonly float[] aspectLetterboxes_16_10 = new float[] { 40f, 0f };
    static readonly float[] aspectLetterboxes_5_3 = new float[] { 25, 0 };
    static readonly float[] aspectLetterboxes_3_2 = new float[] { 67, 0 };
    static readonly float[] aspectLetterboxes_4_3 = new float[] { 120, 0 };
    static readonly float[] aspectLetterboxes_16_8 = new float[] { 0f, 80f };
    static readonly float[] aspectLetterboxes_16_8_s8 = new float[] { 0f, 100f };

    public static LetterBoxManager  instance;

    [Tooltip("Order: Top, Right, Bottom, Left")]
    public RectTransform[] LetterBoxes;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            // A duplicate manager removes its whole GameObject, so that object should hold nothing
            // else that must survive.
            Destroy(gameObject);
            return;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        SetCanvasScalersFor_16_8();
        SetLetterBox();
    }

    private void OnLevelWasLoaded()
    {
        SetCanvasScalersFor_16_8();
    }

    private void SetCanvasScalersFor_16_8()
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        // With the relative tolerance of NearlyEqual, 0.05 accepts ratios from about 1.81 to 2.21,
        // which leaves out 16:9 at about 1.78.
        if (Extensions.NearlyEqual(aspectRatio, 2f, 0.05f))
        {
            var aspectScalers = FindObjectsOfType<AspectRatioFitter>();
            foreach(var ar in aspectScalers)
            {
                ar.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
            }

            var scalers = FindObjectsOfType<CanvasScaler>();
            foreach(var sc in scalers)
            {
                sc.matchWidthOrHeight = 1f;
            }
        }
    }

    public void SetLetterBox()
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        float height = 0;
        float width = 0;

        // This must come before the 2:1 test, because 2.05 against 2 gives 0.05 / 4.05 ≈ 0.012,
        // which also passes the 0.02 tolerance below.
        if (Extensions.NearlyEqual(aspectRatio, 2.05f, 0.005f)) // 16:8 s8 1440x702
        {
            height = aspectLetterboxes_16_8_s8[0];
            width = aspectLetterboxes_16_8_s8[1];
        }
        else if (Extensions.NearlyEqual(aspectRatio, 2f, 0.02f)) //og 16:8 f8 1920x960
        {
            height = aspectLetterboxes_16_8[0];
            width = aspectLetterboxes_16_8[1];
        }
        else if (aspectRatio >= 1.7) //16:9
        {

        }
        else if(Extensions.NearlyEqual(aspectRatio, 1.6f, 0.01f)) //16:10
        {
            height = aspectLetterboxes_16_10[0];
            width = aspectLetterboxes_16_10[1];
        }
        else if(aspectRatio > 1.6) // 5:3
        {
            height = aspectLetterboxes_5_3[0];
            width = aspectLetterboxes_5_3[1];
        }
        else if (aspectRatio >= 1.5) //3:2
        {
            height = aspectLetterboxes_3_2[0];
            width = aspectLetterboxes_3_2[1];
        }
        else // 4:3
        {
            height = aspectLetterboxes_4_3[0];
            width = aspectLetterboxes_4_3[1];
        }

        // Indices follow the Top, Right, Bottom, Left order from the tooltip; each bar is set to
        // the full size and moved by half of it, e.g. the 16:10 height 40 gives top and bottom
        // bars 40 tall at offsets -20 and 20.
        if (height > 0)
        {
            LetterBoxes[0].anchoredPosition = new Vector2(LetterBoxes[0].anchoredPosition.x, -height / 2);
            LetterBoxes[0].sizeDelta = new Vector2(LetterBoxes[0].sizeDelta.x, height);
            LetterBoxes[2].anchoredPosition = new Vector2(LetterBoxes[2].anchoredPosition.x, height / 2);
            LetterBoxes[2].sizeDelta = new Vector2(LetterBoxes[2].sizeDelta.x, height);
        }
        if (width > 0)
        {
            LetterBoxes[1].anchoredPosition = new Vector2(-width / 2, LetterBoxes[1].anchoredPosition.y);
            LetterBoxes[1].sizeDelta = new Vector2(width , LetterBoxes[1].sizeDelta.y);
            LetterBoxes[3].anchoredPosition = new Vector2(width / 2, LetterBoxes[3].anchoredPosition.y);
            LetterBoxes[3].sizeDelta = new Vector2(width , LetterBoxes[3].sizeDelta.y);
        }
    }

   
}
