/*
 * Serializable data carriers that flatten in-game records into JSON-friendly shapes. Dictionaries
 * become index-aligned key and value arrays, dates become file-time longs and enums become their
 * names. Level statistics can also be written out as one comma-separated line. The DTO
 * constructors copy from runtime objects, and KalkuliloServer wraps the results in request classes
 * before serializing them. LevelStatisticsDTO is used both in the level-data request and in the
 * daily statistics CSV.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;

[Serializable]
public class AvailableChartDTO
{
    public string ChartName;
    public bool IsAvailable;
}


/// <summary>
/// Stores a dictionary as two index-aligned arrays, because JsonUtility cannot serialize Dictionary
/// types; Keys[i] pairs with Values[i].
/// </summary>
[Serializable]
public class DictionaryDTO<K, V>
{
    public K[] Keys;
    public V[] Values;

    public DictionaryDTO(System.Collections.Generic.Dictionary<K, V> dictionary)
    {
        // Dictionary enumerates Keys and Values in the same order, so the two arrays stay aligned;
        // a null dictionary throws here.
        Keys = dictionary.Keys.ToArray();
        Values = dictionary.Values.ToArray();
    }

    public System.Collections.Generic.Dictionary<K, V> ToDictionary()
    {
        System.Collections.Generic.Dictionary<K, V> dictionary = new System.Collections.Generic.Dictionary<K, V>();
        // Rebuilds the pairs by index. A duplicate or null key makes Add throw, a Values array
        // shorter than Keys throws IndexOutOfRangeException, and extra values are ignored.
        for (int i = 0; i < Keys.Length; i++)
        {
            dictionary.Add(Keys[i], Values[i]);
        }
        return dictionary;
    }
}


/// <summary>
/// Closes the generic type over string keys and string values.
/// </summary>
[Serializable]
public class DictionaryStringsDTO : DictionaryDTO<string, string>
{
    public DictionaryStringsDTO(System.Collections.Generic.Dictionary<string, string> dictionary) : base(dictionary)
    {
    }
}

/// <summary>
/// Client Information
/// Transferable data from Unity to Server
/// </summary>
[Serializable]
public struct GameProfileDTO
{
    public long UserProfileId;
    public long DOB;
    public string Gender;

    /// <summary>
    /// Copies a runtime profile into the form sent to the server in GameProfilesRequest.
    /// </summary>
    public GameProfileDTO(Profil original)
    {
        UserProfileId = original.profilId;
        // The birth date is built at midnight with unspecified kind, which ToFileTimeUtc takes as
        // UTC without conversion. It is stored as 100-nanosecond ticks since 1601, and an
        // impossible year, month and day combination throws.
        DOB = new System.DateTime(original.year, original.month, original.day).ToFileTimeUtc();
        // The enum is sent as its member name, not its numeric value.
        Gender = original.gender.ToString();
    }
}

[Serializable]
public class LevelStatisticsDTO
{
    public string appVersion;
    public long levelStartTime;
    public int profileId;

    public int worldId;
    public int levelId;

    public int specialCoinsGot;
    public int normalCoinsGot;
    public bool levelFinished;
    public int lifesLost;
    public string lifesLostOnObstacles;

    public int additionOperationsCorrectSolved;
    public int substractionOperationsCorrectSolved;

    public float averageFrameRate;
    public string controlType;

    /// <summary>
    /// Builds one row in a fixed column order that differs from field order, with the two operation
    /// counters last, after controlType. Nothing is quoted, so string fields must not contain
    /// commas.
    /// </summary>
    public string GetCSVLine()
    {
        char delimiter = ',';
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(appVersion);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(levelStartTime);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(profileId);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(worldId);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(levelId);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(specialCoinsGot);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(normalCoinsGot);
        stringBuilder.Append(delimiter);
        // A bool is appended as True or False.
        stringBuilder.Append(levelFinished);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(lifesLost);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(lifesLostOnObstacles);
        stringBuilder.Append(delimiter);
        // Invariant culture keeps the decimal separator a dot, so a comma-decimal locale cannot
        // split the frame rate into two columns; 59.5 stays 59.5.
        stringBuilder.Append(averageFrameRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
        stringBuilder.Append(delimiter);
        stringBuilder.Append(controlType);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(additionOperationsCorrectSolved);
        stringBuilder.Append(delimiter);
        stringBuilder.Append(substractionOperationsCorrectSolved);

        return stringBuilder.ToString();
    }
}


/// <summary>
/// Flat copy of one obstacle measurement, in which timestamps become file-time longs and enum
/// fields become their names.
/// </summary>
[Serializable]
public struct ObstacleMeasurmentDataDTO
{
    public string appVersion;
    public long levelStartTime;
    public int profileId;

    public int worldId;
    public int levelId;

    public int obstacleId;
    public int sessionId;
    public int numberCubeValue;
    public string PanelType;

    public int visibleNumbers;
    public string powerUpType;

    public int firstHeight;
    public int heightCorrection;

    public long numberCubeVisibleTime; //DataTime
    public double responseTimeDown;
    public double responseTimeUp;
    public double responseTimeMove;
    public double responseTimeCorrectAnswer;
    public bool correctAnswer;
    public double timePlayed;
    public float gameSpeed;

    public string controlType;

    public ObstacleMeasurmentDataDTO(ObstacleMeasurmentData original)
    {
        profileId = original.profileId;
        appVersion = original.appVersion;
        // A default DateTime (year 1) maps to 0, because ToFileTimeUtc throws for dates before
        // 1601. A set value with local kind, such as one from DateTime.Now, is converted to UTC
        // first.
        levelStartTime = original.levelStartTime == default(System.DateTime) ? 0 : original.levelStartTime.ToFileTimeUtc();
        worldId = original.worldId;
        levelId = original.levelId;
        obstacleId = original.obstacleId;
        sessionId = original.sessionId;
        numberCubeValue = original.numberCubeValue;
        PanelType = original.PanelType.ToString();
        visibleNumbers = original.visibleNumbers;
        powerUpType = original.powerUpType.ToString();
        firstHeight = original.firstHeight;
        heightCorrection = original.heightCorrection;
        // Uses the same rule as the level start time: an unset time becomes 0.
        numberCubeVisibleTime = original.numberCubeVisibleTime == default(System.DateTime) ? 0 : original.numberCubeVisibleTime.ToFileTimeUtc();
        responseTimeDown = original.responseTimeDown;
        responseTimeUp = original.responseTimeUp;
        responseTimeMove = original.responseTimeMove;
        responseTimeCorrectAnswer = original.responseTimeCorrectAnswer;
        correctAnswer = original.correctAnswer;
        timePlayed = original.timePlayed;
        gameSpeed = original.gameSpeed;
        controlType = original.controlType.ToString();
    }
}

/// <summary>
/// Device details sent inside a UserInfoRequest.
/// </summary>
[Serializable]
public class UserInfoDTO
{
    public string DeviceModel;
    public string OperatingSystem;
    public int ProcessorCount;
    public int ProcessorFrequency;
    public int SystemMemory;
    public string SystemLanguage;
}


/// <summary>
/// Wraps the per-level progress array in a class, because JsonUtility cannot handle a bare array at
/// the top level.
/// </summary>
[Serializable]
public class UserProgressDTO
{
    public LevelProgressDTO[] Progress;
}
[Serializable]
public class LevelProgressDTO
{
    public int LevelNumber;
    public int SpecialCoinsCollected;
    public bool GotStar;
}
