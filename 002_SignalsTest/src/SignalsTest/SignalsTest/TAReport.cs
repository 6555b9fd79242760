/*
 * Computes indicator values at one candle index: an SMA and an EMA for each requested period, a
 * 12/26 MACD with a 9-period signal line, a 100-period ATR and a five-step average close change.
 */
using System.Collections.Generic;
using System.Linq;
using BinanceExchange.API;
using BinanceExchange.API.Models;
using BinanceExchange.API.Models.Response;
using BinanceExchange.API.Enums;

namespace SignalsTest;
using static Indicators;

public class TAReport {
	public Dictionary<int, decimal> SMAs;
	public Dictionary<int, decimal> EMAs;
	public decimal MACD;
	public decimal EMACD;
	public decimal ATR;
	public decimal AVGDiff;
	
	public static TAReport Generate(List<KlineCandleStickResponse> response, int index, int[] smaPeriods, int[] emaPeriods) {
		const int macdPeriod = 100;

		var sma = new Dictionary<int, decimal>();
		var ema = new Dictionary<int, decimal>();
		// Left all zero, so getATR seeds from raw true ranges rather than from a previous ATR.
		var atr = new decimal[100];

		for(int i = 0; i < smaPeriods.Length; i++) {
			var period = smaPeriods[i];
			sma.Add(period, getSMA(response, index, period));
		}

		for(int i = 0; i < emaPeriods.Length; i++) {
			var period = emaPeriods[i];
			ema.Add(period, getEMA(response, index, index - period, period));
		}

		var macd = new decimal[macdPeriod];
		
		macd[0] = getMACD(response, 12, 26, index);
		// macd[0] is the newest value; slots that would reach before the first candle stay zero.
		for(int i = 1; i < macd.Length && index - i >= 0; i++) {
			macd[i] = getMACD(response, 12, 26, index - i);
		}

		// Reversed so the oldest value comes first and the last position holds the current MACD.
		var signal = getEMA(macd.Reverse().ToList(), macd.Length - 1, 0, 9);

		var currentAtr = getATR(response, 100, index, atr);

		var avgDiff = getAvgDiff(response, index);

		return new TAReport {
			SMAs = sma,
			EMAs = ema,
			MACD = macd[0],
			EMACD = signal,
			ATR = currentAtr,
			AVGDiff = avgDiff
		};
	}
}
