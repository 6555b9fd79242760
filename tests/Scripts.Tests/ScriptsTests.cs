using BinanceExchange.API.Models.Response;
using SignalsTest;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

public class ScriptsTests
{
    static readonly StandInServer server = StandInServer.Instance;

    //Candles opening at the last close; the high and low a tenth past the body.
    static List<KlineCandleStickResponse> Candles(params decimal[] closes) =>
        closes.Select((close, i) =>
        {
            // The first candle opens at its own close, so it has no body: closes 100, 101 give
            // candles 100→100 and 100→101.
            var open = i == 0 ? close : closes[i - 1];
            // Volume cycles through 10 to 14, so neighbouring volume bars differ in height.
            return new KlineCandleStickResponse { Open = open, Close = close, High = Math.Max(open, close) + 0.1m, Low = Math.Min(open, close) - 0.1m, Volume = 10 + i % 5 };
        }).ToList();

    /// <summary>
    /// Rise(3) gives 100, 101, 102.
    /// </summary>
    static decimal[] Rise(int count) => Enumerable.Range(0, count).Select(i => 100m + i).ToArray();

    static void WriteData(string symbol, decimal[] closes)
    {
        // Rows are 15 minutes apart to match the _15m file name; the server sets each close time
        // to open + 15 minutes - 1 ms.
        var start = new DateTime(2026, 11, 1, 0, 0, 0, DateTimeKind.Utc);
        // The header row is written because the server skips the first line of every file.
        File.WriteAllLines(Path.Combine(server.Data, $"{symbol}_15m.csv"), new[] { "open_time,open,high,low,close,volume" }
            .Concat(Candles(closes).Select((k, i) => $"{start.AddMinutes(15 * i):yyyy-MM-ddTHH:mm:ssZ},{k.Open},{k.High},{k.Low},{k.Close},{k.Volume}")));
    }

    [Fact]
    public async Task A_SuperTrend_switch_posts_the_chart_and_the_alert_and_a_steady_rise_posts_nothing()
    {
        // Closes 100 to 198, then a drop to 150; RISEUSDT climbs 100 to 199 with no drop; NEWUSDT
        // has only two candles.
        WriteData("DIPUSDT", Rise(99).Append(150m).ToArray());
        WriteData("RISEUSDT", Rise(100));
        WriteData("NEWUSDT", Rise(2));

        //Started as Program starts them: with no synchronisation context.
        await Task.Run(() => new CoinWatch("DIPUSDT", 0));
        var rise = await Task.Run(() => new CoinWatch("RISEUSDT", 0));
        var young = await Task.Run(() => new CoinWatch("NEWUSDT", 0));

        // The server prints "sendMessage {chat_id} {text}", and WaitFor scans every printed line
        // for up to 20 seconds.
        Assert.NotNull(server.WaitFor("sendMessage @ChartAlertsChannel `DIPUSDT` switched the SuperTrend lines. Current price: 150"));
        // The third space-separated field of "sendPhoto {chat} {path}" is the saved PNG; Identify
        // reads only its header for the size.
        var photo = Image.Identify(server.WaitFor("sendPhoto @ChartAlertsChannel ")!.Split(' ')[2]);
        Assert.Equal((2020, 1080), (photo.Width, photo.Height));

        // A two-second wait for any line naming RISEUSDT; null means nothing was posted for it in
        // that time.
        Assert.Null(server.WaitFor("`RISEUSDT`", 2));
        Assert.True(rise.kickstarted);
        // One report for each of the 100 loaded candles.
        Assert.Equal(100, rise.reports.Count);
        //Two candles: reported on, too few to switch.
        Assert.True(StandInServer.Eventually(() => young.reports.Count == 2));
        Assert.Null(server.WaitFor("`NEWUSDT`", 1));
    }

    [Fact]
    public void DrawChart_saves_the_candles_as_a_png()
    {
        var candles = Candles(Rise(30));
        var reports = new List<TAReport>();
        for (int i = 0; i < candles.Count; i++)
            reports.Add(TAReport.Generate("CHARTUSDT", 15, candles, i, reports));
        var file = Path.Combine(server.Data, "CHARTUSDT");

        // The chart is written to file + ".png".
        Picasso.DrawChart(reports, 129, 100, 14, file);

        using var image = Image.Load<Rgba32>(file + ".png");
        Assert.Equal((2020, 1080), (image.Width, image.Height));
        //The second candle's volume bar, green: it is painted flipped, from the bottom up.
        Assert.Equal(new Rgba32(0, 128, 0), image[64, 1079]);
    }

    [Fact]
    public void GetTGOR_finds_a_dip_after_a_run_of_rises()
    {
        // Ten green candles after the bodiless first, then a close of 105 below 110, is a dip;
        // nine rises before the drop, or no drop at all, is not.
        Assert.True(Patterns.GetTGOR(Candles(Rise(11).Append(105m).ToArray()), 11));
        Assert.False(Patterns.GetTGOR(Candles(Rise(9).Append(105m).ToArray()), 9));
        Assert.False(Patterns.GetTGOR(Candles(Rise(12)), 11));
    }

    [Fact]
    public void Indicators_rules()
    {
        var candles = Candles(10, 12, 11, 13);
        // Fewer candles than the period: the three closes 10 + 12 + 11 = 33 are divided by the
        // full period 5, giving 6.6.
        Assert.Equal((11m + 12 + 10) / 5, Indicators.getSMA(candles, 2, 5));
        // Closes run 100 to 1701; the seven up to index 1601 are 1695 to 1701, which average 1698.
        Assert.Equal(1698m, Indicators.getSMA(Candles(Rise(1602)), 1601, 7));
        Assert.Equal(0m, Indicators.getEMA(candles, 0, 0, 7));
        // The multiplier is 2 / (7 + 1) = 0.25, so a quarter of the close 12 gives 3.
        Assert.Equal(12 * 0.25m, Indicators.getEMA(candles, 1, 1, 7));

        //Before its period the ATR is the true range, here the gap from the last close.
        var gap = new List<KlineCandleStickResponse> { new() { Close = 10 }, new() { Close = 10 }, new() { High = 13, Low = 12.5m } };
        // The true range is the largest of 13 - 12.5, |13 - 10| and |12.5 - 10|, which is 3.
        Assert.Equal(3m, Indicators.getATR(gap, 14, 2, new List<decimal>()));

        //Gains 2 + 2, loss 1 over three moves: RS = 1 + 4 / 1.
        Assert.Equal(100 - 100 / 5m, Indicators.getRSI(candles, 3));

        var signals = Enumerable.Repeat(0.5m, 8).ToArray();
        // The MACD line rises from 0 to 1 at index 7, past the flat 0.5 signal line, which counts
        // as a cross; an all-zero line never crosses.
        Assert.True(Indicators.didMACDLineCrossSignalLine([0, 0, 0, 0, 0, 0, 0, 1], signals, 7));
        Assert.False(Indicators.didMACDLineCrossSignalLine([0, 0, 0, 0, 0, 0, 0, 0], signals, 7));
    }
}
