// Stand-in for the game's servers: the exe's start (--port N, --seed FILE, --new-player).
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string dir = AppContext.BaseDirectory;
			string seed = Path.Combine(dir, "seed.json");
			int port = new Uri((string)JObject.Parse(File.ReadAllText(Path.Combine(dir, "ServerConfig.json")))["gameServerURL"]).Port;
			bool newPlayer = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length)
					port = int.Parse(args[++i]);
				else if (args[i] == "--seed" && i + 1 < args.Length)
					seed = args[++i];
				else if (args[i] == "--new-player")
					newPlayer = true;
			}

			GameServer server = new GameServer(seed);
			// No device owns the seeded player (no udid is empty): the first to sign in has none yet.
			if (newPlayer)
				server.State.PlayerUdid = string.Empty;
			server.Start(port);
			Console.WriteLine("[GameServer] listening on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
