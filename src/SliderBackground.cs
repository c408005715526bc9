/*
 * Narrows the slider's touch area to a tenth of its width while the background is pressed, and
 * restores the full width on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SliderBackground : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public InputSlider inputSlider;

    public void OnPointerDown(PointerEventData eventData)
    {
        inputSlider.ScaleXSliderRT(0.1f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        inputSlider.ScaleXSliderRT(1f);
    }
}
