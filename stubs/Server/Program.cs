// Stand-in for the game's statistics servers: the PUT routes under /api/kalkulilo/ (and /free/api/kalkulilo/ for the free
// build's server), answered from what each device sent.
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
        // The free build has its own server: its requests come under /free (its configuration's address), kept apart.
        var free = new Store();
        foreach (var (route, store) in new[] { ("/api/kalkulilo/", new Store()), ("/free/api/kalkulilo/", free) })
        {
            Put<UserInfoRequest>(app, store, route + "postUserInfo", r => { store.Device(r.DeviceId).UserInfo = r.UserInfo; return new { }; });
            Put<GameProfilesRequest>(app, store, route + "postUpdateProfiles", r =>
            {
                foreach (var p in r.Data ?? new GameProfileDTO[0]) store.Device(r.DeviceId).Profiles[p.UserProfileId] = p;
                return new { };
            });
            Put<LevelDataRequest>(app, store, route + "postLevelDataJson", r =>
            {
                var device = store.Device(r.DeviceId);
                if (r.LevelStatistics != null) device.Data(r.LevelStatistics.profileId).Levels.Add(r.LevelStatistics);
                foreach (var m in r.MeasurmentData ?? new ObstacleMeasurmentDataDTO[0]) device.Data(m.profileId).Measurments.Add(m);
                return new { };
            });
            Put<CsvFileRequest>(app, store, route + "postMeasurmentCsv", r => store.AddCsv(store.Device(r.DeviceId), r.DataType, r.Data) ? new { } : null);
            Put<StatisticsChartRequest>(app, store, route + "getStatisticsChart", r =>
                Store.Chart(store.Device(r.DeviceId).Data(r.UserProfileId), r.ChartType, r.ChartWidth, r.ChartHeight));
            Put<AvailableChartsRequest>(app, store, route + "getAvailableCharts", r =>
            {
                var data = store.Device(r.DeviceId).Data(r.UserProfileId);
                return new AvailableChartsResponse
                {
                    AvailableCharts = Store.ChartNames.Select(n => new AvailableChartDTO { ChartName = n, IsAvailable = Store.Figures(data, n) != null }).ToArray(),
                    DefaultChart = Store.Chart(data, "General", r.ChartWidth, r.ChartHeight)
                };
            });
            // What the device did in the free build, asked by the other builds.
            Put<KalkuliloRequestBase>(app, free, route + "getCheckUserPlayedLiveFree", r =>
                new SimpleResponse<bool> { Result = free.Device(r.DeviceId).Stored.Values.Any(d => d.Levels.Count > 0 || d.Measurments.Count > 0) });
            Put<KalkuliloRequestBase>(app, free, route + "getUserProgressFree", r =>
                new SimpleResponse<UserProgressDTO> { Result = Store.Progress(free.Device(r.DeviceId)) });
        }
        return app;
    }

    // Maps a PUT route: 400 for a body it can't read (or an answer of null), else 200 with the answer as JSON.
    static void Put<T>(WebApplication app, Store store, string route, Func<T, object> answer) where T : class =>
        app.MapPut(route, async (HttpContext context) =>
        {
            T body = null;
            try { body = await JsonSerializer.DeserializeAsync<T>(context.Request.Body, Json); } catch (JsonException) { }
            object result = null;
            if (body != null) lock (store) result = answer(body);
            return result == null ? Results.BadRequest() : Results.Json(result, Json);
        });
}
