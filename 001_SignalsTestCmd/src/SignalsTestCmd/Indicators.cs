/*
 * Computes technical-analysis values over candle lists or plain decimal lists, one index per call,
 * so a caller walking a candle list builds a per-candle series. The moving-average helpers average
 * a window ending at curIndex. The EMA helpers recurse back to startIndex. getATR keeps its
 * rolling window in the list the caller passes. getMACD reads EMA7, EMA25 and EMACD already stored
 * on the TAReport at curIndex - 1, so that entry must be filled first.
 */
using BinanceExchange.API.Models.Response;

public static class Indicators
{
    public static decimal getSMA(List<KlineCandleStickResponse> responses, int curIndex, int interval, int startIndex = 0)
    {
        // Before a full window exists, the first close stands in for the average; e.g. interval 7
        // at curIndex 3 returns responses[0].Close.
        if (curIndex < interval - 1) return responses[0].Close;

        // Once the guard has passed, curIndex - interval + 1 is at least 0, so with the default
        // startIndex of 0 the offset is 0. The window is then the interval values ending at
        // curIndex; e.g. curIndex 10 with interval 7 averages indices 4 through 10.
        int startOffset = Math.Min(curIndex - interval + 1, startIndex);
        decimal avg = responses.GetRange(curIndex + startOffset - interval + 1, interval).Average(t => t.Close);
        return avg;
    }
    /// <summary>
    /// Same window rule as the candle overload, applied to plain values.
    /// </summary>
    public static decimal getSMA(List<decimal> responses, int curIndex, int interval, int startIndex = 0)
    {
        if(curIndex < interval - 1) return responses[0];

        int startOffset = Math.Min(curIndex - interval + 1, startIndex);
        decimal avg = responses.GetRange(curIndex + startOffset - interval + 1, interval).Average(t => t);
        return avg;
    }
    public static decimal getEMA(List<KlineCandleStickResponse> responses, int curIndex, int startIndex, int periods, decimal? prevEma = null)
    {
        // The recursion walks from curIndex down to startIndex, and the base case seeds the chain
        // with prevEma, or 0 when it is null. For example, with periods 7 the factor is 2/8 =
        // 0.25, so a first close of 100 with no seed gives 25.
        int offset = curIndex - startIndex;
        if (offset <= 0)
        {
            decimal prevEma_ = prevEma ?? 0;
            decimal next = prevEma_ + 2.0m / (periods + 1.0m) * (responses[curIndex].Close - prevEma_);
            return next;
        }
        // Each call recomputes the whole chain back to startIndex, so calling this for every index
        // of an n-candle list does work growing with n squared.
        decimal prev = getEMA(responses, curIndex - 1, startIndex, periods, prevEma);
        return prev + 2.0m / (periods + 1.0m) * (responses[curIndex].Close - prev);
    }
    public static decimal getEMA(List<decimal> responses, int curIndex, int startIndex, int periods)
    {
        int offset = curIndex - startIndex;
        // Here the seed is the first value itself, not a blend, so getEMA(list, 0, 0, p) returns
        // list[0].
        if (offset <= 0)
            return responses[0];
        decimal prev = getEMA(responses, curIndex - 1, startIndex, periods);
        return prev + 2.0m / (periods + 1.0m) * (responses[curIndex] - prev);
    }
    public static decimal getMACD(List<SignalsTest.TAReport> responses, int shortPeriod, int longPeriod, int curIndex)
    {
        // The smoothing factor is 2/10 = 0.2 and curIndex must be at least 1. For example, a
        // previous EMA7 - EMA25 of 1.0 and a previous EMACD of 0.5 give 0.5 + 0.2 * 0.5 = 0.6.
        decimal prevMACD = responses[curIndex - 1].EMA7 - responses[curIndex - 1].EMA25;
        decimal prevEMACD = responses[curIndex - 1].EMACD;
        decimal nextEMACD = prevEMACD + (2 / (9.0m + 1.0m)) * (prevMACD - prevEMACD);
        return nextEMACD;
    }
    public static decimal getATR(List<KlineCandleStickResponse> responses, int period, int curIndex, List<decimal> prevATRs)
    {
        //wildlers3 implementation
        decimal tr = responses[curIndex].High - responses[curIndex].Low;
        decimal? x = null, y = null;
        if(curIndex > 0)
        {
            // The true range is the largest of high - low and the high's and low's distances from
            // the previous close. For example, high 105, low 100 and previous close 98 give max(5,
            // 7, 2) = 7.
            x = Math.Abs(responses[curIndex].High - responses[curIndex - 1].Close);
            y = Math.Abs(responses[curIndex].Low - responses[curIndex - 1].Close);
        }
        if (x is not null && tr < x)
            tr = (decimal)x;
        if(y is not null && tr < y)
            tr = (decimal)y;
        // The caller's list is changed: the new range is appended and, once the list is full, its
        // oldest entry is dropped.
        prevATRs.Add(tr);
        decimal atr = 0;
        // Returns 0 until the list holds at least period values, then the mean of the last period
        // values.
        if (prevATRs.Count >= period)
        {
            atr = prevATRs.GetRange(prevATRs.Count - period, period).Average();
            prevATRs.RemoveAt(0);
        }
        return atr;
    }
    public static decimal getRSI(List<KlineCandleStickResponse> responses, int index, int period = 14)
    {
        // Index 0 or an index past the end returns -1 rather than an RSI.
        if (index <= 0 || index >= responses.Count)
            return -1;

        // The window holds up to period closes ending at index, fewer near the start of the list.
        int start = Math.Max(0, index - period + 1);

        List<decimal> prices = new();
        for (int i = start; i <= index; i++)
            prices.Add(responses[i].Close);

        //wildlers3 implementation
        if(index > start)
        {
            decimal[] pctMoves = new decimal[prices.Count - 1];
            for (int i = 1; i < prices.Count; i++)
                pctMoves[i - 1] = PctDif(prices[i - 1], prices[i]);
            decimal gains = pctMoves.Where(t => t >= 0.0m).Sum();
            decimal losses = pctMoves.Where(t => t <= 0.0m).Sum();
            // Sums are divided by period even when the window is shorter. For example, with gains
            // 6, losses -3 and period 14, RS is 2 and the RSI is 100 - 100/3 ≈ 66.67.
            decimal avgGain = gains / period;
            decimal avgLoss = losses / period;
            if (avgLoss == 0)
                return 100;
            decimal RS = Math.Abs(avgGain / avgLoss);

            return 100 - (100 / (1 + RS));
        }

        // Reached only when the window holds a single close, e.g. with period 1.
        return 100 * 0.666m;
    }
    /// <summary>
    /// Percentage change from a to b; e.g. a 100 and b 105 give 5. An a of 0 throws
    /// DivideByZeroException.
    /// </summary>
    static decimal PctDif(decimal a, decimal b) => -((a - b) / a) * 100;
    public static bool didMACDLineCrossSignalLine(decimal[] MACDs, decimal[] Signals, int index, int period = 7, decimal threshold = 0.1m)
    {
        // index must exceed period so that the window and index - 1 are both in range.
        if (index - period <= 0 || index >= Signals.Length || index >= MACDs.Length)
            return false;

        decimal curSig = Signals[index];
        decimal curMacd = MACDs[index];

        int start = Math.Max(0, index - period + 1);
        decimal[] sigRange = Signals[start..(index + 1)];
        decimal[] macdRange = MACDs[start..(index + 1)];

        decimal sigAvg = sigRange.Average();
        decimal macdAvg = macdRange.Average();
        decimal sigMacdAvg = (sigAvg + macdAvg) / 2;

        //no significant difference between recent levels
        if(Math.Abs(sigAvg - macdAvg) < Math.Abs(sigMacdAvg * threshold))
        {
            //check if we've crossed
            bool firstTime = curMacd < curSig && MACDs[index - 1] > Signals[index - 1];
            // Both comparisons are strict, so an exact tie at either index counts as no cross.
            bool secondTime = curMacd > curSig && MACDs[index - 1] < Signals[index - 1];
            return firstTime || secondTime;
        }
        return false;
    }
    public static decimal getAvgDiff(List<KlineCandleStickResponse> responses, int i)
    {
        decimal curAvg = (responses[i].Low + responses[i].High) / 2;
        // For the first two candles the result is the current candle's high above its midpoint, in
        // percent; e.g. low 98 and high 102 give 2.
        if (i <= 1)
            return 100 * (responses[i].High - curAvg) / curAvg;
        List<decimal> avgs = new();
        // Otherwise it averages that same percentage over up to 100 candles before i, leaving
        // candle i out.
        for(int j = Math.Max(i - 100, 0); j < i; j++)
        {
            decimal Avg = (responses[j].Low + responses[j].High) / 2;
            decimal chg = Math.Max(responses[j].Low, responses[j].High) - Avg;
            decimal pct = 100 * chg / Avg;
            avgs.Add(pct);
        }
        return avgs.Average();
    }
}
