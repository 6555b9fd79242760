using System;
using System.Collections.Generic;
using BinanceExchange.API.Websockets;
using BinanceExchange.API.Enums;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Models.WebSocket;
using BinanceExchange.API.Caching;

namespace SignalsTest;
public class CoinWatch {
	//The pair this class is designed to watch (update price).
	public string pair;
	//The interval the klines should be set to.
	public KlineInterval interval;
	//The latest klines for this ticker (pair/interval).
	public List<KlineCandleStickResponse> candles;

	//Called when the price has been updated.
	public event EventHandler<BinanceTradeData> PriceUpdated;

	internal async void StartWatch() {
		//Get most recent klines.
		var response = await Brian.Client.GetKlinesCandlesticks(new BinanceExchange.API.Models.Request.GetKlinesCandlesticksRequest { Symbol = pair, Interval = interval });
		this.candles = new List<KlineCandleStickResponse>(response);

		//Watch the pair for new klines.
		Brian.BinanceWebSocketClient.ConnectToKlineWebSocket(pair, interval, data => {
			var newKline = Utils.KlineToResponse(data);
			if(candles[candles.Count - 1].OpenTime != newKline.OpenTime) {
				//This is a new kline.
				candles.Add(Utils.KlineToResponse(data));
			} else {
				//This is an old kline, that has just been updated.
				candles[candles.Count - 1] = Utils.KlineToResponse(data);
			}
		});

		var combinedCache = new BinanceCacheManager(Brian.Client).WithKlineCache(pair, interval);
		combinedCache.StartWatchingCombined((obj) => {
			//Send an event anytime the price has been updated.
			PriceUpdated?.Invoke(this, obj.PriceUpdate);
		});
	}
}
