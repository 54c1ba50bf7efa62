extern alias server;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// One server stand-in for the test run on a free loopback port, and a resources overlay whose
	/// settings file points the client at it (the client reads its settings once a run).
	/// </summary>
	public static class TestServer
	{
		public static readonly server::ServerStandIn.GameServer Server;
		public static readonly string Overlay;

		static TestServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server = new server::ServerStandIn.GameServer(Path.Combine(AppContext.BaseDirectory, "seed.json"));
			Server.Start(port);

			Overlay = Path.Combine(Path.GetTempPath(), "game-tests-" + port);
			string settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Config", "ServerConfig.json"));
			Directory.CreateDirectory(Path.Combine(Overlay, "Config"));
			File.WriteAllText(Path.Combine(Overlay, "Config", "ServerConfig.json"), Regex.Replace(settings, @"127\.0\.0\.1:\d+", "127.0.0.1:" + port));
		}

		/// <summary>
		/// The seeded server, and the game started afresh (own data folder, past the intro) in the given scenes.
		/// </summary>
		public static void BootClient(params string[] scenes)
		{
			Server.Reset();
			EngineHost.Reset();
			EngineHost.DataPath = Path.Combine(Overlay, "data-" + Guid.NewGuid().ToString("N"));
			EngineHost.ResourceOverlays.Add(Overlay);
			// This device has seen the intro of this version (a test of the intro deletes the key).
			PlayerPrefs.SetString("AppVersion", Application.version);
			Commands.Boot(scenes.Length > 0 ? scenes : null);
		}
	}
}
