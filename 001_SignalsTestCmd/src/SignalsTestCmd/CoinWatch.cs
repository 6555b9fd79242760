/*
 * Holds the watch state for one trading pair: its kline interval, the candlesticks fetched for it,
 * the analysis reports built from them, and an event for trade price updates.
 */
using BinanceExchange.API.Client;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;
using BinanceExchange.API.Websockets;
using System;

namespace SignalsTest
{
    public class CoinWatch
    {
        public string pair;
        public KlineInterval interval;
        public List<KlineCandleStickResponse> candles;
        public List<TAReport> reports;
        public event EventHandler<BinanceTradeData> PriceUpdated;
    }
}
