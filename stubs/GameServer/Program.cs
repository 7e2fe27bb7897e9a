// Stand-in for the game's server: the console program. It listens on loopback at the port of
// GAME_SERVER_URL (default 8087) and serves the data/ folder of the repository.
using System;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			int port = string.IsNullOrEmpty(url) ? 8087 : new Uri(url).Port;
			Server server = new Server(Server.FindDataFolder());
			server.Start(port);
			System.Console.WriteLine("Game server stand-in on " + server.Url + " serving " + server.DataFolder + " (Ctrl+C ends it)");
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
	}
}
