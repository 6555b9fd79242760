/*
 * Converts Binance kline data in two ways. GetMinutesForInterval turns an interval's string form,
 * a number followed by m, h or d, into minutes. KlineToResponse maps a websocket kline message
 * into the REST candle type, parsing its string prices with the invariant culture.
 */
using System.Globalization;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;
using Newtonsoft.Json;

namespace SignalsTest
{
    public static class Utils
    {
        public static int GetMinutesForInterval(this KlineInterval interval)
        {
            string str = interval.GetStringValue();
            string numStr = str[..^1];
            char c = str[^1];
            // For example, "4h" gives 4 * 60 = 240. A string ending in any other character throws
            // KeyNotFoundException from the dictionary indexer.
            int mult = new Dictionary<char, int>
            {
                {'m', 1 },
                {'h', 60 },
                {'d', 60 * 24 }
            }[c];
            return int.Parse(numStr) * mult;
        }
        public static KlineCandleStickResponse KlineToResponse(BinanceKlineData data)
        {
            // The invariant culture makes "." the decimal separator whatever the machine's locale.
            var stick = new KlineCandleStickResponse
            {
                OpenTime = data.CandleData.StartTime,
                IsCandleClosed = data.CandleData.IsBarFinal,
                Close = decimal.Parse(data.CandleData.ClosePrice, CultureInfo.InvariantCulture),
                High = decimal.Parse(data.CandleData.HighPrice, CultureInfo.InvariantCulture),
                Low = decimal.Parse(data.CandleData.LowPrice, CultureInfo.InvariantCulture),
                Open = decimal.Parse(data.CandleData.OpenPrice, CultureInfo.InvariantCulture),
                Volume = decimal.Parse(data.CandleData.Volume, CultureInfo.InvariantCulture),
                CloseTime = data.ToDateTime()
            };
            return stick;
        }
    }
}
