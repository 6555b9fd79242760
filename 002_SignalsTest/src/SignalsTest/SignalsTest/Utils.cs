/*
 * Helpers for Binance kline data: mapping a kline interval to its length in minutes, and turning a
 * websocket kline message into the same response type the candle request returns, so streamed
 * candles can sit in one list with fetched ones.
 */
using System.Globalization;
using BinanceExchange.API.Client;
using BinanceExchange.API;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;

namespace SignalsTest;
public class Utils {
    /// <summary>
    /// Only the six listed intervals are mapped; any other interval returns 0.
    /// </summary>
    public static int GetMinutesForInterval(KlineInterval interval) {
        switch(interval) {
            case KlineInterval.FiveMinutes:
                return 5;
            case KlineInterval.FifteenMinutes:
                return 15;
            case KlineInterval.ThirtyMinutes:
                return 30;
            case KlineInterval.OneHour:
                return 60;
            case KlineInterval.FourHours:
                return 240;
            case KlineInterval.OneDay:
                return 1440;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Prices arrive as strings and are parsed with the invariant culture, so a '.' decimal point
    /// reads the same on any machine; a malformed string makes decimal.Parse throw.
    /// </summary>
    public static KlineCandleStickResponse KlineToResponse(BinanceKlineData data) {
        return new KlineCandleStickResponse {
            OpenTime = data.CandleData.StartTime,
            IsCandleClosed = data.CandleData.IsBarFinal,
            Open = decimal.Parse(data.CandleData.OpenPrice, CultureInfo.InvariantCulture),
            High = decimal.Parse(data.CandleData.HighPrice, CultureInfo.InvariantCulture),
            Low = decimal.Parse(data.CandleData.LowPrice, CultureInfo.InvariantCulture),
            Close = decimal.Parse(data.CandleData.ClosePrice, CultureInfo.InvariantCulture),
            Volume = decimal.Parse(data.CandleData.Volume, CultureInfo.InvariantCulture),
            CloseTime = data.ToDateTime()
        };
    }
}
