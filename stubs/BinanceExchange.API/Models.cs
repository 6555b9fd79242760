// Stand-in for the BinanceExchange.API client library, which can't be had here: the enums, the request and
// the models that the three parts use, with only the members that they use.
using System;

namespace Binance
{
    public class RateLimiter
    {
        //Rate limits are accepted, not enforced.
        public RateLimiter(int limit, TimeSpan period, bool enabled) { }
    }
}

namespace BinanceExchange.API
{
    public enum TradeMode { SPOT }
    public enum ExchangeType { REGULAR }
}

namespace BinanceExchange.API.Enums
{
    public enum KlineInterval { OneMinute, FiveMinutes, FifteenMinutes, ThirtyMinutes, OneHour, FourHours, OneDay }

    public static class KlineIntervalExtensions
    {
        static readonly string[] values = { "1m", "5m", "15m", "30m", "1h", "4h", "1d" };
        public static string GetStringValue(this KlineInterval interval) => values[(int)interval];
    }
}

namespace BinanceExchange.API.Models.Request
{
    public class GetKlinesCandlesticksRequest
    {
        public string Symbol { get; set; }
        public Enums.KlineInterval Interval { get; set; }
        public int? Limit { get; set; }
        public DateTime? EndTime { get; set; }
    }
}

namespace BinanceExchange.API.Models.Response
{
    public class KlineCandleStickResponse
    {
        public DateTime OpenTime { get; set; }
        public DateTime CloseTime { get; set; }
        public decimal Open { get; set; }
        public decimal High { get; set; }
        public decimal Low { get; set; }
        public decimal Close { get; set; }
        public decimal Volume { get; set; }
        public bool IsCandleClosed { get; set; }
    }
}

namespace BinanceExchange.API.Models.WebSocket
{
    public class BinanceTradeData
    {
        public decimal BestAskPrice { get; set; }
    }

    //Prices and volume stay strings, as the stream sends them.
    public class BinanceKline
    {
        public string OpenPrice { get; set; }
        public string HighPrice { get; set; }
        public string LowPrice { get; set; }
        public string ClosePrice { get; set; }
        public string Volume { get; set; }
        public bool IsBarFinal { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }

    public class BinanceKlineData
    {
        public BinanceKline CandleData { get; set; }
        public DateTime ToDateTime() => CandleData.EndTime;
    }
}
