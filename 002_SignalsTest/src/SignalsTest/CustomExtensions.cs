/*
 * Builds a JSON object string from a TAReport by hand: one "SMA{period}" and one "EMA{period}" key
 * per dictionary entry, then MACD, ATR, EMACD and AvgDiff in that fixed order.
 */
using System.Text;

public static class CustomExtensions {
    public static string toJson(this SignalsTest.TAReport report) {
        var sb = new StringBuilder();
        sb.Append('{');

        foreach(var sma in report.SMAs) {
            // A 20-period entry with value 1.5 becomes "SMA20" : 1.5, followed by a comma.
            var smaStr = $"\"SMA{sma.Key}\" : {sma.Value}";
            sb.Append(smaStr);
            sb.Append(',');
        }

        var emaFormat = "\"EMA{0}\" : {1}";
        foreach(var ema in report.EMAs) {
            var emaStr = string.Format(emaFormat, ema.Key, ema.Value);
            sb.Append(emaStr);
            sb.Append(',');
        }

        var macdStr = $"\"MACD\" : {report.MACD}";
        sb.Append(macdStr);
        sb.Append(',');

        var atrStr = $"\"ATR\" : {report.ATR}";
        sb.Append(atrStr);
        sb.Append(',');

        var emacdStr = $"\"EMACD\" : {report.EMACD}";
        sb.Append(emacdStr);
        sb.Append(',');

        // Last entry, so no comma follows it.
        var avgDiffStr = $"\"AvgDiff\" : {report.AVGDiff}";
        sb.Append(avgDiffStr);

        sb.Append('}');

        return sb.ToString();
    }
}
