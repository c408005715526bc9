/*
 * Serializable bundle of tuning values that differ per aspect ratio: a vertical frame offset, a
 * camera size, a prefab, a cocpit position and four match values held to 0–1 by Range attributes.
 */
using UnityEngine;

[System.Serializable]
public class AspectRatioSetting
{ // values changed for different aspect ratios
    public float equationFrameOffsetY;
    public float cameraSize = 6;
    public GameObject inpactPrefab;
    public Vector3 cocpitPosition = new Vector3(0.1f, -5.55f, 57.69f);
    [Range(0f, 1f)]
    public float sliderCSmatchValue = 1;
    [Range(0f, 1f)]
    public float storyCSmatchValue = 1;
    [Range(0f, 1f)]
    public float HUD_CSmatchValue = 1;
    [Range(0f, 1f)]
    public float Finish_CSmatchValue = 1;
}
