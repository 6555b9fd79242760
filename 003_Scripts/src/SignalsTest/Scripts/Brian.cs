/*
 * Holds one shared Binance REST client, built lazily from an API key and secret the first time the
 * Client property is read.
 */
using BinanceExchange.API.Client;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Websockets;
using log4net;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Request;

namespace SignalsTest
{
    public class Brian
    {
        #region Client
        private static BinanceClient m_client;
        public static BinanceClient Client
        {
            get
            {

                // Later reads skip this block and return the same instance, so the configuration
                // is built only once.
                if (m_client == null)
                {
                    var configuration = new ClientConfiguration
                    {
#warning ENTER YOUR API KEY HERE
                        ApiKey = "****",
#warning ENTER YOUR SECRET HERE
                        SecretKey = "****"
                    };

                    m_client = new BinanceClient(configuration);
                }

                return m_client;
            }
        }
        #endregion     



    }
}
