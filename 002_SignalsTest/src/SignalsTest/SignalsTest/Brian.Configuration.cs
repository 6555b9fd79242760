using BinanceExchange.API.Websockets;
using Microsoft.Extensions.Configuration;

namespace SignalsTest;
public partial class Brian {
    //Read on each use: static initialisers of the two partial files run in no set order.
    internal static IConfiguration configuration => new ConfigurationBuilder().AddEnvironmentVariables().Build();

    public static InstanceBinanceWebSocketClient BinanceWebSocketClient => new InstanceBinanceWebSocketClient(Client);
}
