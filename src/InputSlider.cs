/*
 * Provides a draggable handle over a nine-slot bar that turns horizontal drags into a player
 * position. The layout is computed on the second Update, after the parent RectTransform has its
 * size. During a drag the handle follows the pointer, clamped to the bar, and updates the frame
 * and the pitch; in discrete mode it also reports a continuous fraction. On drag end it either
 * snaps to one of nine slots and reports an integer 1..9, or it reports the fraction. The Tests
 * fields feed ChangeTouchSize, which resizes the touch area and sets the snap-help options.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputSlider : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler
{
    public RectTransform parentRT;
    RectTransform sliderHandleGraphicRT;
    RectTransform sliderRT;
    float minX, maxX, suwakXsize;
    /// <summary>
    /// Counts frames, so the layout is built on the second Update and never again.
    /// </summary>
    int isSet;
    /// <summary>
    /// Holds nine slot x positions from left to right, with snapDistance being the gap between
    /// neighbouring slots.
    /// </summary>
    float[] snapPositions;
    float snapDistance;
    Vector2 startPos;

    [HideInInspector] public bool isDragInProgress = false;

    public int currentStandardPosition;
    public float currentDiscretePosition;
    public int currentTapPosition;

    [Header("Settings")]
    public bool SnapToNumber;
    public bool SnapToTouchPoint;
    public bool ScaleRaycastTarget;

    public float touchSizeHeight = 3, touchSizeWidth = 3;

    [Header("Tests")]
    public UnityEngine.UI.Slider height;
    public UnityEngine.UI.Slider width;
    public UnityEngine.UI.Toggle SnapWithHelpWithMove1Tgl;
    public UnityEngine.UI.Toggle SnapWithHelpTgl;
    public bool SnapWithHelp = true;
    public bool SnapWithHelpAlways;
    public UnityEngine.UI.Slider snapPercentageSlider;
    public float snapPercentage = 0.4f;

    public void ChangeTouchSize()
    {
        touchSizeHeight = height.value;
        touchSizeWidth = width.value;

        SnapWithHelp = SnapWithHelpTgl.isOn;
        SnapWithHelpAlways = SnapWithHelpWithMove1Tgl.isOn;

        snapPercentage = snapPercentageSlider.value;

        // Both touch dimensions are multiples of the bar's height.
        sliderRT.sizeDelta = new Vector2(parentRT.sizeDelta.y * touchSizeWidth, parentRT.sizeDelta.y * touchSizeHeight);
    }

    void Awake()
    {
        sliderRT = GetComponent<RectTransform>();
        sliderHandleGraphicRT = transform.GetChild(0).GetComponent<RectTransform>();
    }

    public void ScaleXSliderRT(float scaleX)
    {
        sliderRT.sizeDelta = new Vector2(scaleX * parentRT.sizeDelta.y * touchSizeWidth, parentRT.sizeDelta.y * touchSizeHeight);
    }

    void Update()
    {
        if (isSet < 2)
        {
            if (isSet == 1)
            {
                SetDragAndDropProperties();
            }

            isSet++;
        }
    }

    void SetDragAndDropProperties()
    {
        // Example for a parent width of 900: suwakXsize is 100, minX is -400 and maxX is 400.
        // snapPositions are -400, -300, up to 400, and snapDistance is 100.
        sliderRT.sizeDelta = new Vector2(parentRT.sizeDelta.x / 3, parentRT.sizeDelta.x / 3);
        suwakXsize = parentRT.sizeDelta.x / 9;
        sliderHandleGraphicRT.sizeDelta = new Vector2(parentRT.sizeDelta.x / 9, parentRT.sizeDelta.y);

        minX = parentRT.sizeDelta.x / -2 + suwakXsize / 2;
        maxX = parentRT.sizeDelta.x / 2 - suwakXsize / 2;

        snapPositions = new float[9];

        for (int i = 0; i < 9; i++)
        {
            // Lerping to maxX + suwakXsize over i/9 spaces the slots one suwakXsize apart and
            // lands exactly on maxX at i = 8.
            snapPositions[i] = Mathf.Lerp(minX, maxX + suwakXsize, i / 9f);
        }

        snapDistance = snapPositions[1] - snapPositions[0];
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (DashboardController.instance.canMove)
        {
            isDragInProgress = true;
            // The start position supplies y for later moves and the drag direction that snap help
            // uses.
            startPos = sliderRT.anchoredPosition;

            if (SnapToTouchPoint)
            {
                // Jumps the handle under the touch x, then clamps it to the bar.
                sliderRT.position = new Vector2(eventData.position.x, sliderRT.position.y);
                float newPos = Mathf.Clamp(sliderRT.anchoredPosition.x, minX, maxX);
                sliderRT.anchoredPosition = new Vector2(newPos, startPos.y);
            }

            Messenger.Broadcast(Message.SliderOnBeginDrag);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (DashboardController.instance.canMove)
        {
            sliderRT.position = new Vector2(eventData.position.x, sliderRT.position.y);
            sliderRT.anchoredPosition = new Vector2(Mathf.Clamp(sliderRT.anchoredPosition.x, minX, maxX), startPos.y);

            SetVisualSliderFrame();
            PitchSoundManager.instance.ChangePitch(GetSliderPercentage());

            if (DashboardController.instance.movementType == Enums.PlayerMovementType.discrete)
            {
                DashboardController.instance.SetDiscretePlayerPosition(GetSliderPercentage());
            }

            Messenger.Broadcast(Message.SliderOnDrag);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        PitchSoundManager.instance.StopAudioSource();

        if (SnapToNumber)
        {
            // FindNearestPositionX still compares against the previous drag-end fraction, which is
            // updated only on the next line, so this order matters.
            int nearestIndex = FindNearestPositionX(sliderRT);
            currentDiscretePosition = GetSliderPercentage();

            sliderRT.anchoredPosition = new Vector2(snapPositions[nearestIndex], startPos.y);
            currentStandardPosition = nearestIndex + 1;
            SetPosition(currentStandardPosition);
            DashboardController.instance.SetStandardPlayerPosition(currentStandardPosition);

            if (ScaleRaycastTarget)
            {
                // The end slots get a touch area about 5/9 as wide as the others.
                if(nearestIndex == 0 || nearestIndex == 8)
                {
                    sliderRT.sizeDelta = new Vector2(parentRT.sizeDelta.y * 0.5555556f * touchSizeWidth, parentRT.sizeDelta.y * touchSizeHeight);
                }
                else
                {
                    sliderRT.sizeDelta = new Vector2(parentRT.sizeDelta.y * touchSizeWidth, parentRT.sizeDelta.y * touchSizeHeight);
                }
            }
            else
            {
                sliderRT.sizeDelta = new Vector2(parentRT.sizeDelta.y * touchSizeWidth, parentRT.sizeDelta.y * touchSizeHeight);
            }
        }
        else
        {
            currentDiscretePosition = GetSliderPercentage();
            DashboardController.instance.SetDiscretePlayerPosition(currentDiscretePosition);
        }

        isDragInProgress = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // to simulate 'move across buttons while pressed' behavior
        if (eventData.eligibleForClick && DashboardController.instance.canMove)
        {
            // Makes this object the drag target when a pressed pointer slides in, so a drag starts
            // without a new press.
            eventData.pointerDrag = gameObject;
            ExecuteEvents.Execute<IBeginDragHandler>(gameObject, eventData, ExecuteEvents.beginDragHandler);
        }
    }

    internal void SetPercentage(float percentage)
    {
        // Inverse of GetSliderPercentage, e.g. 0.75 with a range of -400..400 gives x 200.
        float newX = (percentage - 0.5f) * (maxX - minX);
        sliderRT.anchoredPosition = new Vector2(newX, startPos.y);

        SetVisualSliderFrame();
    }

    internal void SetPosition(int position)
    {
        // Out-of-range input is clamped. snapPositions exists only after the layout has run.
        position = Mathf.Clamp(position, 1, 9);
        sliderRT.anchoredPosition = new Vector2(snapPositions[position - 1], startPos.y);
        SetVisualSliderFrame();
    }

    void SetVisualSliderFrame()
    {
        DashboardController.instance.verticalMovementHandlerController.SetFramePosition(GetSliderPercentage(), false);
    }

    public float GetSliderPercentage()
    {
        float suwakWidth = maxX - minX;
        // The centre x 0 gives 0.5, minX -400 gives 0 and maxX 400 gives 1.
        return sliderRT.anchoredPosition.x / suwakWidth + 0.5f;
    }

    int FindNearestPositionX(RectTransform suwakRT)
    {
        float xPos = suwakRT.anchoredPosition.x;
        int neareastNumber = 0;
        float distances = Mathf.Abs(xPos - snapPositions[0]);

        if (SnapWithHelp)
        {
            // przes is the distance from the last drag-end fraction in steps of 0.125, one slot's
            // share of the range, rounded to an integer.
            float przes = (Mathf.RoundToInt(Mathf.Abs(currentDiscretePosition - GetSliderPercentage()) / 0.125f));

            // For moves under about two slots, or on every move with SnapWithHelpAlways, x is
            // pushed in the drag direction by snapPercentage of a slot. E.g. 0.4 × 100 = 40, so
            // ending at -260 while moving right is judged at -220 and snaps to -200 instead of
            // -300.
            if (przes < 2 || SnapWithHelpAlways)
            {
                if (startPos.x > xPos)
                {
                    xPos -= snapPercentage * snapDistance;
                }
                else
                {
                    xPos += snapPercentage * snapDistance;
                }

                Debug.Log("x: " + suwakRT.anchoredPosition.x + "  suwakRTxPos: " + xPos + "  przes: " + przes);
            }
        }

        for (int i = 0; i < 9; i++)
        {
            float currentDistance = Mathf.Abs(xPos - snapPositions[i]);

            // The strict comparison keeps the lower index when two slots are equally close.
            if (currentDistance < distances)
            {
                distances = currentDistance;
                neareastNumber = i;
            }
        }

        return neareastNumber;
    }
}
