using Binance;
using BinanceExchange.API.Client;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;
using BinanceExchange.API.Websockets;

namespace SignalsTest
{
    public class Brian
    {
        public static BinanceClient Client => _binance.Value;
        /// <summary>
        /// Lazy builds the client on the first read of Client, and its default mode runs this
        /// factory only once even if several threads read Client at the same time.
        /// </summary>
        static Lazy<BinanceClient> _binance = new(() => 
        {
            // When BINANCE_API_URL is set, it replaces the built-in endpoint for both the trading
            // and sapi base URLs.
            var apiUrl = Environment.GetEnvironmentVariable("BINANCE_API_URL") ?? "https://api4.binance.com/";
            var api = new BinanceClient(new ClientConfiguration()
            {
                EnableRateLimiting = true, //rate limiting is turned off by default
                RateLimitingPerSecond = new RateLimiter(3000, TimeSpan.FromSeconds(10), false), //the rate limitng per second
                RateLimitingPerMinute = new RateLimiter(2000, TimeSpan.FromMinutes(10), false), //the rate limitng per minute
                TradingApiUrl = apiUrl, //can change endpoint
                SapiApiUrl = $"{apiUrl}/sapi/v1/",
            });
            return api;
        });
    }
}
