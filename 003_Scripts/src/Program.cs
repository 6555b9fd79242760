/*
 * Starts the bot: it announces the reboot, creates one CoinWatch per symbol in CoinsList, launches
 * a delayed startup check and then blocks the main thread so the process keeps running. The check
 * later reports which watches have not set kickstarted.
 */
using System;
using System.Text.Json;

using SignalsTest;

class Program
{
    static ManualResetEvent _quitEvent = new ManualResetEvent(false); 
    static List<CoinWatch> watches = new List<CoinWatch>();

    static void Main(string[] args)
    {
        Console.WriteLine("Initializing Messiah");

        Messenger.instance.SendMessage("Rebooted bot", "@ChartAlertsChannel");
        for (int i = 0; i < CoinsList.symbols.Count; i++)
        {
            var watch = new CoinWatch(CoinsList.symbols[i], i);
            watch.PriceUpdated += CoinWatch_OnPriceUpdate;
            watches.Add(watch);
        }
        // The call is not awaited, so Main reaches WaitOne at once while the check runs in the
        // background.
        CheckSuccess();
        
        _quitEvent.WaitOne();
    }

    private static async void CheckSuccess()
    {
        // Gives the watches 120000 ms, two minutes, to start before failures are counted.
        await Task.Delay(120000);
        var failedList = new List<string>();
        var commasList = "";
        foreach (var coin in watches)
        {
            if (coin.kickstarted == false)
            {
                failedList.Add(coin.pair);
                // Each name gets a trailing comma and space, so two failures give "ADAUSDT,
                // XRPUSDT, ".
                commasList += coin.pair + ", ";
            }                
        }

        string msg = $"{failedList.Count} Failed out of {watches.Count}. Failed list: \n{commasList}";
        Console.WriteLine(msg);
        Messenger.instance.SendMessage(msg, "@ChartAlertsChannel");
    }

    static void CoinWatch_OnPriceUpdate(object? sender, BinanceExchange.API.Models.WebSocket.BinanceTradeData data)
    {
        
    }
    
    
}

public static class CustomExtensions
{
    public static string toJson(this SignalsTest.TAReport report)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(report, Newtonsoft.Json.Formatting.Indented);
    }
}
