using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace SignalsTest;
public partial class Messenger
{
	static string baseAddress => botConfiguration.GetSection("TELEGRAM_API_URL").Value ?? "https://api.telegram.org";
	public static Messenger instance { get; } = new Messenger();

	public async Task SendMessage(string text, string chat = "@example_signals_channel") {
		//We have to do it this way since we don't have a proper script extention or a webserver.
		var url = baseAddress + botConfiguration.GetSection("BOT_KEY").Value + "/sendMessage?chat_id=" + Uri.EscapeDataString(chat ?? "") + "&text=" + Uri.EscapeDataString(text ?? "");

		//Make our request.
		var client = new HttpClient();
		var response = await client.GetAsync(url);

		//Read the response (and make what we want out of it)
		var body = await response.Content.ReadAsStringAsync();
		Console.WriteLine((int)response.StatusCode);
	}
}
