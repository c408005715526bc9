/*
 * Builds HTTP requests for the game's server without sending them. Each public method fills a
 * request object stamped with the device's unique identifier and serializes it with JsonUtility.
 * GetUnityRequest then aims the JSON at the base address from GetServerURL plus a fixed endpoint
 * path. Callers must send the returned UnityWebRequest themselves, as MeasurmentManager does
 * inside a coroutine, and read any reply from its buffered download handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class KalkuliloServer
{
    private const string ServerURL_DEV = "http://203.0.113.10:82";
    private const string ServerURL_PREMIUM = "http://203.0.113.10:83";
    private const string ServerURL_FREE = "http://203.0.113.10:81";
    private const string ServerURL_INSTYTUTION = "http://203.0.113.10:80";

    private const string PostLevelDataURL = "/api/kalkulilo/postLevelDataJson";
    private const string PostFilesUrl = "/api/kalkulilo/postMeasurmentCsv";
    private const string PostProfilesUrl = "/api/kalkulilo/postUpdateProfiles";
    private const string PostUserInfoURL = "/api/kalkulilo/postUserInfo";

    private const string GetStatisticsChartURL = "/api/kalkulilo/getStatisticsChart";
    private const string GetAvailableChartsURL = "/api/kalkulilo/getAvailableCharts";

    private const string GetCheckUserPlayedLiveFreeURL = "/api/kalkulilo/getCheckUserPlayedLiveFree";
    private const string GetUserProgressURL = "/api/kalkulilo/getUserProgressFree";

    /// <summary>
    /// Chooses the base address in priority order: a non-empty configured serverURL, then the
    /// institution market, then build type Developer, Free or Premium, with the premium address as
    /// fallback. An institution build with an empty serverURL, for example, gets the institution
    /// address whatever its build type.
    /// </summary>
    public static string GetServerURL()
    {
        if (!string.IsNullOrEmpty(BuildManager.instance.configuration.serverURL))
        {
            return BuildManager.instance.configuration.serverURL;
        }
        else if (BuildManager.instance.configuration.marketDestynation == Enums.MarketDestynation.instytution)
        {
            return ServerURL_INSTYTUTION;
        }
        else if (BuildManager.instance.configuration.buildType == Enums.BuildType.Developer)
        {
            return ServerURL_DEV;
        }
        else if (BuildManager.instance.configuration.buildType == Enums.BuildType.Free)
        {
            return ServerURL_FREE;
        }
        else if (BuildManager.instance.configuration.buildType == Enums.BuildType.Premium)
        {
            return ServerURL_PREMIUM;
        }

        return ServerURL_PREMIUM;
    }



    /// <summary>
    /// Sends the gathered obstacle measurements and the level statistics together in one body.
    /// </summary>
    public static UnityWebRequest GetPostLevelDataRequest(List<ObstacleMeasurmentData> measurmentData, LevelStatisticsDTO levelStatistics)
    {
        string bodyJson = JsonUtility.ToJson(GetLevelDataRequest(measurmentData, levelStatistics));

        return GetUnityRequest(bodyJson, PostLevelDataURL);

    }
    /// <summary>
    /// dataType names the kind of CSV content; MeasurmentManager passes the name of a
    /// CsvFileDataType value.
    /// </summary>
    public static UnityWebRequest GetPostDataFileRequest(string fileData, string dataType)
    {
        string bodyJson = JsonUtility.ToJson(GetDataFileRequest(fileData, dataType));

        return GetUnityRequest(bodyJson, PostFilesUrl);

    }
    /// <summary>
    /// Profiles are converted with GameProfileDTO, so an invalid birth date throws here before any
    /// request exists.
    /// </summary>
    public static UnityWebRequest GetPostProfilesRequest(List<Profil> data)
    {
        string bodyJson = JsonUtility.ToJson(GetProfilesRequest(data));

        return GetUnityRequest(bodyJson, PostProfilesUrl);

    }
    public static UnityWebRequest GetPostUserInfoRequest(UserInfoDTO userInfo)
    {
        string bodyJson = JsonUtility.ToJson(GetUserInfoRequest(userInfo));

        return GetUnityRequest(bodyJson, PostUserInfoURL);

    }

    public static UnityWebRequest GetGetStatisticsChartRequest(long userProfileId, string chartType, float chartWidth, float chartHeight)
    {
        string bodyJson = JsonUtility.ToJson(GetStatisticsChartRequest(userProfileId, chartType, chartWidth, chartHeight));

        return GetUnityRequest(bodyJson, GetStatisticsChartURL);
    }

    public static UnityWebRequest GetGetAvailableChartsRequest(long userProfileId, float chartWidth, float chartHeight)
    {
        string bodyJson = JsonUtility.ToJson(GetAvailableChartsRequest(userProfileId, chartWidth, chartHeight));

        return GetUnityRequest(bodyJson, GetAvailableChartsURL);
    }

    /// <summary>
    /// This method and GetUserProgressFree send a body holding only the device identifier.
    /// </summary>
    public static UnityWebRequest GetCheckUserPlayedLiveFree()
    {
        string bodyJson = JsonUtility.ToJson(GetRequestBase());

        return GetUnityRequest(bodyJson, GetCheckUserPlayedLiveFreeURL);
    }

    public static UnityWebRequest GetUserProgressFree()
    {
        string bodyJson = JsonUtility.ToJson(GetRequestBase());

        return GetUnityRequest(bodyJson, GetUserProgressURL);
    }




    /// <summary>
    /// Every builder ends here. The body is UTF-8 JSON sent with PUT, even for endpoints named get,
    /// and the reply is buffered in memory. Chunked transfer is off, so the body goes in one piece.
    /// GetServerURL is read on each call, so a configuration change applies to the next request.
    /// </summary>
    private static UnityWebRequest GetUnityRequest(string bodyJson, string requestURL)
    {
        var request = new UnityWebRequest(GetServerURL() + requestURL);
        byte[] bytes = Encoding.UTF8.GetBytes(bodyJson);
        request.uploadHandler = new UploadHandlerRaw(bytes);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.method = UnityWebRequest.kHttpVerbPUT;
        request.SetRequestHeader("Content-Type", "application/json");
        request.chunkedTransfer = false;

        return request;
    }

    /// <summary>
    /// Base body for endpoints that need nothing beyond the device identifier.
    /// </summary>
    private static KalkuliloRequestBase GetRequestBase()
    {
        return new KalkuliloRequestBase
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier
        };
    }


    /// <summary>
    /// Converts each measurement to its DTO; a null list throws, and an empty list yields an empty
    /// array.
    /// </summary>
    private static LevelDataRequest GetLevelDataRequest(List<ObstacleMeasurmentData> measurmentData, LevelStatisticsDTO levelStatistics)
    {
        return new LevelDataRequest
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            MeasurmentData = measurmentData.Select(d => new ObstacleMeasurmentDataDTO(d)).ToArray(),
            LevelStatistics = levelStatistics
        };
    }
    private static CsvFileRequest GetDataFileRequest(string fileData, string dataType)
    {
        return new CsvFileRequest
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            Data = fileData,
            DataType = dataType
        };
    }
    private static GameProfilesRequest GetProfilesRequest(List<Profil> data)
    {
        return new GameProfilesRequest
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            Data = data.Select(d => new GameProfileDTO(d)).ToArray()
        };
    }
    private static UserInfoRequest GetUserInfoRequest(UserInfoDTO userInfo)
    {
        return new UserInfoRequest
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            UserInfo = userInfo
        };
    }

    private static StatisticsChartRequest GetStatisticsChartRequest(long userProfileId, string chartType, float chartWidth, float chartHeight)
    {
        return new StatisticsChartRequest
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            UserProfileId = userProfileId,
            ChartType = chartType,
            ChartWidth = chartWidth,
            ChartHeight = chartHeight
        };
    }
    private static AvailableChartsRequest GetAvailableChartsRequest(long userProfileId, float chartWidth, float chartHeight)
    {
        return new AvailableChartsRequest
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            UserProfileId = userProfileId,
            ChartWidth = chartWidth,
            ChartHeight = chartHeight
        };
    }
}
