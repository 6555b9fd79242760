using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using Newtonsoft.Json.Linq;
using SignalsTest;
using Xunit;

public class SignalsTestTests
{
    static readonly StandInServer server = StandInServer.Instance;

    static List<KlineCandleStickResponse> Candles(int count) =>
        Enumerable.Range(0, count).Select(i => new KlineCandleStickResponse { Open = 100, Close = 100, High = 101, Low = 99 }).ToList();

    [Fact]
    public void StartWatch_loads_the_candles_keeps_the_last_current_appends_a_new_one_and_raises_PriceUpdated()
    {
        var file = Path.Combine(server.Data, "ETHUSDT_15m.csv");
        var rows = File.ReadAllLines(Path.Combine(server.Data, "BTCUSDT_15m.csv")).ToList();
        File.WriteAllLines(file, rows);
        var prices = new List<decimal>();
        var watch = new CoinWatch { pair = "ETHUSDT", interval = KlineInterval.FifteenMinutes };
        watch.PriceUpdated += (sender, data) => { lock (prices) prices.Add(data.BestAskPrice); };

        watch.StartWatch();

        Assert.True(StandInServer.Eventually(() => watch.candles?.Count == rows.Count - 1));
        Assert.True(StandInServer.Eventually(() => { lock (prices) return prices.Contains(watch.candles[watch.candles.Count - 1].Close); }));

        //The current candle changes: it is replaced, not added.
        var last = rows[rows.Count - 1].Split(',');
        rows[rows.Count - 1] = string.Join(",", last[0], last[1], "99999.99", last[3], "99999.99", last[5]);
        File.WriteAllLines(file, rows);
        Assert.True(StandInServer.Eventually(() => watch.candles[watch.candles.Count - 1].Close == 99999.99m));
        Assert.Equal(rows.Count - 1, watch.candles.Count);

        //A new candle is appended.
        var next = DateTime.Parse(last[0]).ToUniversalTime().AddMinutes(15);
        File.AppendAllText(file, $"{next:yyyy-MM-ddTHH:mm:ssZ},99999.99,100010.00,99990.00,100005.50,12.5\n");
        Assert.True(StandInServer.Eventually(() => watch.candles.Count == rows.Count));
        Assert.Equal(next, watch.candles[watch.candles.Count - 1].OpenTime);
        Assert.Equal(100005.50m, watch.candles[watch.candles.Count - 1].Close);
    }

    [Fact]
    public void Generate_reports_the_moving_averages_MACD_ATR_and_AvgDiff_as_json()
    {
        int[] periods = { 7, 12, 25 };

        var json = JObject.Parse(TAReport.Generate(Candles(130), 129, periods, periods).toJson());

        Assert.Equal(new[] { "SMA7", "SMA12", "SMA25", "EMA7", "EMA12", "EMA25", "MACD", "ATR", "EMACD", "AvgDiff" }, json.Properties().Select(p => p.Name));
        Assert.Equal(100m, (decimal)json["EMA25"]);
        Assert.Equal(0m, (decimal)json["MACD"]);
        Assert.Equal(2m, (decimal)json["ATR"]);
        Assert.Equal(0m, (decimal)json["AvgDiff"]);
    }

    [Fact]
    public async Task SendMessage_reaches_the_bot_api_with_BOT_KEY()
    {
        Environment.SetEnvironmentVariable("BOT_KEY", "/bot1:test");

        await Messenger.instance.SendMessage("watching ETHUSDT", "@signals");

        Assert.NotNull(server.WaitFor("sendMessage @signals watching ETHUSDT"));
    }

    [Fact]
    public void Indicators_rules()
    {
        var candles = Candles(20);
        Assert.Equal("Too few values to calculate SMA!", Assert.Throws<Exception>(() => Indicators.getSMA(candles, 19, 21)).Message);
        Assert.Equal(0m, Indicators.getATR(candles, 19, 19, new decimal[19]));

        var signals = new decimal[6];
        Assert.True(Indicators.didMACDLineCrossSignalLine(new[] { 5m, 4m, 3m, 2m, 1m, 0.05m }, signals, 5));
        Assert.False(Indicators.didMACDLineCrossSignalLine(new[] { 5m, 5m, 5m, 5m, 5m, 5m }, signals, 5));
    }

    [Fact]
    public void GetMinutesForInterval_gives_the_listed_intervals_and_0_for_others()
    {
        Assert.Equal(15, Utils.GetMinutesForInterval(KlineInterval.FifteenMinutes));
        Assert.Equal(0, Utils.GetMinutesForInterval(KlineInterval.OneMinute));
    }
}
