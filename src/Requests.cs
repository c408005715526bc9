/*
 * Request bodies that KalkuliloServer serializes to JSON. Each extends KalkuliloRequestBase, so
 * each carries the device identifier, and field names become the JSON keys.
 */
using System;

/// <summary>
/// Parent Class for all Kalkulilo requests
/// </summary>
[Serializable]
public class KalkuliloRequestBase
{
    public string DeviceId;
}

[Serializable]
public class LevelDataRequest : KalkuliloRequestBase
{
    /// <summary>
    /// Measurements already converted to DTOs, sent together with the level's statistics.
    /// </summary>
    public ObstacleMeasurmentDataDTO[] MeasurmentData;
    public LevelStatisticsDTO LevelStatistics;
}
[Serializable]
public class CsvFileRequest : KalkuliloRequestBase
{
    /// <summary>
    /// Holds a CsvFileDataType name saying which kind of CSV the Data string contains.
    /// </summary>
    public string DataType;
    public string Data;
}
[Serializable]
public class GameProfilesRequest : KalkuliloRequestBase
{
    public GameProfileDTO[] Data;
}

[Serializable]
public class UserInfoRequest : KalkuliloRequestBase
{
    public UserInfoDTO UserInfo;
}
[Serializable]
public class StatisticsChartRequest : KalkuliloRequestBase
{
    public long UserProfileId;
    public string ChartType;
    public float ChartWidth;
    public float ChartHeight;
}
[Serializable]
public class AvailableChartsRequest : KalkuliloRequestBase
{
    public long UserProfileId;
    public float ChartWidth;
    public float ChartHeight;
}
