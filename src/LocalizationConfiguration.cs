/*
 * ScriptableObject that holds localization settings and loads one localized text record from a CSV
 * TextAsset in Resources. LoadSingleRecord picks a row by position, and GetSingleRecord turns that
 * row's columns into a LocalizedRecord, resolving the font against the Fonts array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "LocalizationConfiguration", menuName = "Configuration/Localization", order = 1)]
public class LocalizationConfiguration : Configuration
{
    [Header("Debug")]
    public bool ShowDebug;

    public string DebugLanguage;

    public Font[] Fonts;

    public LanguageStruct[] Languages;

    [Space(5)]
    [Header("Configuration")]
    public string LocalizationFilePrefix = "Localization_";
    [SerializeField]
    private string _defaultLanguage = "eng";
    public string DefaultLanguage { get { return _defaultLanguage; } }

    public static LocalizationConfiguration instance
    {
        get { return Configuration.Load<LocalizationConfiguration>(); }
    }

    /// <summary>
    /// Reads the file for DebugLanguage. Row 0 is a header, so localizationId n maps to row n + 1
    /// by position, not by the Id column: id 0 returns row 1. An id past the last row returns null.
    /// </summary>
    public LocalizedRecord LoadSingleRecord(int localizationId)
    {
        var asset = Resources.Load(GetFilePath(DebugLanguage)) as TextAsset;
        if (asset == null)
        {
            throw new Exception("Unvalid localization file path");
        }

        var loadedRecords = CSVReader.LoadFromString(asset.text);

        for (int i = 1; i < loadedRecords.Count; i++)
        {
            if (i - 1 == localizationId)
            {
                return GetSingleRecord(loadedRecords[i]);
            }
        }

        return null;
    }

    string GetFilePath(string language)
    {
        return "Localization/Localization_" + language;
    }

    /// <summary>
    /// Uses column 0 as Id, 4 as font name, 5 as size and 6 as text. Font names match
    /// case-insensitively and the last match wins. An empty name gives no font, and an unknown name
    /// throws. An empty size becomes -1, and a non-numeric Id or size throws from int.Parse.
    /// </summary>
    LocalizedRecord GetSingleRecord(List<string> values)
    {
        var loadedFontName = values[4];
        Font font = null;

        if (!string.IsNullOrEmpty(loadedFontName))
        {
            for (int x = 0; x < Fonts.Length; x++)
            {
                if (Fonts[x].name.ToLower() == loadedFontName.ToLower())
                {
                    font = Fonts[x];
                }
            }

            if (font == null)
            {
                throw new Exception("Error getting localized text. Bad font name used");
            }
        }

        return new LocalizedRecord
        {
            Id = int.Parse(values[0]),
            Font = font,
            FontSize = (!string.IsNullOrEmpty(values[5])) ? int.Parse(values[5]) : -1,
            Text = values[6]
        };
    }

    /// <summary>
    /// Pairs a system language with the postfix of its localization file.
    /// </summary>
    [Serializable]
    public struct LanguageStruct
    {
        public SystemLanguage Language;
        public string LanguageFilePostfix;
    }
}
