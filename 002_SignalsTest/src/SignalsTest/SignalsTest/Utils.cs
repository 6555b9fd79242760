using BinanceExchange.API.Client;
using BinanceExchange.API;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;

namespace SignalsTest;
public class Utils {
    public static int GetMinutesForInterval(KlineInterval interval) {
        switch(interval) {
            case KlineInterval.fiveMinutes:
                return 5;
            case KlineInterval.fifteenMinutes:
                return 15;
            case KlineInterval.thirtyMinutes:
                return 30;
            case KlineInterval.oneHour:
                return 60;
            case KlineInterval.fourHours:
                return 240;
            case KlineInterval.oneDay:
                return 1440;
            default:
                return 0;
        }
    }

    public static KlineCandleStickResponse KlineToResponse(BinanceKlineData data) {
        return new KlineCandleStickResponse {
            OpenTime = data.StartTime,
            OpenPrice = data.OpenPrice,
            HighPrice = data.HighPrice,
            LowPrice = data.LowPrice,
            ClosePrice = data.ClosePrice,
            OpentTimeMS = data.InitialTradeId,
            CloseTimeMS = data.LastTrade,
            QuoteAssetVolume = data.QuoteAssetVolume,
            TBAQuoteAssetVolume = data.TBAQuoteAssetVolume,
            TBBBaseAssetVolume = data.TBBBaseAssetVolume,
            TokenVolume = data.Volume,
            TradeCount = data.NumberOfTrades
        };
    }
}
