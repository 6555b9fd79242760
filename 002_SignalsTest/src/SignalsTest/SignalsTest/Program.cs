/*
 * Watches the first argument's pair (BTCUSDT by default) on fifteen-minute candles and, on each
 * price update, messages a JSON report on the newest candle while the form runs.
 */
using System;
using System.Windows.Forms;
using BinanceExchange.API.Enums;

namespace SignalsTest;
static class Program {
	[STAThread]
	static void Main(string[] args) {
		var watch = new CoinWatch { pair = args.Length > 0 ? args[0] : "BTCUSDT", interval = KlineInterval.FifteenMinutes };
		int[] periods = { 7, 12, 25 };
		watch.PriceUpdated += (sender, data) => Messenger.instance.SendMessage(TAReport.Generate(watch.candles, watch.candles.Count - 1, periods, periods).toJson());
		watch.StartWatch();

		Application.Run(new Form1());
	}
}
