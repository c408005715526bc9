// Stand-in for the game's statistics server: the PUT routes under /api/kalkulilo/, answered from what each device sent.
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using ServerStandIn;

public static class StatisticsServer
{
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions
    {
        IncludeFields = true,
        PropertyNamingPolicy = null,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
    };

    public static void Main(string[] args) => Build(args, null).Run();

    public static WebApplication Create(string url) => Build(new string[0], url);

    static WebApplication Build(string[] args, string url)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        if (url != null) app.Urls.Add(url);
        var store = new Store();

        Put<UserInfoRequest>(app, store, "postUserInfo", r => { store.Device(r.DeviceId).UserInfo = r.UserInfo; return new { }; });
        Put<GameProfilesRequest>(app, store, "postUpdateProfiles", r =>
        {
            foreach (var p in r.Data ?? new GameProfileDTO[0]) store.Device(r.DeviceId).Profiles[p.UserProfileId] = p;
            return new { };
        });
        Put<LevelDataRequest>(app, store, "postLevelDataJson", r =>
        {
            var device = store.Device(r.DeviceId);
            if (r.LevelStatistics != null) device.Data(r.LevelStatistics.profileId).Levels.Add(r.LevelStatistics);
            foreach (var m in r.MeasurmentData ?? new ObstacleMeasurmentDataDTO[0]) device.Data(m.profileId).Measurments.Add(m);
            return new { };
        });
        Put<CsvFileRequest>(app, store, "postMeasurmentCsv", r => store.AddCsv(store.Device(r.DeviceId), r.DataType, r.Data) ? new { } : null);
        Put<StatisticsChartRequest>(app, store, "getStatisticsChart", r =>
            Store.Chart(store.Device(r.DeviceId).Data(r.UserProfileId), r.ChartType, r.ChartWidth, r.ChartHeight));
        Put<AvailableChartsRequest>(app, store, "getAvailableCharts", r =>
        {
            var data = store.Device(r.DeviceId).Data(r.UserProfileId);
            return new AvailableChartsResponse
            {
                AvailableCharts = Store.ChartNames.Select(n => new AvailableChartDTO { ChartName = n, IsAvailable = Store.Figures(data, n) != null }).ToArray(),
                DefaultChart = Store.Chart(data, "General", r.ChartWidth, r.ChartHeight)
            };
        });
        Put<KalkuliloRequestBase>(app, store, "getCheckUserPlayedLiveFree", r =>
            new SimpleResponse<bool> { Result = store.Device(r.DeviceId).Stored.Values.Any(d => d.Levels.Count > 0 || d.Measurments.Count > 0) });
        Put<KalkuliloRequestBase>(app, store, "getUserProgressFree", r =>
            new SimpleResponse<UserProgressDTO> { Result = Store.Progress(store.Device(r.DeviceId)) });
        return app;
    }

    // Maps a PUT route: 400 for a body it can't read (or an answer of null), else 200 with the answer as JSON.
    static void Put<T>(WebApplication app, Store store, string name, Func<T, object> answer) where T : class =>
        app.MapPut("/api/kalkulilo/" + name, async (HttpContext context) =>
        {
            T body = null;
            try { body = await JsonSerializer.DeserializeAsync<T>(context.Request.Body, Json); } catch (JsonException) { }
            object result = null;
            if (body != null) lock (store) result = answer(body);
            return result == null ? Results.BadRequest() : Results.Json(result, Json);
        });
}
