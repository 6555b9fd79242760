// Stand-in for the servers that can't be reached from here, in one local process on the address given with
// --urls: the exchange (klines over HTTP, ticker and kline streams over WebSocket), read from the CSV files
// {SYMBOL}_{interval}.csv (open_time,open,high,low,close,volume) in the folder --data, and the Telegram Bot API
// (sendMessage, sendPhoto), which prints one line a call and keeps the photos in the folder --photos.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
var data = app.Configuration["data"] ?? Path.Combine(app.Environment.ContentRootPath, "data");
var photos = app.Configuration["photos"] ?? Path.Combine(app.Environment.ContentRootPath, "photos");
app.UseWebSockets();

//[openTimeMs, "open", "high", "low", "close", "volume", closeTimeMs], read anew on each call.
List<object[]> Klines(string file, string interval)
{
    long ms = int.Parse(interval[..^1]) * interval[^1] switch { 'm' => 60_000L, 'h' => 3_600_000L, _ => 86_400_000L };
    return File.ReadAllLines(file).Skip(1).Where(line => line.Trim() != "").Select(line =>
    {
        var cells = line.Split(',');
        long open = DateTimeOffset.Parse(cells[0]).ToUnixTimeMilliseconds();
        return new object[] { open, cells[1], cells[2], cells[3], cells[4], cells[5], open + ms - 1 };
    }).ToList();
}

app.MapGet("/api/v1/klines", (string symbol, string interval, int? limit, long? endTime) =>
{
    var file = Path.Combine(data, $"{symbol}_{interval}.csv");
    if (!File.Exists(file)) return Results.BadRequest(new { code = -1121, msg = "Invalid symbol." });
    return Results.Json(Klines(file, interval).Where(k => endTime == null || (long)k[0] <= endTime).TakeLast(limit ?? 500));
});

//ws/{symbol}@ticker and ws/{symbol}@kline_{interval}: the newest row once a second.
app.Map("/ws/{stream}", async (HttpContext context, string stream) =>
{
    var symbol = stream.Split('@')[0].ToUpperInvariant();
    var interval = stream.Contains("@kline_") ? stream.Split("@kline_")[1] : null;
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        return;
    }
    using var socket = await context.WebSockets.AcceptWebSocketAsync();
    //A symbol with no data file gets no messages, until its file is there.
    for (; socket.State == WebSocketState.Open && !context.RequestAborted.IsCancellationRequested; await Task.Delay(1000))
    {
        var file = interval != null ? Path.Combine(data, $"{symbol}_{interval}.csv")
            : Directory.GetFiles(data, $"{symbol}_*.csv").Order().FirstOrDefault();
        if (!File.Exists(file)) continue;
        var k = Klines(file, interval ?? Path.GetFileNameWithoutExtension(file).Split('_')[1])[^1];
        object message = interval == null ? new { s = symbol, a = k[4] }
            : new { s = symbol, k = new Dictionary<string, object> { ["t"] = k[0], ["T"] = k[6], ["o"] = k[1], ["h"] = k[2],
                ["l"] = k[3], ["c"] = k[4], ["v"] = k[5], ["x"] = (long)k[6] < DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() } };
        await socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(message), WebSocketMessageType.Text, true, default);
    }
});

app.MapMethods("/{bot}/sendMessage", new[] { "GET", "POST" }, async (HttpRequest request) =>
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
    string Field(string name) => form?[name].FirstOrDefault() ?? request.Query[name];
    Console.WriteLine($"sendMessage {Field("chat_id")} {Field("text")}");
    return Results.Json(new { ok = true, result = new { chat = new { id = Field("chat_id") }, text = Field("text") } });
});

//multipart: photo, caption, chat_id (a photo part may come without a file name, so it is read raw)
app.MapPost("/{bot}/sendPhoto", async (HttpRequest request) =>
{
    var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value!, request.Body);
    var fields = new Dictionary<string, byte[]>();
    for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
    {
        using var body = new MemoryStream();
        await section.Body.CopyToAsync(body);
        fields[HeaderUtilities.RemoveQuotes(section.GetContentDispositionHeader()!.Name).Value!] = body.ToArray();
    }
    var chat = Encoding.UTF8.GetString(fields.GetValueOrDefault("chat_id", []));
    Directory.CreateDirectory(photos);
    var path = Path.Combine(photos, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}.png");
    await File.WriteAllBytesAsync(path, fields["photo"]);
    Console.WriteLine($"sendPhoto {chat} {path}");
    return Results.Json(new { ok = true, result = new { chat = new { id = chat }, caption = Encoding.UTF8.GetString(fields.GetValueOrDefault("caption", [])) } });
});

app.Run();
