// Stand-in for the game's servers: the login, game, coupon, billing and chat servers on one loopback port.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MELNERIO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// Serves http://127.0.0.1:port/login/..., /game/&lt;request&gt;, /coupon/&lt;request&gt; and
	/// /billing/&lt;request&gt;, one request at a time, from the state seeded by the data file, and
	/// the chat server's WebSockets at /socket.io/ (ChatServer).
	/// Game and coupon requests and answers are AES text (answers gzip-compressed when the client
	/// accepts gzip); an answer is {Err, Res, ServerTime}.
	/// </summary>
	public class GameServer
	{
		private readonly string seedFile;
		private readonly Dictionary<string, Queue<int>> faults = new Dictionary<string, Queue<int>>();
		private HttpListener listener;
		private Thread thread;

		public ServerState State { get; private set; }
		public int Port { get; private set; }
		/// <summary>
		/// While true, requests are taken but not answered.
		/// </summary>
		public volatile bool Stalled;

		public GameServer(string seedFile)
		{
			this.seedFile = seedFile;
			Reset();
		}

		/// <summary>
		/// Back to the seeded state.
		/// </summary>
		public void Reset()
		{
			lock (this)
			{
				State = new ServerState(seedFile);
				faults.Clear();
				Stalled = false;
			}
		}

		/// <summary>
		/// The next `times` requests of this name are answered with this error code.
		/// </summary>
		public void FailNext(string type, int errorCode, int times = 1)
		{
			lock (this)
			{
				if (!faults.ContainsKey(type))
					faults[type] = new Queue<int>();
				for (int i = 0; i < times; i++)
					faults[type].Enqueue(errorCode);
			}
		}

		public void Start(int port)
		{
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Stop()
		{
			Stalled = false;
			listener.Close();
			thread.Join();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				// The chat server's connections live on beside the requests.
				if (ctx.Request.IsWebSocketRequest && ctx.Request.Url.AbsolutePath.StartsWith("/socket.io/"))
				{
					_ = State.Chat.Serve(ctx);
					continue;
				}
				while (Stalled)
					Thread.Sleep(20);
				try
				{
					lock (this)
						Answer(ctx);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("[GameServer] " + e);
					ctx.Response.StatusCode = 500;
				}
				try
				{
					ctx.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private void Answer(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			int slash = path.IndexOf('/');
			string server = slash < 0 ? path : path.Substring(0, slash);
			string name = slash < 0 ? string.Empty : path.Substring(slash + 1);
			string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			Console.WriteLine("[GameServer] " + server + "/" + name);

			switch (server)
			{
				case "login":
					// A fault set for a sign-in page is answered as the page's error, by its code's name.
					int loginFault = NextFault(name);
					Send(ctx, loginFault != 0 ? "Error: " + (MELNERIOError.CODE)loginFault : LoginPages.Answer(State, name, ctx.Request.QueryString), false);
					break;
				case "game":
				case "coupon":
					ServerState.Received req = new ServerState.Received { Type = name, Params = JObject.Parse(AES.AESDecrypt128(body)), Gzip = AcceptsGzip(ctx) };
					State.Requests.Add(req);
					string answer = server == "game" ? Game(ctx, name, req.Params) : Coupon(name, req.Params);
					Send(ctx, AES.AESEncrypt128(answer, null), req.Gzip);
					break;
				case "billing":
					// The store stand-in: nothing is ever paid.
					Send(ctx, Envelope(0, new JObject { { "Paid", false } }), false);
					break;
				default:
					ctx.Response.StatusCode = 404;
					break;
			}
		}

		private string Game(HttpListenerContext ctx, string type, JObject param)
		{
			GameRequest req = new GameRequest { Type = type, Params = param, State = State, Url = ctx.Request.Url };
			Match sid = Regex.Match(ctx.Request.Headers["Cookie"] ?? string.Empty, "SID=([^;]+)");
			if (sid.Success)
				State.Sessions.TryGetValue(sid.Groups[1].Value, out req.Session);
			ulong seq = (ulong?)param["SeqNum"] ?? 0;

			string answer;
			int fault = NextFault(type);
			Func<GameRequest, JToken> handler;
			if (fault != 0)
				answer = Envelope(fault, null);
			else if (!GameHandlers.All.TryGetValue(type, out handler))
				answer = Envelope((int)MELNERIOError.CODE.UNHANDLED, null);
			else if (req.Session == null && !GameHandlers.SignIn.Contains(type))
				answer = Envelope((int)MELNERIOError.CODE.RELOGIN_ERROR, null);
			else if (req.Session != null && req.Session.LastSeq == seq && req.Session.LastType == type && !GameHandlers.SignIn.Contains(type))
				answer = req.Session.LastAnswer;	// the same request sent again: not done twice
			else
			{
				answer = Run(handler, req);
				if (req.Session != null)
				{
					req.Session.LastSeq = seq;
					req.Session.LastType = type;
					req.Session.LastAnswer = answer;
				}
			}
			if (req.NewSessionId != null)
				ctx.Response.AppendHeader("Set-Cookie", "SID=" + req.NewSessionId + "; Path=/");
			return answer;
		}

		private string Run(Func<GameRequest, JToken> handler, GameRequest req)
		{
			try
			{
				return Envelope(0, handler(req));
			}
			catch (GameError e)
			{
				return Envelope(e.Code, null);
			}
		}

		private string Coupon(string type, JObject param)
		{
			if (type != "verifyCouponCode")
				return Envelope((int)MELNERIOCouponError.CODE.UNHANDLED, null);
			foreach (JObject coupon in State.Coupons)
			{
				if (string.Equals((string)coupon["Code"], (string)param["CouponCode"], StringComparison.OrdinalIgnoreCase) && coupon["Used"] == null)
				{
					coupon["Token"] = Guid.NewGuid().ToString("N");
					return Envelope(0, new JObject { { "CouponToken", coupon["Token"] } });
				}
			}
			return Envelope((int)MELNERIOCouponError.CODE.INVALID_COUPON, null);
		}

		private int NextFault(string type)
		{
			Queue<int> queue;
			return faults.TryGetValue(type, out queue) && queue.Count > 0 ? queue.Dequeue() : 0;
		}

		private string Envelope(int err, JToken res)
		{
			JObject envelope = new JObject { { "Err", err } };
			if (res != null)
				envelope["Res"] = res;
			envelope["ServerTime"] = State.Now.ToString("o");
			return envelope.ToString(Formatting.None);
		}

		private static bool AcceptsGzip(HttpListenerContext ctx)
		{
			return (ctx.Request.Headers["accept-encoding"] ?? string.Empty).Contains("gzip");
		}

		private static void Send(HttpListenerContext ctx, string text, bool gzip)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			if (gzip)
			{
				MemoryStream packed = new MemoryStream();
				using (GZipStream zip = new GZipStream(packed, CompressionMode.Compress))
					zip.Write(bytes, 0, bytes.Length);
				bytes = packed.ToArray();
				ctx.Response.AddHeader("Content-Encoding", "gzip");
			}
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}
