/*
 * Steering panel where pressing previews a spot, dragging moves the frame and the number highlight
 * continuously, and releasing commits an integer position 1..9. Positions come from the pointer's
 * local x as a fraction of the panel width. A press shrinks the panel by 32 on each side and sets
 * a lock that blocks further presses until a release restores the full size and clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputTapAndSwipePanel : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    RectTransform inputRT;

    /// <summary>
    /// Holds the last computed fraction, which DashboardController.GetSliderPercentage reads.
    /// </summary>
    float percentage;
    bool steeringLocked = false;

    public void Awake()
    {
        inputRT = GetComponent<RectTransform>();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PitchSoundManager.instance.StopAudioSource();

        if (DashboardController.instance.canMove)
        {
            // The full size is restored before converting the pointer, so the release is measured
            // against the full width.
            SetRect(inputRT, 0, 0, 0, 0);
            int position = 1;

            Vector2 localMousePosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(inputRT, eventData.position, null, out localMousePosition);

            percentage = GetPercentageOnRT(localMousePosition.x, inputRT.rect.width);

            // Lerp clamps to 0..1, and flooring 1..10 gives nine equal bands, e.g. 0.55 gives 5.95
            // and so 5. A fraction of 1 gives 10, which is clamped to 9.
            float exactPosition = Mathf.Lerp(1, 10, percentage);
            position = Mathf.Clamp(Mathf.FloorToInt(exactPosition), 1, 9);

            AboveNumberPanel.instance.SetAboveNumberPanel(position);
            DashboardController.instance.verticalMovementHandlerController.SetFramePosition(position, true);
            OnNewPositionSelected(position);
            // The lock is cleared only when canMove holds at release.
            steeringLocked = false;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (DashboardController.instance.canMove)
        {
            Vector2 localMousePosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(inputRT, eventData.position, null, out localMousePosition);

            percentage = GetPercentageOnRT(localMousePosition.x, inputRT.rect.width);
            DashboardController.instance.verticalMovementHandlerController.SetFramePosition(percentage, false);
            PitchSoundManager.instance.ChangePitch(GetSliderPercentage());
            AboveNumberPanel.instance.SetAboveNumberPanel(percentage);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (DashboardController.instance.canMove)
        {
            if (steeringLocked)
            {
                return;
            }

            SetRect(inputRT, 32, 0, 32, 0);
            steeringLocked = true;

            Vector2 localMousePosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(inputRT, eventData.position, null, out localMousePosition);

            percentage = GetPercentageOnRT(localMousePosition.x, inputRT.rect.width);
            // Slides the frame to the pressed spot over 0.1 s.
            DashboardController.instance.verticalMovementHandlerController.AnimateFramePosition(percentage, 0.1f);
        }
    }

    public void SetRect(RectTransform trs, float left, float top, float right, float bottom)
    {
        trs.offsetMin = new Vector2(left, bottom);
        trs.offsetMax = new Vector2(-right, -top);
    }

    public float GetPercentageOnRT(float localX, float rtWidth)
    {
        // Local x is measured from the pivot, so with a centred pivot, x 150 in a 600-wide rect
        // gives 0.75.
        return (localX / rtWidth) + 0.5f;
    }

    private void OnNewPositionSelected(int position)
    {
        DashboardController.instance.verticalMovementHandlerController.SetFramePosition(position, false);
        DashboardController.instance.SetStandardPlayerPosition(position);
    }

    internal float GetSliderPercentage()
    {
        return percentage;
    }

    internal void SetPosition(int position)
    {
        // Moves only the frame and leaves the stored fraction unchanged.
        position = Mathf.Clamp(position, 1, 9);
        DashboardController.instance.verticalMovementHandlerController.SetFramePosition(position, false);
    }
}
