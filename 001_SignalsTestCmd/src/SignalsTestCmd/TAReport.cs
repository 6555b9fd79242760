/*
 * Holds one candle's prices and the indicator values derived from it. Generate copies the candle's
 * prices, then RecalcOrder fills the indicators from the full candle list and the earlier reports
 * in history. history is expected to hold the reports for indices 0 to index - 1 in order, since
 * the MACD signal and the Supertrend read history[index - 1].
 */
using BinanceExchange.API.Client;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using Newtonsoft.Json;
namespace SignalsTest
{
    public class TAReport
    {
        public string pair;
        public int interval;
        [JsonIgnore]
        public KlineCandleStickResponse candle;
        /// <summary>
        /// True when the close is at or above the Supertrend value.
        /// </summary>
        public bool STUp => Close >= ST;
        public decimal Close;
        public decimal Open, High, Low;
        public DateTime CloseTime;
        public decimal SMA7, SMA25, SMA99;
        public decimal EMA7, EMA25, EMA99;
        public decimal MACD, EMACD;
        public decimal ATR14, ATR10;
        public decimal AVGDiff;
        public decimal STHigh, STLow, ST;
        public decimal RSI;
        public bool TGOR;

        void RecalcOrder(List<KlineCandleStickResponse> response, int index, List<TAReport> history)
        {
            //order matters
            //simple moving averages
            if (index == 0)
                SMA7 = response[0].Close;
            else
                SMA7 = centralize(Indicators.getSMA(response, index, 7));
            if (index == 0)
                SMA25 = response[0].Close;
            else SMA25 = centralize(Indicators.getSMA(response, index, 25));
            if (index == 0)
                SMA99 = response[0].Close;
            else SMA99 = centralize(Indicators.getSMA(response, index, 99));
            //exponential moving averages
            EMA7 = centralize(Indicators.getEMA(response, index, 0, 7));
            // Each EMA is recomputed from index 0 on every call, using the first close blended
            // with the seed 0.
            EMA25 = centralize(Indicators.getEMA(response, index, 0, 25));
            EMA99 = centralize(Indicators.getEMA(response, index, 0, 99));
            //moving average convergence divergence
            if (index >= 1)
            {
                MACD = centralize(EMA7 - EMA25);
                // The MACD series is every stored MACD followed by the new one, so its position
                // index lines up only when history.Count equals index.
                EMACD = centralize(Indicators.getEMA(history.Select(t => t.MACD).Append(MACD).ToList(), index, 0, 9));
            }
            else
            {
                MACD = EMACD = 0;
            }

            AVGDiff = centralize(Indicators.getAvgDiff(response, index));

            ////average true range 
            ATR10 = centralize(Indicators.getATR(response, 10, index, history.Select(t => t.ATR10).ToList()));
            // Each call gets a fresh list from history, so getATR's append and removal leave the
            // stored reports untouched. ATR10 and ATR14 stay 0 until history holds at least 9 or
            // 13 reports.
            ATR14 = centralize(Indicators.getATR(response, 14, index, history.Select(t => t.ATR14).ToList()));

            ////Supertrend
            STHigh = centralize((candle.High + candle.Low) / 2 + 3 * ATR10);
            // Bands sit 3 × ATR10 above and below the candle midpoint; e.g. high 102, low 98 and
            // ATR10 of 1 give 106 and 94.
            STLow = centralize((candle.High + candle.Low) / 2 - 3 * ATR10);

            //RSI
            RSI = centralize(Indicators.getRSI(response, index));

            TGOR = Patterns.GetTGOR(response, index);

            //this has to go last
            if(index >= 1)
            {
                //this one should be like this
                if(index > 10)
                {
                    // After index 10 the line ratchets: above the previous ST it can only rise
                    // toward STLow, below it only fall toward STHigh. For example, previous ST 95,
                    // STLow 94 and close 100 keep 95.
                    if (candle.Close > history[index - 1].ST)
                        ST = Math.Max(STLow, history[index - 1].ST);
                    else
                        ST = Math.Min(STHigh, history[index - 1].ST);
                }
                else ST = STLow;
            }
            else
            {
                ST = STHigh;
            }
        }

        /// <summary>
        /// Returns the report without adding it to history, so the caller must append it before
        /// generating index + 1.
        /// </summary>
        public static TAReport Generate(string _pair, int _interval, List<KlineCandleStickResponse> response, int index, List<TAReport> history)
        {
            var candle = response[index];
            var report = new TAReport()
            {
                pair = _pair,
                interval = _interval,
                candle = candle,
                Close = centralize(candle.Close),
                High = centralize(candle.High),
                Low = centralize(candle.Low),
                Open = centralize(candle.Open),
                CloseTime = candle.CloseTime,
            };
            report.RecalcOrder(response, index, history);
            return report;
        }
        /// <summary>
        /// Returns its input unchanged.
        /// </summary>
        static decimal centralize(decimal num) => num;
    }
}
