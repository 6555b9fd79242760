using System.Globalization;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;
using SignalsTest;
using SixLabors.ImageSharp;
using Xunit;

public class SignalsTestCmdTests
{
    static readonly StandInServer server = StandInServer.Instance;

    //Green candles from 100 to 110 (high close + 1, low open - 1), then a red one from 110 to 104.
    static List<KlineCandleStickResponse> RunThenDip() =>
        Enumerable.Range(0, 12).Select(i =>
        {
            // Each candle opens at the previous close (99 + i); candle 11 opens at 110 and closes
            // at 104.
            decimal open = i == 0 ? 100 : 99 + i, close = i < 11 ? 100 + i : 104;
            return new KlineCandleStickResponse { Open = open, Close = close, High = Math.Max(open, close) + 1, Low = Math.Min(open, close) - 1 };
        }).ToList();

    static List<KlineCandleStickResponse> Closes(params decimal[] closes) =>
        closes.Select(c => new KlineCandleStickResponse { Open = c, Close = c, High = c, Low = c }).ToList();

    [Fact]
    public void Generate_reports_the_averages_the_SuperTrend_and_TGOR()
    {
        var candles = RunThenDip();
        var reports = new List<TAReport>();
        for (int i = 0; i < candles.Count; i++)
            reports.Add(TAReport.Generate("SOLUSDT", 1, candles, i, reports));

        // Index 11 is the red candle.
        var last = reports[^1];
        // Skip(5) of 12 candles leaves the seven at indexes 5 to 11.
        Assert.Equal(candles.Skip(5).Average(t => t.Close), last.SMA7);
        // In this project, MACD is EMA7 - EMA25, not a 12 and 26 difference.
        Assert.Equal(last.EMA7 - last.EMA25, last.MACD);
        //Up to index 10 the SuperTrend is the lower band; ATR10 there averages the last ATR10 (0.3), zeros before it,
        //and the true range, 3. Past it, a close below the last ST keeps the lower of the upper band and the last ST.
        Assert.Equal(109.5m - 3 * 0.33m, reports[10].ST);
        Assert.Equal(Math.Min(last.STHigh, reports[10].ST), last.ST);
        Assert.False(last.STUp);
        Assert.False(reports[10].TGOR);
        // The fall from 110 to 104 after the run of green candles is what sets TGOR at the last
        // candle.
        Assert.True(last.TGOR);
    }

    [Fact]
    public async Task SendMessage_and_SendLastChart_reach_the_bot_api()
    {
        Picasso.lastPath = Path.Combine(server.Data, "chart.png");
        // The sent photo is compared with this file byte for byte, so the bytes need not form a
        // whole image.
        File.WriteAllBytes(Picasso.lastPath, [0x89, 0x50, 0x4E, 0x47, 1, 2, 3]);

        await Messenger.instance.SendMessage("SOLUSDT report");
        await Messenger.instance.SendLastChart("@charts");

        // With no channel given, the message goes to @samplechannel.
        Assert.NotNull(server.WaitFor("sendMessage @samplechannel SOLUSDT report"));
        var photo = server.WaitFor("sendPhoto @charts ")?.Split(' ')[2];
        // The third word of the logged sendPhoto line is the path of the file the server received.
        Assert.Equal(File.ReadAllBytes(Picasso.lastPath), File.ReadAllBytes(photo!));
    }

    [Fact]
    public void Indicators_rules()
    {
        var closes = Closes(10, 12, 11, 13, 14, 15, 16, 17);
        Assert.Equal(10m, Indicators.getSMA(closes, 5, 7));
        // Index 7 averages the seven closes at indexes 1 to 7.
        Assert.Equal((12m + 11 + 13 + 14 + 15 + 16 + 17) / 7, Indicators.getSMA(closes, 7, 7));

        //EMA: 2 / (7 + 1) of the way from the seed (or 0) to each close, from the first candle on.
        Assert.Equal(25m, Indicators.getEMA(Closes(100), 0, 0, 7));
        // Starting from the seed 50, each step closes a quarter of the gap to 100: 100 - 50 * 0.75
        // * 0.75 = 71.875.
        Assert.Equal(100 - 50 * 0.75m * 0.75m, Indicators.getEMA(Closes(100, 100), 1, 0, 7, 50));

        //True range: the gap from the last close when it is wider than high - low.
        var gap = new List<KlineCandleStickResponse> { new() { Close = 100 }, new() { High = 103, Low = 102 } };
        Assert.Equal(3m, Indicators.getATR(gap, 1, 1, new List<decimal> { 0 }));
        //The window drops its oldest value: (6 + 9 + 12) / 3 on the second call.
        var window = new List<decimal> { 3, 6 };
        // getATR adds to the window it is given, so the second call sees the 9 left by this one.
        Indicators.getATR([new() { High = 9 }], 3, 0, window);
        Assert.Equal(9m, Indicators.getATR([new() { High = 12 }], 3, 0, window));

        // At index 0 there is no move yet, and the result is -1.
        Assert.Equal(-1m, Indicators.getRSI(closes, 0));
        // With only gains and no loss, the RSI is 100.
        Assert.Equal(100m, Indicators.getRSI(Closes(1, 2, 3, 4), 3));

        var signals = Enumerable.Repeat(10m, 9).ToArray();
        // Above the signal at index 7 and below it at index 8 counts as a cross; staying above
        // does not.
        Assert.True(Indicators.didMACDLineCrossSignalLine([10, 10, 10, 10, 10, 10, 10, 10.5m, 9.5m], signals, 8));
        Assert.False(Indicators.didMACDLineCrossSignalLine([10, 10, 10, 10, 10, 10, 10, 10.5m, 10.5m], signals, 8));
        // The same cross mirrored below zero is found too.
        Assert.True(Indicators.didMACDLineCrossSignalLine([-10, -10, -10, -10, -10, -10, -10, -10.5m, -9.5m], signals.Select(s => -s).ToArray(), 8));
    }

    [Fact]
    public void DrawChart_saves_and_prints_the_chart_and_returns()
    {
        //Flat candles half an hour apart, within half a cent.
        var candles = Closes(1.002m, 1.004m, 1.001m, 1.003m);
        var reports = new List<TAReport>();
        for (int i = 0; i < candles.Count; i++)
        {
            // The close times are 30 minutes apart, matching the interval of 30 passed to
            // Generate.
            candles[i].CloseTime = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc).AddMinutes(30 * i);
            reports.Add(TAReport.Generate("PENNYUSDT", 30, candles, i, reports));
        }
        Directory.CreateDirectory("Charts");

        // The timeout makes the test fail, rather than hang, if DrawChart never returns.
        Assert.True(Task.Run(() => Picasso.DrawChart(reports, 1.004m, 1.001m)).Wait(TimeSpan.FromSeconds(30)));

        var image = Image.Identify(Picasso.lastPath);
        // (90 + 15) * 15 = 1575 pixels wide and one row high.
        Assert.Equal(((90 + 15) * 15, 1), (image.Width, image.Height));
    }

    [Fact]
    public void Utils_gives_an_interval_in_minutes_and_a_stream_kline_as_a_candle()
    {
        Assert.Equal(15, KlineInterval.FifteenMinutes.GetMinutesForInterval());
        // FourHours is 4 * 60 = 240 minutes, and OneDay is 24 * 60 = 1440.
        Assert.Equal(240, KlineInterval.FourHours.GetMinutesForInterval());
        Assert.Equal(1440, KlineInterval.OneDay.GetMinutesForInterval());

        //The stream's prices have a decimal point, whatever the machine's culture.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var start = new DateTime(2026, 12, 1, 10, 7, 0, DateTimeKind.Utc);
        // IsBarFinal is read as IsCandleClosed, StartTime as OpenTime and EndTime as CloseTime.
        var candle = Utils.KlineToResponse(new BinanceKlineData { CandleData = new BinanceKline
        {
            OpenPrice = "142.30", HighPrice = "142.54", LowPrice = "142.29", ClosePrice = "142.45", Volume = "846.12", IsBarFinal = true,
            StartTime = start, EndTime = start.AddSeconds(59)
        } });
        CultureInfo.CurrentCulture = culture;
        Assert.Equal((start, 142.30m, 142.54m, 142.29m, 142.45m, 846.12m, true, start.AddSeconds(59)),
            (candle.OpenTime, candle.Open, candle.High, candle.Low, candle.Close, candle.Volume, candle.IsCandleClosed, candle.CloseTime));
    }
}
