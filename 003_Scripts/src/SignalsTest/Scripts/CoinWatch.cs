/*
 * Watches one trading pair. Construction opens a ticker websocket and starts a polling loop. The
 * loop fetches the last 100 klines at startup and again at each minute that falls on the interval,
 * rebuilding all TAReport entries and possibly posting a chart and alert. The websocket callback
 * and the fetches share the candles field: each fetch swaps in a new list, and the callback
 * overwrites the newest candle's Close with the best ask. The index staggers both the first fetch
 * and each polling wake-up by index seconds, which spreads out requests from many watchers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BinanceExchange.API.Client;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Websockets;
using log4net;
using System.IO;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Request;
using System.Collections.Concurrent;
using BinanceExchange.API.Models.WebSocket;

namespace SignalsTest
{
    public class CoinWatch
    {
        public string pair;
        public event EventHandler<BinanceTradeData>? PriceUpdated;
        public bool kickstarted = false;
        public KlineInterval interval = KlineInterval.FifteenMinutes;

        public List<KlineCandleStickResponse> candles = new List<KlineCandleStickResponse>();
        public List<TAReport> reports = new List<TAReport>();

        public int index;
        bool usingCache = false;


        /// <summary>
        /// Init runs here, so the websocket and the polling loop are live as soon as the object
        /// exists.
        /// </summary>
        public CoinWatch(string pair, int index, KlineInterval _interval = KlineInterval.FifteenMinutes, bool useCache = false)
        {
            this.pair = pair;
            this.index = index;
            interval = _interval;
            usingCache = useCache;
            Init();
        }

        void Init()
        {
            if (usingCache)
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "/" + pair + ".txt"))
                {
                    try
                    {

                    }
                    catch
                    {

                    }
                }
            }

            InitLivestream();
            KeepUpdatingCandles();
        }

        async void TestCallbacks()
        {
            while (true)
            {
                await Task.Delay(1000);
                PriceUpdated?.Invoke(this, new BinanceTradeData { BestAskPrice = 0 });
            }
        }

        /// <summary>
        /// Replaces candles with a fresh list rather than updating it, then starts Analyze without
        /// awaiting it.
        /// </summary>
        async Task UpdateCandles()
        {
            var req = new GetKlinesCandlesticksRequest();
            req.Interval = interval;
            req.Symbol = pair;
            req.EndTime = DateTime.Now;
            req.Limit = 100;

            candles = await Brian.Client.GetKlinesCandlesticks(req);
            Console.WriteLine($"Done gettings Kandles for {req.Symbol}, {candles.Count} kandles retreived");

            kickstarted = true;
            Analyze(req.Symbol);
        }

        async void Analyze(string symbol)
        {
            int[] mas = { 7, 12, 25 };

            reports = new List<TAReport>();

            // min starts high so the first lower Close replaces it. Only Close sets max and min,
            // and wick extremes are not included.
            decimal max = 0, min = 100000000, maxVol = 0;
            for (int i = 0; i < candles.Count; i++)
            {
                // Each report receives the reports built so far, so report i can use results for
                // indexes below i.
                var report = TAReport.Generate(pair, interval.GetMinutesForInterval(), candles, i, reports);

                if (candles[i].Close > max) max = candles[i].Close;

                if (candles[i].Close < min) min = candles[i].Close;
                if (candles[i].Volume > maxVol) maxVol = candles[i].Volume;


                reports.Add(report);

            }
            Console.WriteLine($"Drawing chart for {reports.Count} candles, Coin: {symbol}, ceil:{max}, floor:{min}");

            bool isStSwitch = false;
            // Compares STUp across the two newest adjacent pairs, for example reports 99 vs 98,
            // then 98 vs 97 when there are 100. The loop condition keeps every index at 0 or
            // above.
            for (int i = 0; i < 2 && reports.Count - i - 2 >= 0; i++)
            {
                var _isStSwitch = (reports[reports.Count - 1 - i].STUp != reports[reports.Count - i - 2].STUp);
                if (_isStSwitch)
                {
                    isStSwitch = true;
                    break;
                }
            }

            if (isStSwitch)
            {
                Picasso.DrawChart(reports, max, min, maxVol, symbol);
                await Messenger.instance.SendLastChart("@ChartAlertsChannel");

                await Messenger.instance.SendMessage($"`{symbol}` switched the SuperTrend lines. Current price: {reports[reports.Count - 1].Close}", "@ChartAlertsChannel");
            }

            // Checked independently of the SuperTrend test, so one fetch can draw and send two
            // charts.
            if (reports.Count > 0 && reports[reports.Count - 1].TGOR)
            {
                Picasso.DrawChart(reports, max, min, maxVol, symbol);
                await Messenger.instance.SendLastChart("@ChartAlertsChannel");

                await Messenger.instance.SendMessage($"`{symbol}` dipped in a bull run. Current price: {reports[reports.Count - 1].Close}", "@ChartAlertsChannel");
            }

        }

        /// <summary>
        /// The first fetch waits index seconds and is not awaited, so the loop starts without
        /// waiting for it to finish.
        /// </summary>
        async void KeepUpdatingCandles()
        {
            await Task.Delay(index * 1000);
            UpdateCandles();
            var intervalMinutes = interval.GetMinutesForInterval();

            // Example: at 12:00:20.000 with index 2, the delay is 60500-20000+2000 = 42500 ms,
            // waking at 12:01:02.5.
            while (true)
            {
                //half a second into the coin's second of the next minute, so that a timer a little early is still past the minute
                await Task.Delay(60500 - (int)(DateTime.Now.TimeOfDay.TotalMilliseconds % 60000) + index * 1000);
                Console.WriteLine($"Loop call, ({index}) , {DateTime.Now.Minute} = {DateTime.Now.Minute % interval.GetMinutesForInterval()} ");
                // With a 15-minute interval, fetches happen only on minutes 0, 15, 30 and 45.
                if (DateTime.Now.Minute % intervalMinutes == 0)
                {
                    UpdateCandles();
                }

            }


        }

        /// <summary>
        /// Before the first fetch returns, the candle list is empty and ticks are ignored. Later,
        /// each tick edits whichever list candles points to at that moment.
        /// </summary>
        private void InitLivestream()
        {
            var instanceWebSocket = new InstanceBinanceWebSocketClient(Brian.Client);


            var webSocketGuid = instanceWebSocket.ConnectToIndividualSymbolTickerWebSocket(pair,
                data =>
                {
                    if (candles.Count > 0)
                    {
                        candles[candles.Count - 1].Close = data.BestAskPrice;
                    }
                }
                );
        }
    }
}
