/*
 * Loads one CSV of translated records per language from Resources, using the device language when
 * the configuration lists it and the default otherwise. Each data row becomes a LocalizedRecord
 * with an optional configured font and size. GetText serves records by id, and Lookup finds a text
 * in any language file and returns the record with the same id in the selected language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;
    public LocalizationConfiguration Configuration;

    /// <summary>
    /// Position in this list serves as the record id for GetText and for the remap in Lookup, so
    /// file rows must run from id 0 without gaps.
    /// </summary>
    List<LocalizedRecord> _allRecords;
    string _selectedLanguage;

    private void Awake()
    {
        // A duplicate destroys itself and returns before loading anything, so the first instance
        // keeps its records.
        if(instance == null)
        {
            instance = this;
        }
        else if(instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Configuration = LocalizationConfiguration.instance;


        var deviceLanguage = Application.systemLanguage;
        // The first configured entry matching the device language wins; otherwise DefaultLanguage
        // is used as the file postfix.
        for (int i = 0; i < Configuration.Languages.Count(); i++)
        {
            if (deviceLanguage.Equals(Configuration.Languages[i].Language))
            {
                SetLanguage(Configuration.Languages[i].LanguageFilePostfix);
                return;
            }
        }

        SetLanguage(Configuration.DefaultLanguage);
    }

    public LocalizedRecord GetText(int localizationId)
    {
        // Out-of-range ids give null, which callers that read Text straight away turn into an
        // exception.
        if (localizationId < 0 || localizationId >= _allRecords.Count)
            return null;

        return _allRecords.ElementAt(localizationId);
    }

    public LocalizedRecord Lookup(string text, string language)
    {
        LocalizedRecord record = null;
        if (_selectedLanguage.Equals(language) == false)
        {
            // The other language's file is parsed again on each call; the first row with exactly
            // equal text supplies an id, e.g. a match with id 2 there returns _allRecords[2].
            var recordsInForeignLanguage = ReadAllFromFile(GetFilePath(language));
            for (int i = 0; i < recordsInForeignLanguage.Count; ++i)
            {
                if (recordsInForeignLanguage[i].Text.Equals(text))
                {
                    record = recordsInForeignLanguage[i];
                    break;
                }
            }

            // remap 
            return record != null ? _allRecords[record.Id] : null;
        }
        else
        {
            for (int i = 0; i < _allRecords.Count; i++)
            {
                if (_allRecords[i].Text.Equals(text))
                {
                    record = _allRecords[i];
                    break;
                }
            }

            return record;
        }
    }

    public void SetLanguage(string language)
    {
        _selectedLanguage = language;
        _allRecords = ReadAllFromFile(GetFilePath(_selectedLanguage));
    }

    string GetFilePath(string language)
    {
        // Example: "en" gives "Localization/Localization_en", loaded from a Resources folder.
        return $"Localization/Localization_{language}";
    }
    List<LocalizedRecord> ReadAllFromFile(string path)
    {
        var textAsset = Resources.Load(path) as TextAsset;
        if (textAsset == null)
            throw new Exception("Unvalid localization file path");

        var lines = CSVReader.LoadFromString(textAsset.text);
        var allRecords = new List<LocalizedRecord>();

        // Row 0 is the header and is skipped.
        for (int i = 1; i < lines.Count; i++)
        {
            allRecords.Add(GetSingleRecord(lines[i]));
        }

        return allRecords;
    }

    LocalizedRecord GetSingleRecord(List<string> values)
    {
        // Columns used: 0 id, 4 font name, 5 size, 6 text.
        var fontName = values[4];
        Font font = null;

        if (string.IsNullOrEmpty(fontName) == false)
        {
            for (int i = 0; i < Configuration.Fonts.Length; i++)
            {
                // Case-insensitive; without a break the last matching font wins, and an unknown
                // non-empty name throws below.
                if (Configuration.Fonts[i].name.ToLower() == fontName.ToLower())
                {
                    font = Configuration.Fonts[i];
                }
            }

            if (font == null)
                throw new Exception("Error getting localized text. Bad font name used");
        }


        // An empty font or size yields null and -1, which LocalizedText treats as keeping the
        // label's own values.
        return new LocalizedRecord()
        {
            Id = int.Parse(values[0]),
            Font = font,                                                        //default font
            FontSize = string.IsNullOrEmpty(values[5]) ? -1 : int.Parse(values[5]),       //default size
            Text = values[6],
        };
    }
    /// <summary>
    /// Splits on delim only outside double quotes, keeping the quotes: a,"b,c",d with "," gives a,
    /// "b,c", d. An empty last item is dropped, and an unclosed quote runs to the end.
    /// </summary>
    public static IEnumerable<string> QuotedSplit(string s, string delim)
    {
        var ss = new System.Text.StringBuilder(s.Length);

        for (int i = 0; i < s.Length; )
        {
            if (s[i] == delim[0] && ReadNext(s, i, delim.Length).SequenceEqual(delim))
            {
                var item = ss.ToString();
                yield return item;
                i += delim.Length;
                ss.Clear();
            }
            else if (s[i] == '\"')
            {
                ss.Append(s[i++]);
                while (i < s.Length && s[i] != '"')
					ss.Append(s[i++]);
                if (i < s.Length) {
                    ss.Append(s[i++]);
				}
            }
            else
                ss.Append(s[i++]);
        }
        if (ss.Length > 0)
            yield return ss.ToString();
    }

    static IEnumerable<Char> ReadNext(string str, int currentPosition, int count)
    {
        for (var i = 0; i < count; i++)
        {
            if (currentPosition + i >= str.Length)
                yield break;

            yield return str[currentPosition + i];
        }

    }
}
