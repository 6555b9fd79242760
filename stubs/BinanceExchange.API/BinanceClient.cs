// Stand-in for the BinanceExchange.API client library, which can't be had here: klines by an HTTP GET of the
// exchange's REST address given in the configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Binance;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Request;
using BinanceExchange.API.Models.Response;
using Newtonsoft.Json.Linq;

namespace BinanceExchange.API.Client
{
    public class ClientConfiguration
    {
        public string ApiKey { get; set; }
        public string SecretKey { get; set; }
        public bool EnableRateLimiting { get; set; }
        public RateLimiter RateLimitingPerSecond { get; set; }
        public RateLimiter RateLimitingPerMinute { get; set; }
        public string TradingApiUrl { get; set; } = Environment.GetEnvironmentVariable("BINANCE_API_URL") ?? "https://api.binance.com/";
        public string SapiApiUrl { get; set; }
        public TradeMode TradeMode { get; set; }
        public bool AutoTimestamp { get; set; }
        public ExchangeType ExchangeType { get; set; }
    }

    public class BinanceClient
    {
        static readonly HttpClient http = new HttpClient();
        internal readonly ClientConfiguration configuration;

        public BinanceClient(ClientConfiguration configuration) => this.configuration = configuration;

        public async Task<List<KlineCandleStickResponse>> GetKlinesCandlesticks(GetKlinesCandlesticksRequest request)
        {
            var url = $"{configuration.TradingApiUrl.TrimEnd('/')}/api/v1/klines?symbol={request.Symbol}&interval={request.Interval.GetStringValue()}";
            if (request.Limit != null) url += $"&limit={request.Limit}";
            if (request.EndTime != null) url += $"&endTime={new DateTimeOffset(request.EndTime.Value.ToUniversalTime()).ToUnixTimeMilliseconds()}";

            using (var response = await http.GetAsync(url))
            {
                response.EnsureSuccessStatusCode();
                //[openTimeMs, "open", "high", "low", "close", "volume", closeTimeMs, ...]
                return JArray.Parse(await response.Content.ReadAsStringAsync()).Select(k => new KlineCandleStickResponse
                {
                    OpenTime = FromMilliseconds((long)k[0]),
                    Open = (decimal)k[1],
                    High = (decimal)k[2],
                    Low = (decimal)k[3],
                    Close = (decimal)k[4],
                    Volume = (decimal)k[5],
                    CloseTime = FromMilliseconds((long)k[6]),
                }).ToList();
            }
        }

        internal static DateTime FromMilliseconds(long ms) => DateTimeOffset.FromUnixTimeMilliseconds(ms).UtcDateTime;
    }
}
