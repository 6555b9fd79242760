using Microsoft.Extensions.Configuration;

namespace SignalsTest;
public partial class Messenger
{
	//BOT_KEY is "/bot<token>"; TELEGRAM_API_URL points at another address than the Bot API's.
	static IConfiguration botConfiguration => Brian.configuration;
}
