/*
 * Shows a live distance readout during endless runs and hides itself in every other level type.
 * OnPrepareLevel finds the child Text and applies the localized font. Update then rewrites the
 * text every frame from EndlessManager's distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndlessDistancePanel : LevelComponent
{
    //
    // Private properties
    //

    private Text _distanceText;
    private Transform _levelPrefab;

    // Unity messages, basic initialization

    protected override void OnPrepareLevel()
    {
        // Passing true includes inactive children, so the text is found even while it is hidden.
        _distanceText = GetComponentInChildren<Text>(true);
        _distanceText.font = LocalizationManager.instance.GetText(LocalizationMap.Endless_Distance).Font;

        if (LevelManager.instance.LevelType == Enums.LevelType.Endless)
        {
            _distanceText.gameObject.SetActive(true);
        }
        else
        {
            _distanceText.gameObject.SetActive(false);
            // Deactivating the whole object also stops Update from running.
            gameObject.SetActive(false);
        }

        _levelPrefab = GameObject.FindGameObjectWithTag(Tag.LevelBasePrefab).transform;
    }

    private void Update()
    {
        _distanceText.text = GetText(EndlessManager.instance.GetDistance());
    }

    private string GetText(float distance)
    {
        // The "0" format rounds the distance to whole metres.
        return LocalizedString.Get(LocalizationMap.Endless_Distance) + " " + distance.ToString("0") + " m";
    }
}
