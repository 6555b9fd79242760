// Stand-in for the BinanceExchange.API client library, which can't be had here: the ticker and kline streams
// over WebSocket, at the configuration's address with http(s) turned into ws(s), and the cache manager that
// watches a symbol's ticker.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BinanceExchange.API.Client;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.WebSocket;
using BinanceExchange.API.Websockets;
using Newtonsoft.Json.Linq;

namespace BinanceExchange.API.Websockets
{
    public class InstanceBinanceWebSocketClient
    {
        readonly BinanceClient client;

        public InstanceBinanceWebSocketClient(BinanceClient client) => this.client = client;

        //Messages: {"s":symbol,"a":best ask}
        public Guid ConnectToIndividualSymbolTickerWebSocket(string symbol, Action<BinanceTradeData> handler) =>
            Connect($"{symbol.ToLower()}@ticker", message => handler(new BinanceTradeData { BestAskPrice = (decimal)message["a"] }));

        //Messages: {"s":symbol,"k":{"t":openMs,"T":closeMs,"o":…,"h":…,"l":…,"c":…,"v":…,"x":final}}
        public Guid ConnectToKlineWebSocket(string symbol, KlineInterval interval, Action<BinanceKlineData> handler) =>
            Connect($"{symbol.ToLower()}@kline_{interval.GetStringValue()}", message =>
            {
                var k = message["k"];
                handler(new BinanceKlineData
                {
                    CandleData = new BinanceKline
                    {
                        OpenPrice = (string)k["o"],
                        HighPrice = (string)k["h"],
                        LowPrice = (string)k["l"],
                        ClosePrice = (string)k["c"],
                        Volume = (string)k["v"],
                        IsBarFinal = (bool)k["x"],
                        StartTime = BinanceClient.FromMilliseconds((long)k["t"]),
                        EndTime = BinanceClient.FromMilliseconds((long)k["T"]),
                    }
                });
            });

        //Reads the stream on in the background and hands each message on.
        Guid Connect(string stream, Action<JObject> onMessage)
        {
            var url = client.configuration.TradingApiUrl.TrimEnd('/');
            url = (url.StartsWith("http") ? "ws" + url.Substring(4) : url) + "/ws/" + stream;
            Task.Run(async () =>
            {
                try
                {
                    using (var socket = new ClientWebSocket())
                    using (var message = new MemoryStream())
                    {
                        await socket.ConnectAsync(new Uri(url), CancellationToken.None);
                        var buffer = new byte[8192];
                        while (socket.State == WebSocketState.Open)
                        {
                            var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                            if (result.MessageType == WebSocketMessageType.Close) break;
                            message.Write(buffer, 0, result.Count);
                            if (!result.EndOfMessage) continue;
                            onMessage(JObject.Parse(Encoding.UTF8.GetString(message.ToArray())));
                            message.SetLength(0);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{url}: {ex.Message}");
                }
            });
            // This Guid is new and tied to no connection, so the stream cannot be closed through
            // it; the library's client keeps each socket under the Guid it returns and can close
            // it by that Guid.
            return Guid.NewGuid();
        }
    }
}

namespace BinanceExchange.API.Caching
{
    public class BinanceCacheManager
    {
        readonly BinanceClient client;

        public BinanceCacheManager(BinanceClient client) => this.client = client;

        public KlineCache WithKlineCache(string symbol, KlineInterval interval) => new KlineCache(client, symbol);
    }

    public class KlineCache
    {
        readonly BinanceClient client;
        readonly string symbol;

        internal KlineCache(BinanceClient client, string symbol)
        {
            this.client = client;
            this.symbol = symbol;
        }

        public void StartWatchingCombined(Action<CombinedUpdate> handler) =>
            new InstanceBinanceWebSocketClient(client).ConnectToIndividualSymbolTickerWebSocket(symbol, data => handler(new CombinedUpdate { PriceUpdate = data }));
    }

    public class CombinedUpdate
    {
        public BinanceTradeData PriceUpdate { get; set; }
    }
}
