// Stand-in for the game's statistics server: what it keeps per device and profile, and the figures, charts and progress it computes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace ServerStandIn
{
    class ProfileData
    {
        public List<LevelStatisticsDTO> Levels = new List<LevelStatisticsDTO>();
        public List<ObstacleMeasurmentDataDTO> Measurments = new List<ObstacleMeasurmentDataDTO>();
    }

    class Device
    {
        public UserInfoDTO UserInfo;
        public Dictionary<long, GameProfileDTO> Profiles = new Dictionary<long, GameProfileDTO>();
        public Dictionary<long, ProfileData> Stored = new Dictionary<long, ProfileData>();

        public ProfileData Data(long profileId)
        {
            if (!Stored.TryGetValue(profileId, out var data)) Stored[profileId] = data = new ProfileData();
            return data;
        }
    }

    class Store
    {
        public static readonly string[] ChartNames = { "General", "Counting", "NumberLine", "Addition", "Subtraction" };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();

        public Device Device(string deviceId)
        {
            deviceId = deviceId ?? "";
            if (!devices.TryGetValue(deviceId, out var device)) devices[deviceId] = device = new Device();
            return device;
        }

        // CSV text with a header line first: LevelStatisticsDTO.GetCSVLine or ObstacleMeasurmentData.GetCSVLine rows.
        public bool AddCsv(Device device, string dataType, string text)
        {
            if (dataType != "LevelStatistics" && dataType != "Measurment") return false;
            foreach (var line in (text ?? "").Split('\n').Skip(1).Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0))
            {
                var c = line.Split(',');
                if (dataType == "LevelStatistics" && c.Length >= 14)
                    device.Data(Int(c[2])).Levels.Add(new LevelStatisticsDTO
                    {
                        appVersion = c[0], levelStartTime = (long)Num(c[1]), profileId = Int(c[2]), worldId = Int(c[3]), levelId = Int(c[4]),
                        specialCoinsGot = Int(c[5]), normalCoinsGot = Int(c[6]), levelFinished = Bool(c[7]), lifesLost = Int(c[8]),
                        lifesLostOnObstacles = c[9], averageFrameRate = (float)Num(c[10]), controlType = c[11],
                        additionOperationsCorrectSolved = Int(c[12]), substractionOperationsCorrectSolved = Int(c[13])
                    });
                else if (dataType == "Measurment" && c.Length >= 21)
                    device.Data(Int(c[18])).Measurments.Add(new ObstacleMeasurmentDataDTO
                    {
                        appVersion = c[0], levelStartTime = (long)Num(c[1]), worldId = Int(c[2]), levelId = Int(c[3]), obstacleId = Int(c[4]),
                        sessionId = Int(c[5]), PanelType = c[6], visibleNumbers = Int(c[7]), powerUpType = c[8], numberCubeValue = Int(c[9]),
                        firstHeight = Int(c[10]), heightCorrection = Int(c[11]), responseTimeDown = Num(c[12]), responseTimeUp = Num(c[13]),
                        responseTimeMove = Num(c[14]), responseTimeCorrectAnswer = Num(c[15]), correctAnswer = Bool(c[16]),
                        timePlayed = Num(c[17]), profileId = Int(c[18]), gameSpeed = (float)Num(c[19]), controlType = c[20]
                    });
            }
            return true;
        }

        static double Num(string s) => double.TryParse(s, NumberStyles.Float, Inv, out var v) ? v : 0;
        static int Int(string s) => (int)Num(s);
        static bool Bool(string s) => bool.TryParse(s, out var v) && v;

        // The figures of a chart, or null when the profile lacks the data the chart needs (then the chart is not available).
        public static Dictionary<string, string> Figures(ProfileData d, string chart)
        {
            var levels = d.Levels;
            int additions = levels.Sum(l => l.additionOperationsCorrectSolved), subtractions = levels.Sum(l => l.substractionOperationsCorrectSolved);
            switch (chart)
            {
                case "General":
                    if (levels.Count == 0) return null;
                    var time = TimeSpan.FromSeconds(d.Measurments.Select(m => m.timePlayed).DefaultIfEmpty(0).Max());
                    return new Dictionary<string, string>
                    {
                        { "Collected coins", levels.Sum(l => l.normalCoinsGot).ToString(Inv) }, // the game counts special coins in normalCoinsGot too
                        { "Time on game", (int)time.TotalHours + time.ToString(@"\:mm\:ss", Inv) },
                        { "Levels with stars", levels.Where(l => l.levelFinished).Select(l => (l.worldId, l.levelId)).Distinct().Count().ToString(Inv) },
                        { "Math operation solved", (additions + subtractions).ToString(Inv) }
                    };
                case "Addition":
                    return additions == 0 ? null : new Dictionary<string, string> { { "Number of addition operation solved", additions.ToString(Inv) } };
                case "Subtraction":
                    return subtractions == 0 ? null : new Dictionary<string, string> { { "Number of subtraction operation solved", subtractions.ToString(Inv) } };
                case "Counting":
                case "NumberLine":
                    var panel = chart == "Counting" ? "Images" : "Numeric";
                    var answered = d.Measurments.Where(m => m.PanelType == panel && (m.correctAnswer || m.responseTimeUp >= 0)).ToList();
                    if (answered.Count == 0) return null;
                    var times = answered.Where(m => m.correctAnswer && m.responseTimeCorrectAnswer >= 0).Select(m => m.responseTimeCorrectAnswer).ToList();
                    return new Dictionary<string, string>
                    {
                        { "Correct answer", answered.Count(m => m.correctAnswer) + "/" + answered.Count },
                        { "Best response time", times.Count == 0 ? "-" : Seconds(times.Min()) },
                        { "Baseline response time", times.Count == 0 ? "-" : Seconds(times.Take(5).Average()) }
                    };
            }
            return null;
        }

        static string Seconds(double ms) => (ms / 1000).ToString("0.00", Inv) + " s";

        public static StatisticChartResponse Chart(ProfileData d, string chart, float width, float height)
        {
            var figures = Figures(d, chart);
            if (figures == null) return new StatisticChartResponse { ChartResponseCode = ResponseCode.NotEnoughData, ChartName = chart, ChartTitle = chart };
            return new StatisticChartResponse
            {
                ChartResponseCode = ResponseCode.Ok,
                Chart = Convert.ToBase64String(BlankPng(Size(width), Size(height))),
                ChartName = chart,
                ChartTitle = chart,
                AdditionalData = new DictionaryStringsDTO { Keys = figures.Keys.ToArray(), Values = figures.Values.ToArray() }
            };
        }

        static int Size(float v) => float.IsNaN(v) || v < 1 ? 1 : (int)Math.Ceiling(v);

        // Per finished level of world 0 over all the device's profiles: the most special coins and whether a run lost no life.
        public static UserProgressDTO Progress(Device device) => new UserProgressDTO
        {
            Progress = device.Stored.Values.SelectMany(d => d.Levels).Where(l => l.worldId == 0 && l.levelFinished)
                .GroupBy(l => l.levelId).OrderBy(g => g.Key)
                .Select(g => new LevelProgressDTO { LevelNumber = g.Key, SpecialCoinsCollected = g.Max(l => l.specialCoinsGot), GotStar = g.Any(l => l.lifesLost == 0) })
                .ToArray()
        };

        // A fully transparent RGBA PNG.
        static byte[] BlankPng(int width, int height)
        {
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Fastest, true)) z.Write(new byte[(width * 4 + 1) * height]);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var b = new byte[4];
            BigEndian(b, 0, (uint)data.Length); s.Write(b);
            s.Write(body);
            BigEndian(b, 0, Crc32(body)); s.Write(b);
        }

        static void BigEndian(byte[] d, int i, uint v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
