/*
 * Builds one Binance spot-market client, shared through a static property, from the
 * BINANCE_API_KEY and BINANCE_SECRET_KEY configuration sections.
 */
using BinanceExchange.API.Client;
using BinanceExchange.API;
using Microsoft.Extensions.Configuration;

namespace SignalsTest;
public partial class Brian {
    /// <summary>
    /// Created once, on first use of the class; AutoTimestamp lets the client add request
    /// timestamps itself.
    /// </summary>
    public static BinanceClient Client { get; } = new BinanceClient(new ClientConfiguration {
        ApiKey = configuration.GetSection("BINANCE_API_KEY").Value,
        SecretKey = configuration.GetSection("BINANCE_SECRET_KEY").Value,
        TradeMode = TradeMode.SPOT,
        AutoTimestamp = true,
        ExchangeType = ExchangeType.REGULAR
    });
}
