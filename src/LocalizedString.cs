/*
 * Serializable wrapper around a localization id that reads the selected language's text on demand,
 * also through implicit string conversion; an unknown id throws because GetText returns null.
 */
using System;

[Serializable]
public class LocalizedString
{
    public int LocalizationId;

    public LocalizedString(int localizationId)
    {
        LocalizationId = localizationId;
    }

    public string GetText()
    {
        return LocalizationManager.instance.GetText(LocalizationId).Text;
    }
    public static string Get(int localizationId)
    {
        return LocalizationManager.instance.GetText(localizationId).Text;
    }

    public static implicit operator string(LocalizedString s)
    {
        return s.GetText();
    }
}
