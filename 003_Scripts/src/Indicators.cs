/*
 * Computes trading indicators over a price series, either kline candles (using each Close) or
 * plain decimals, always at one index and looking backwards from it. The moving averages average a
 * fixed window, while the exponential averages recurse down to index 0 and start from 0 there.
 * getMACD is the difference of two exponential averages at the same index. getATR needs the caller
 * to keep the list of earlier ATR results and pass it back in. The RSI, cross and difference
 * helpers read only candles at or before the given index.
 */
using BinanceExchange.API.Models;
using BinanceExchange.API.Models.Response;
using System;
using System.Collections.Generic;
using System.Linq;

    public static class Indicators
    {
        /// <summary>
        /// Sums Close over interval entries ending at curIndex, with indexes below 0 adding 0 while
        /// the divisor stays interval, so early values are pulled toward zero: interval 3, curIndex
        /// 1, closes 10 and 20 gives (20+10+0)/3 = 10. An interval of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public static decimal getSMA(List<KlineCandleStickResponse> responses, int curIndex, int interval, int startIndex = 0)
        {
            decimal SMA = 0;
            for (int i = 0; i < interval; i++)
            {
                SMA += (curIndex - i >= 0 ? responses[curIndex - i].Close : 0);
            }
            return SMA / interval;
        }
        /// <summary>
        /// Same windowed average as the candle overload, over raw decimals.
        /// </summary>
        public static decimal getSMA(List<decimal> responses, int curIndex, int interval, int startIndex = 0)
        {
            decimal SMA = 0;
            for (int i = 0; i < interval; i++)
            {
                SMA += (curIndex - i >= 0 ? responses[curIndex - i] : 0);
            }
            return SMA / interval;
        }

        /// <summary>
        /// The value at curIndex is Close times weighting plus the value at curIndex-1 times
        /// (1-weighting), found by recursion that returns 0 at index 0. So the average is seeded
        /// with 0, and each call walks back one index per level: periods 9 gives weighting 0.2.
        /// </summary>
        public static decimal getEMA(List<KlineCandleStickResponse> responses, int curIndex, int startIndex, int periods, decimal? prevEma = null)
        {
            if (curIndex < 1) return 0;
            // Ends the recursion once it is more than 1500 steps below startIndex, which bounds
            // stack depth and treats older history as 0.
            if (startIndex - curIndex > 1500) return 0;
            if (curIndex >= responses.Count) return 0;

            var weighting = 2m / (periods + 1);

            var curEma = responses[curIndex].Close * weighting;
            var prevEmacalc = getEMA(responses, curIndex - 1, startIndex, periods) * (1 - weighting);

            return curEma + prevEmacalc;
        }

        /// <summary>
        /// Recursive exponential average over raw decimals, with the same seed of 0 and the same
        /// depth bound.
        /// </summary>
        public static decimal getEMA(List<decimal> responses, int curIndex, int startIndex, int periods)
        {
            if (curIndex < 1) return 0;
            if (startIndex - curIndex > 1500) return 0;
            if (curIndex >= responses.Count) return 0;

            var weighting = 2m / (periods + 1);

            var curEma = responses[curIndex] * weighting;
            var prevEmacalc = getEMA(responses, curIndex - 1, startIndex, periods) * (1 - weighting);

            return curEma + prevEmacalc;
        }

        /// <summary>
        /// Short-period minus long-period exponential average, both taken at curIndex. Passing
        /// curIndex as startIndex lets each chain reach back at most about 1500 candles.
        /// </summary>
        public static decimal getMACD(List<KlineCandleStickResponse> responses, int shortPeriod, int longPeriod, int curIndex)
        {
            return (getEMA(responses, curIndex, curIndex, shortPeriod)
                  - getEMA(responses, curIndex, curIndex, longPeriod));
        }

        /// <summary>
        /// The true range is High-Low, raised to High minus the previous Close or Low minus the
        /// previous Close if either is larger. It is then smoothed as
        /// (prevATR*(period-1)+TR)/period, where prevATRs must hold the ATR for curIndex-1 whenever
        /// it is non-empty. Example: period 14, prev 2, TR 3.4 gives (26+3.4)/14 = 2.1.
        /// </summary>
        public static decimal getATR(List<KlineCandleStickResponse> responses, int period, int curIndex, List<decimal> prevATRs)
        {
            if (curIndex <= 0 || curIndex > responses.Count) return 0;
            if (curIndex >= responses.Count) return 0;
            var TR = responses[curIndex].High - responses[curIndex].Low;
            if (curIndex > 1)
            {
                var possibleTr0 = responses[curIndex].High - responses[curIndex - 1].Close;
                var possibleTr1 = responses[curIndex].Low - responses[curIndex - 1].Close;
                if (possibleTr0 > TR)
                    TR = possibleTr0; // abs already considered
                if (possibleTr1 > TR)
                    TR = possibleTr1; // abs already considered
            }

            // Before period candles exist, the raw true range is returned unsmoothed.
            if (curIndex < period)
                return TR;


            decimal prevAtr = 0;
            if (prevATRs.Count > 0)
                prevAtr = prevATRs[curIndex - 1];

            var curAtr = ((prevAtr * (period - 1)) + TR) / period;


            return curAtr;
        }

        /// <summary>
        /// Averages up-moves and down-moves of Close over up to period steps ending at index,
        /// stopping at index 1. Then RS = 1 + up/down, with down 0 treated as 1. Example: up 2,
        /// down 1 gives RS 3 and returns 100-100/3 ≈ 66.67.
        /// </summary>
        public static decimal getRSI(List<KlineCandleStickResponse> responses, int index, int period = 14)
        {
            decimal up = 0, down = 0;
            if (index < 2) return 0;
            int sample = 0;
            for (int i = index; i > index - period && i > 0; i--)
            {
                sample++;
                up += Math.Max(0, responses[i].Close - responses[i - 1].Close);
                down += Math.Max(0, responses[i - 1].Close - responses[i].Close);
            }
            if (sample <= 0) return 0;
            up /= sample;
            down /= sample;

            decimal RS = 1.0m + up / (down == 0 ? 1 : down);

            if (RS <= 0) return 0;

            return 100 - (100 / RS);
        }

        /// <summary>
        /// True only when more than half of the period entries ending at index had MACD below
        /// Signal and MACD is above Signal at index. For period 7, that needs cc ≥ 4.
        /// </summary>
        public static bool didMACDLineCrossSignalLine(decimal[] MACDs, decimal[] Signals, int index, int period = 7, decimal threshold = 0.1m)
        {
            int cc = 0;

            if (index >= MACDs.Length || index >= Signals.Length) return false;
            if (index - period < 0) return false;

            for (int i = index; i > index - period; i--)
            {
                if (MACDs[i] < Signals[i])
                    cc++;
            }

            return cc > period / 2f && MACDs[index] > Signals[index];
        }

        /// <summary>
        /// Close at i minus the mean of the five previous closes. It returns 0 for i ≤ 10.
        /// </summary>
        public static decimal getAvgDiff(List<KlineCandleStickResponse> responses, int i)
        {
            decimal SMA5 = 0;
            if (i > 10)
            {
                for (int q = 1; q < 6; q++)
                {
                    SMA5 += responses[i - q].Close;
                }
                SMA5 /= 5;
                SMA5 = (responses[i].Close - SMA5);
            }
            return SMA5;
        }
    }
