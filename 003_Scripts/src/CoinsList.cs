/*
 * Provides one shared, mutable list of trading pair symbols for the rest of the program.
 */
using System.Collections.Generic;

public static class CoinsList
{
    /// <summary>
    /// Program builds one CoinWatch per entry in this order and passes each entry's position as the
    /// watch index.
    /// </summary>
    public static List<string> symbols = new List<string>
    {
        "BTCUSDT",
        "ADAUSDT",
        "XRPUSDT",
        "XLMUSDT",
        "SOLUSDT",
        "AVAXUSDT",
        "VIRTUALUSDT",
        "ENAUSDT",
        "HIVEUSDT",
        "STEEMUSDT",
        "MOVEUSDT",
        "DOGEUSDT",
        "SHIBAUSDT",
        "INUUSDT",
        "PEPEUSDT",
        "AIXBTUSDT",
        "RLCUSDT",
        "ACTUSDT",
        "CHILLGUYUSDT",
        "STGUSDT",
        "ONEUSDT",
        "LINKUSDT",
        "ARUSDT",
        "RUNEUSDT",
        "USUALUSDT",
        "ZKUSDT",
        "JUPUSDT",
        "LUNAUSDT",
        "DUSKUSDT",
        "SUIUSDT"
    };
}
