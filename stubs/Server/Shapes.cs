// Stand-in for the game's statistics server: the request and response shapes, field names as the game sends and reads them.
namespace ServerStandIn
{
    class KalkuliloRequestBase { public string DeviceId; }
    class LevelDataRequest : KalkuliloRequestBase { public ObstacleMeasurmentDataDTO[] MeasurmentData; public LevelStatisticsDTO LevelStatistics; }
    class CsvFileRequest : KalkuliloRequestBase { public string DataType; public string Data; }
    class GameProfilesRequest : KalkuliloRequestBase { public GameProfileDTO[] Data; }
    class UserInfoRequest : KalkuliloRequestBase { public UserInfoDTO UserInfo; }
    class StatisticsChartRequest : KalkuliloRequestBase { public long UserProfileId; public string ChartType; public float ChartWidth; public float ChartHeight; }
    class AvailableChartsRequest : KalkuliloRequestBase { public long UserProfileId; public float ChartWidth; public float ChartHeight; }

    class GameProfileDTO { public long UserProfileId; public long DOB; public string Gender; }
    class UserInfoDTO
    {
        public string DeviceModel; public string OperatingSystem; public int ProcessorCount;
        public int ProcessorFrequency; public int SystemMemory; public string SystemLanguage;
    }

    class LevelStatisticsDTO
    {
        public string appVersion; public long levelStartTime; public int profileId;
        public int worldId; public int levelId;
        public int specialCoinsGot; public int normalCoinsGot; public bool levelFinished;
        public int lifesLost; public string lifesLostOnObstacles;
        public int additionOperationsCorrectSolved; public int substractionOperationsCorrectSolved;
        public float averageFrameRate; public string controlType;
    }

    class ObstacleMeasurmentDataDTO
    {
        public string appVersion; public long levelStartTime; public int profileId;
        public int worldId; public int levelId;
        public int obstacleId; public int sessionId; public int numberCubeValue; public string PanelType;
        public int visibleNumbers; public string powerUpType;
        public int firstHeight; public int heightCorrection;
        public long numberCubeVisibleTime;
        public double responseTimeDown; public double responseTimeUp; public double responseTimeMove; public double responseTimeCorrectAnswer;
        public bool correctAnswer; public double timePlayed; public float gameSpeed;
        public string controlType;
    }

    enum ResponseCode { Ok, NotEnoughData }
    class SimpleResponse<T> { public T Result; }
    class DictionaryStringsDTO { public string[] Keys; public string[] Values; }
    class AvailableChartDTO { public string ChartName; public bool IsAvailable; }
    class StatisticChartResponse
    {
        public ResponseCode ChartResponseCode; public string Chart; public string ChartName; public string ChartTitle;
        public DictionaryStringsDTO AdditionalData;
    }
    class AvailableChartsResponse { public AvailableChartDTO[] AvailableCharts; public StatisticChartResponse DefaultChart; }
    class UserProgressDTO { public LevelProgressDTO[] Progress; }
    class LevelProgressDTO { public int LevelNumber; public int SpecialCoinsCollected; public bool GotStar; }
}
