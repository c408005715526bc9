/*
 * Applies a localized record, looked up by id through LocalizationManager.instance, to a UI Text
 * label: it sets the text and overrides font size and font only when the record supplies them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.InterfaceScripts;

public static class LocalizationExtensions
{
    public static void Localize(this Text text, int localizationId)
    {
        var localizedRecord = LocalizationManager.instance.GetText(localizationId);

        // With no record the label keeps its current text, size and font.
        if (localizedRecord != null)
        {
            text.text = localizedRecord.Text;
            // A size of 0 or less counts as unset, so the label's own size stays.
            if (localizedRecord.FontSize > 0)
            {
                text.fontSize = localizedRecord.FontSize;
            }
            if (localizedRecord.Font != null)
            {
                text.font = localizedRecord.Font;
            }
        }
    }
}
