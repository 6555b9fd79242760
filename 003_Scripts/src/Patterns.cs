/*
 * Detects a candle pattern: it returns true when, within the five candles ending at the given
 * index, a bearish candle (close below open) directly follows three or more non-bearish ones.
 */
using BinanceExchange.API.Models;
using BinanceExchange.API.Models.Response;
using System.Collections.Generic;
using static Indicators;

    public static class Patterns
    {
        public static bool GetTGOR(List<KlineCandleStickResponse> responses, int curIndex)
        {
            // Below 10 the method returns false, which keeps the lookback index i - 6 at zero or
            // above.
            if (curIndex < 10) return false;

            int streak = 0;
            for (int i = curIndex - 4; i <= curIndex; i++)
            {
                if (responses[i].Close < responses[i].Open)
                {
                    // Example: up, up, up, then down at curIndex - 1 gives streak 3 at that
                    // candle, so the method returns true.
                    if (streak > 2)
                    {
                        int score = 0;
                        if (responses[i - 1].Close > responses[i - 2].Close) score += 1;
                        if (responses[i - 2].Close > responses[i - 3].Close) score += 1;
                        if (responses[i - 3].Close > responses[i - 4].Close) score += 1;
                        if (responses[i - 4].Close > responses[i - 5].Close) score += 1;
                        if (responses[i - 5].Close > responses[i - 6].Close) score += 1;

                        if (score > 2 && responses[i - 1].Close < responses[i - 1].Open)
                            return true;
                        else
                        {
                            return true;
                        }
                    }
                    else
                        streak = 0;
                }
                else
                {
                    streak += 1;
                }
            }
            return false;

        }
    }
