// Stand-in for the game's server: the console program. It listens on loopback at the port of
// GAME_SERVER_URL (default 8087) and serves the data/ folder of the repository. GAME_SERVER_MAINTENANCE
// ("from,to", minutes after the start) gives it a maintenance window.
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
			string maintenance = Environment.GetEnvironmentVariable("GAME_SERVER_MAINTENANCE");
			if (!string.IsNullOrEmpty(maintenance))
			{
				string[] minutes = maintenance.Split(',');
				server.MaintenanceDown = DateTime.UtcNow.AddMinutes(double.Parse(minutes[0], System.Globalization.CultureInfo.InvariantCulture));
				server.MaintenanceUp = DateTime.UtcNow.AddMinutes(double.Parse(minutes[1], System.Globalization.CultureInfo.InvariantCulture));
			}
			server.Start(port);
			System.Console.WriteLine("Game server stand-in on " + server.Url + " serving " + server.DataFolder + " (Ctrl+C ends it)");
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
	}
}
