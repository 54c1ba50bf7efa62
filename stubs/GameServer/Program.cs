// Stand-in for the game's servers: the exe's start (--port N, --seed FILE).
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
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
				else if (args[i] == "--seed")
					seed = args[i + 1];
			}

			GameServer server = new GameServer(seed);
			server.Start(port);
			Console.WriteLine("[GameServer] listening on http://127.0.0.1:" + port + "/");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
