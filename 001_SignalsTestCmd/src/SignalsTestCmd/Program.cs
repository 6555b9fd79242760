/*
 * Fetches the last 60 one-minute candles for the first argument's pair (BTCUSDT by default),
 * builds one report per candle in order from the earlier reports, sends the newest as JSON, and
 * charts all of them.
 */
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Request;
using SignalsTest;

var watch = new CoinWatch { pair = args.Length > 0 ? args[0] : "BTCUSDT", interval = KlineInterval.OneMinute, reports = new() };
watch.candles = await Brian.Client.GetKlinesCandlesticks(new GetKlinesCandlesticksRequest { Symbol = watch.pair, Interval = watch.interval, Limit = 60 });

for (int i = 0; i < watch.candles.Count; i++)
    watch.reports.Add(TAReport.Generate(watch.pair, Utils.GetMinutesForInterval(watch.interval), watch.candles, i, watch.reports));

await Messenger.instance.SendMessage(watch.reports[^1].toJson());

Directory.CreateDirectory("Charts");
Picasso.DrawChart(watch.reports, watch.candles.Max(t => t.High), watch.candles.Min(t => t.Low));
