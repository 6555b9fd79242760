/*
 * Adds a toJson extension that serializes a TAReport with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using SignalsTest;

public static class CustomExtensions
{
    public static string toJson(this TAReport report) => JsonConvert.SerializeObject(report);
}
