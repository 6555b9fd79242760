/*
 * Posts text messages and the latest chart image to a Telegram chat through the Bot API. Each call
 * uses a new HttpClient and cancels after 15 seconds. SendLastChart reads the file at
 * Picasso.lastPath, so a chart must be written before it is called.
 */
using System;
using System.Net.Mail;
using System.Net.Http;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Bson;
using System.Threading;

namespace SignalsTest
{
    /// <summary>
    /// Sends messages and charts to a telegram chat.
    /// </summary>
    public class Messenger
    {
        public async Task SendMessage(string text, string chat = "@samplechannel")
        {
            string token = "YOUR_BOT_TOKEN";
            
            // The base URL comes from TELEGRAM_API_URL if set. Chat and text are escaped into the
            // query string, and null becomes empty.
            string url = $"{Environment.GetEnvironmentVariable("TELEGRAM_API_URL") ?? "https://api.telegram.org"}/bot{token}/sendMessage?chat_id={Uri.EscapeDataString(chat ?? "")}&text={Uri.EscapeDataString(text ?? "")}";
            using var client = new HttpClient();
            var cts = new CancellationTokenSource();
            // On timeout PostAsync throws TaskCanceledException, which is caught below, so the
            // method returns quietly.
            cts.CancelAfter(TimeSpan.FromSeconds(15));
            try
            {
                // Every parameter is in the query string, so the body is null and the status is
                // not checked.
                HttpResponseMessage response = await client.PostAsync(url, null, cts.Token);
                response.Dispose();
            }
            catch(TaskCanceledException ex)
            {

            }
            
        }
        public async Task SendLastChart(string chat = "@samplechannel")
        {
            string token = "YOUR_BOT_TOKEN";

            string url = $"{Environment.GetEnvironmentVariable("TELEGRAM_API_URL") ?? "https://api.telegram.org"}/bot{token}/sendPhoto";
            using var client = new HttpClient();
            var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(15));

            try
            {
                using (var Content = new MultipartFormDataContent())
                {
                    // File.OpenRead throws if no file exists at that path, and that exception is
                    // not caught here.
                    Content.Add(new StreamContent(File.OpenRead(Picasso.lastPath)), "photo");
                    Content.Add(new StringContent(""), "caption");
                    Content.Add(new StringContent(chat), "chat_id");
                    using (var Response = await client.PostAsync(url, Content, cts.Token))
                    {
                        // A non-success status throws HttpRequestException to the caller.
                        Response.EnsureSuccessStatusCode();
                    }
                }
            }
            catch (TaskCanceledException ex)
            {

            }
        }

        public static Messenger instance => _msgr.Value;
        /// <summary>
        /// Lazy builds one shared instance on first access.
        /// </summary>
        static Lazy<Messenger> _msgr = new(() => new());
    }
}
