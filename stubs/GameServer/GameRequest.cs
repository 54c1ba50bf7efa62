// Stand-in for the game's servers: one request to the game server as its handlers see it.
using System;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	public class GameRequest
	{
		public string Type;
		public JObject Params;
		public ServerState State;
		/// <summary>
		/// The address the client reached the server at.
		/// </summary>
		public Uri Url;
		/// <summary>
		/// The session the request's cookie names; null for a sign-in request until it starts one.
		/// </summary>
		public ServerState.Session Session;
		/// <summary>
		/// Set when the request started a session: the answer carries it in Set-Cookie.
		/// </summary>
		public string NewSessionId;

		public ServerState.Session StartSession(string udid)
		{
			NewSessionId = Guid.NewGuid().ToString("N");
			Session = new ServerState.Session { Udid = udid };
			State.Sessions[NewSessionId] = Session;
			return Session;
		}
	}

	/// <summary>
	/// Thrown by a handler to answer with an error code instead of a result.
	/// </summary>
	public class GameError : Exception
	{
		public readonly int Code;

		public GameError(int code) : base("error " + code)
		{
			Code = code;
		}
	}
}
