using System;
using System.Collections.Generic;
using System.Linq;
using BinanceExchange.API.Models.Response;

public static class Indicators {
    /// <summary>
    /// Averages the closes in the window ending at curIndex. It always divides by interval, even
    /// when startIndex or the list start leaves fewer values: interval 3 at curIndex 1 sums two
    /// closes and divides by 3.
    /// </summary>
    public static decimal getSMA(List<KlineCandleStickResponse> responses, int curIndex, int interval, int startIndex = 0) {
        if(interval > responses.Count)
            throw new Exception("Too few values to calculate SMA!");

        decimal total = 0;
        for(int i = Math.Max(startIndex, curIndex - interval + 1); i <= curIndex && i < responses.Count; i++) {
            total += responses[i].Close;
        }

        return total / interval;
    }

    public static decimal getSMA(List<decimal> responses, int curIndex, int interval, int startIndex = 0) {
        if(interval > responses.Count)
            throw new Exception("Too few values to calculate SMA!");

        decimal total = 0;
        for(int i = Math.Max(startIndex, curIndex - interval + 1); i <= curIndex && i < responses.Count; i++) {
            total += responses[i];
        }

        return total / interval;
    }

    public static decimal getEMA(List<KlineCandleStickResponse> responses, int curIndex, int startIndex, int periods, decimal? prevEma = null) {
        decimal sum = 0;
        // Smoothing weight, e.g. periods 9 gives 2/10 = 0.2 for the new close.
        decimal mult = 2M / (periods + 1M);

        // With no previous EMA, the seed is the mean of up to periods closes before curIndex.
        // curIndex 5 with periods 12 averages closes 0 to 4. At curIndex 0 the seed is that
        // candle's own close.
        if(prevEma == null) {
            for(int i = Math.Max(0, curIndex - periods); i < curIndex; i++) {
                sum += responses[i].Close;
            }

            prevEma = curIndex > 0 ? sum / Math.Min(periods, curIndex) : responses[curIndex].Close;
        }

        decimal newVal = (responses[curIndex].Close * mult) + ((decimal)prevEma * (1M - mult));
        return newVal;
    }

    public static decimal getEMA(List<decimal> responses, int curIndex, int startIndex, int periods) {
        decimal sum = 0;
        decimal mult = 2M / (periods + 1M);

        for(int i = Math.Max(startIndex, curIndex - periods); i < curIndex; i++) {
            sum += responses[i];
        }

        // Divides by periods even when startIndex or the list start leaves fewer values in the
        // sum.
        decimal prevEma = sum / periods;

        decimal newVal = (responses[curIndex] * mult) + (prevEma * (1M - mult));
        return newVal;
    }

    public static decimal getMACD(List<KlineCandleStickResponse> responses, int shortPeriod, int longPeriod, int curIndex) {
        // Both EMAs are freshly seeded from earlier closes on every call, so each MACD value does
        // not depend on earlier results.
        var macd = (getEMA(responses, curIndex, curIndex - shortPeriod, shortPeriod) -
                    getEMA(responses, curIndex, curIndex - longPeriod, longPeriod));

        return macd;
    }

    public static decimal getATR(List<KlineCandleStickResponse> responses, int period, int curIndex, decimal[] prevATRs) {
        // This also keeps responses[i - 1] in range, because the first i used is curIndex -
        // period, which is at least 1 here.
        if(curIndex - period <= 0) {
            return 0;
        }

        decimal atr;

        // A zero in prevATRs[period - 1] means there is no cached value, so the ATR is seeded from
        // the mean true range of the period candles before curIndex. prevATRs needs at least
        // period elements.
        if(prevATRs[period - 1] == 0) {
            decimal sum = 0;

            for(int i = curIndex - period; i < curIndex; i++) {
                var current = responses[i];
                var prev = responses[i - 1];

                var d1 = current.High - current.Low;         //The difference between the high and low for the current kline
                var d2 = Math.Abs(prev.Close - current.High);  //The absoulte value difference between the close of the previous kline and the high of the current kline
                var d3 = Math.Abs(prev.Close - current.Low);   //The absoulte value difference between the close of the previous kline and the low of the current kline

                sum += Math.Max(Math.Max(d1, d2), d3);
            }

            atr = sum / period;
        }
        else
            atr = prevATRs[period-1];

        var k = responses[curIndex];
        var ki1 = responses[curIndex - 1];

        var kd1 = k.High - k.Low;         //The difference between the high and low for the current kline
        var kd2 = Math.Abs(ki1.Close - k.High);  //The absoulte value difference between the close of the previous kline and the high of the current kline
        var kd3 = Math.Abs(ki1.Close - k.Low);   //The absoulte value difference between the close of the previous kline and the low of the current kline
        
        var highDiff = Math.Max(Math.Max(kd1, kd2), kd3);         //Largest difference

        // Smoothed update: with period 14, atr 2 and true range 4 this gives (26 + 4) / 14 ≈ 2.14.
        return ((atr * (period - 1)) + highDiff) / period;
    }

    /// <summary>
    /// Determines if the MACD line has crossed the signal line recently.
    /// </summary>
    /// <param name="MACDs">An array of MACD float values.</param>
    /// <param name="Signals">An array of signal float values.</param>
    /// <returns>True if MACD line has crossed the signal line recently, false otherwise.</returns>
    public static bool didMACDLineCrossSignalLine(decimal[] MACDs, decimal[] Signals, int index, int period = 7, decimal threshold = 0.1M) {
        //Look for the point where MACD crossed the signal line
        for(int i = 0; i < period; i++) {
            // This keeps the i + 1 look-back in range.
            if(index - i - 1 >= 0) {
                var thisDiff = Math.Abs(MACDs[index - i] - Signals[index - i]);

                if(thisDiff < threshold) {
                    //If at one point we reach a minimum, the cross happened
                    var diffOld = Math.Abs(MACDs[index - i - 1] - Signals[index - i - 1]);
                    // Walks further back from the near-touch point and returns true as soon as an
                    // older gap is wider than the newer one next to it. On the first pass both
                    // gaps are the same point.
                    for(int j = 1; ((index - i - j - 1) >= 0) && j < period; j++) {
                        var diffNew = Math.Abs(MACDs[index - i - j] - Signals[index - i - j]);
                        if(diffNew > diffOld) {
                            return true;
                        }
                        diffOld = diffNew;
                    }
                }
            }
        }
        return false;
    }

    public static decimal getAvgDiff(List<KlineCandleStickResponse> responses, int i) {
        // Mean absolute close change over the last five steps. Indices clamp at 0, so for i = 2
        // three steps add 0 but the divisor stays 5.
        var result =  (Math.Abs(responses[i].Close - responses[Math.Max(0, i - 1)].Close)
            + Math.Abs(responses[Math.Max(0, i - 1)].Close - responses[Math.Max(0, i - 2)].Close)
            + Math.Abs(responses[Math.Max(0, i - 2)].Close - responses[Math.Max(0, i - 3)].Close)
            + Math.Abs(responses[Math.Max(0, i - 3)].Close - responses[Math.Max(0, i - 4)].Close)
            + Math.Abs(responses[Math.Max(0, i - 4)].Close - responses[Math.Max(0, i - 5)].Close)) / 5;

        return result;
    }
}
