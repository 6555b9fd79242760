using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;
using Newtonsoft.Json.Linq;
using SignalsTest;
using Xunit;

public class SignalsTestTests
{
    /// <summary>
    /// Reading Instance starts the shared server and points the exchange and bot settings at it
    /// before any test body runs.
    /// </summary>
    static readonly StandInServer server = StandInServer.Instance;

    //Closes rising by 1 from 100, each candle 1 above and below its close.
    static List<KlineCandleStickResponse> Candles(int count) =>
        Enumerable.Range(0, count).Select(i => new KlineCandleStickResponse { Open = 100 + i, Close = 100 + i, High = 101 + i, Low = 99 + i }).ToList();

    [Fact]
    public void StartWatch_loads_the_candles_keeps_the_last_current_appends_a_new_one_and_raises_PriceUpdated()
    {
        var file = Path.Combine(server.Data, "ETHUSDT_15m.csv");
        var rows = File.ReadAllLines(Path.Combine(server.Data, "BTCUSDT_15m.csv")).ToList();
        // The sample BTCUSDT rows are copied under a new symbol, so the edits below leave the
        // sample file untouched.
        File.WriteAllLines(file, rows);
        var prices = new List<decimal>();
        // FifteenMinutes makes the server read ETHUSDT_15m.csv for both the klines request and the
        // kline stream.
        var watch = new CoinWatch { pair = "ETHUSDT", interval = KlineInterval.FifteenMinutes };
        // The handler runs on another thread than the assertions, hence the lock around the list.
        watch.PriceUpdated += (sender, data) => { lock (prices) prices.Add(data.BestAskPrice); };

        watch.StartWatch();

        // rows includes the header, so the file holds rows.Count - 1 candles.
        Assert.True(StandInServer.Eventually(() => watch.candles?.Count == rows.Count - 1));
        // The ticker stream sends the newest row's close as the ask price, so PriceUpdated
        // eventually carries the last candle's close.
        Assert.True(StandInServer.Eventually(() => { lock (prices) return prices.Contains(watch.candles[watch.candles.Count - 1].Close); }));

        //The current candle changes: it is replaced, not added.
        var last = rows[rows.Count - 1].Split(',');
        // Only the high and close change; the open time stays the same, so the stream still
        // reports the same candle.
        rows[rows.Count - 1] = string.Join(",", last[0], last[1], "99999.99", last[3], "99999.99", last[5]);
        File.WriteAllLines(file, rows);
        Assert.True(StandInServer.Eventually(() => watch.candles[watch.candles.Count - 1].Close == 99999.99m));
        Assert.Equal(rows.Count - 1, watch.candles.Count);

        //A new candle is appended.
        var next = DateTime.Parse(last[0]).ToUniversalTime().AddMinutes(15);
        // A row one interval later becomes the newest, and the kline stream sends it as a new
        // candle.
        File.AppendAllText(file, $"{next:yyyy-MM-ddTHH:mm:ssZ},99999.99,100010.00,99990.00,100005.50,12.5\n");
        Assert.True(StandInServer.Eventually(() => watch.candles.Count == rows.Count));
        // OpenTime comes from the stream's open time, which the server parsed from this row.
        Assert.Equal(next, watch.candles[watch.candles.Count - 1].OpenTime);
        Assert.Equal(100005.50m, watch.candles[watch.candles.Count - 1].Close);
    }

    [Fact]
    public void Generate_reports_the_moving_averages_MACD_ATR_and_AvgDiff_as_json()
    {
        // The same periods are passed for both the SMA and the EMA arguments.
        int[] periods = { 7, 12, 25 };

        // Index 129 is the last of 130 candles, so the closes run 100 to 229.
        var json = JObject.Parse(TAReport.Generate(Candles(130), 129, periods, periods).toJson());
        // Rounding to 8 places absorbs remainders from decimal division.
        Func<string, decimal> value = name => Math.Round((decimal)json[name], 8);

        Assert.Equal(new[] { "SMA7", "SMA12", "SMA25", "EMA7", "EMA12", "EMA25", "MACD", "ATR", "EMACD", "AvgDiff" }, json.Properties().Select(p => p.Name));
        //The last close is 229: SMA7 of 223 to 229; EMA25 one step from the SMA of the 25 closes before, 216.
        Assert.Equal(226m, value("SMA7"));
        // With multiplier 2 / 26, (229 × 2 + 216 × 24) / 26 = 5642 / 26 = 217.
        Assert.Equal((229 * 2 + 216 * 24) / 26m, value("EMA25"));
        //EMA12 - EMA26 is 7 at every candle, and so is the signal line.
        Assert.Equal(7m, value("MACD"));
        Assert.Equal(7m, value("EMACD"));
        // |high - previous close| is 101 + i - (99 + i) = 2, equal to high - low, so the ATR is 2.
        Assert.Equal(2m, value("ATR"));
        Assert.Equal(1m, value("AvgDiff"));

        // At index 0 the EMA7 is the first close, 100.
        Assert.Equal(100m, TAReport.Generate(Candles(130), 0, periods, periods).EMAs[7]);
    }

    [Fact]
    public async Task SendMessage_reaches_the_bot_api_with_BOT_KEY()
    {
        // Brian.configuration builds a new configuration on every read, so setting BOT_KEY just
        // before the call takes effect.
        Environment.SetEnvironmentVariable("BOT_KEY", "/bot1:test");

        await Messenger.instance.SendMessage("watching ETHUSDT", "@signals");

        Assert.NotNull(server.WaitFor("sendMessage @signals watching ETHUSDT"));
    }

    [Fact]
    public void Indicators_rules()
    {
        var candles = Candles(20);
        // Here a window longer than the candles available throws rather than dividing by the
        // period.
        Assert.Equal("Too few values to calculate SMA!", Assert.Throws<Exception>(() => Indicators.getSMA(candles, 19, 21)).Message);
        Assert.Equal(0m, Indicators.getATR(candles, 19, 19, new decimal[19]));
        //The ATR starts from the true ranges just before the candle (2), not the first ones (10).
        var wide = Enumerable.Range(0, 7).Select(i => new KlineCandleStickResponse { Close = 100, High = i < 3 ? 105 : 101, Low = i < 3 ? 95 : 99 }).ToList();
        // The window starts as three zeros, with period 3 at index 6.
        Assert.Equal(2m, Indicators.getATR(wide, 3, 6, new decimal[3]));

        var signals = new decimal[6];
        // A MACD line falling from 5 toward the zero signal line counts as a cross at index 5,
        // while a flat line at 5 does not.
        Assert.True(Indicators.didMACDLineCrossSignalLine(new[] { 5m, 4m, 3m, 2m, 1m, 0.05m }, signals, 5));
        Assert.False(Indicators.didMACDLineCrossSignalLine(new[] { 5m, 5m, 5m, 5m, 5m, 5m }, signals, 5));
    }

    [Fact]
    public void Utils_gives_the_listed_intervals_in_minutes_and_reads_a_stream_kline_whatever_the_culture()
    {
        Assert.Equal(15, Utils.GetMinutesForInterval(KlineInterval.FifteenMinutes));
        // OneMinute gives 0 here, while FifteenMinutes gives 15.
        Assert.Equal(0, Utils.GetMinutesForInterval(KlineInterval.OneMinute));

        var culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so reading "1.5" with the current culture
        // would not give 1.5.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var candle = Utils.KlineToResponse(new BinanceKlineData { CandleData = new BinanceKline { OpenPrice = "1.5", HighPrice = "2.25", LowPrice = "1", ClosePrice = "2", Volume = "10.5" } });
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(new[] { 1.5m, 2.25m, 1m, 2m, 10.5m }, new[] { candle.Open, candle.High, candle.Low, candle.Close, candle.Volume });
    }
}
