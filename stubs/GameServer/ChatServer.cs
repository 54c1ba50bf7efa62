// Stand-in for the game's chat server: relays Socket.IO text packets over WebSockets at /socket.io/ on the game server's port.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// Speaks Socket.IO's text packets ("40" connected, "41" disconnect, "42N[name, data]" event N,
	/// "43N[]" its acknowledgement). Greets a client with "40" and the "ok" event (the last lines of
	/// channel All, as {data}), then relays each "chat", "korean" and "english" line to every client
	/// under the same event. "joinGuild"/"leaveGuild" (a GSN) choose the guild whose lines
	/// (SendGuild) a client gets; Send hands every client a "system" or "admin" line. An event is
	/// acknowledged, and SendGuild and Send return, once every other client has acknowledged its copy.
	/// </summary>
	public class ChatServer
	{
		private const int HistoryLength = 20;
		/// <summary>The client's ChattingManager.SystemMsg.OBJECT_TYPE and LOCATION_TYPE of what is announced.</summary>
		public const int Hero = 0, Equipment = 1, CubicUse = 0, EquipCreate = 4;
		private static readonly TimeSpan ReceiptWait = TimeSpan.FromSeconds(2);

		private class Client
		{
			public WebSocket Socket;
			public ulong Guild;
			public int LastId;
			public readonly SemaphoreSlim Sending = new SemaphoreSlim(1, 1);
			public readonly ConcurrentDictionary<int, TaskCompletionSource<bool>> Receipts = new ConcurrentDictionary<int, TaskCompletionSource<bool>>();
		}

		private readonly List<Client> clients = new List<Client>();
		private readonly List<JObject> history = new List<JObject>();

		public async Task Serve(HttpListenerContext ctx)
		{
			Client client;
			try
			{
				client = new Client { Socket = (await ctx.AcceptWebSocketAsync(null).ConfigureAwait(false)).WebSocket };
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[ChatServer] " + e.Message);
				return;
			}
			lock (clients)
				clients.Add(client);
			JArray lines;
			lock (history)
				lines = new JArray(history);
			await SendTo(client, "40").ConfigureAwait(false);
			await SendTo(client, "42" + new JArray("ok", lines).ToString(Formatting.None)).ConfigureAwait(false);

			byte[] buffer = new byte[8192];
			StringBuilder text = new StringBuilder();
			try
			{
				while (client.Socket.State == WebSocketState.Open)
				{
					WebSocketReceiveResult result = await client.Socket.ReceiveAsync(buffer, CancellationToken.None).ConfigureAwait(false);
					if (result.MessageType == WebSocketMessageType.Close)
						break;
					text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
					if (!result.EndOfMessage)
						continue;
					string packet = text.ToString();
					text.Clear();
					if (packet == "41")
						break;
					int start = packet.IndexOf('[');
					if (start < 2)
						continue;
					string id = packet.Substring(2, start - 2);
					if (packet.StartsWith("43"))
					{
						TaskCompletionSource<bool> receipt;
						if (client.Receipts.TryRemove(int.Parse(id), out receipt))
							receipt.TrySetResult(true);
					}
					else if (packet.StartsWith("42"))
					{
						await Receive(client, JArray.Parse(packet.Substring(start))).ConfigureAwait(false);
						if (id.Length > 0)
							await SendTo(client, "43" + id + "[]").ConfigureAwait(false);
					}
				}
			}
			catch (Exception)
			{
			}
			lock (clients)
				clients.Remove(client);
			try
			{
				await client.Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
		}

		private Task Receive(Client client, JArray packet)
		{
			string name = (string)packet[0];
			JToken data = packet.Count > 1 ? packet[1] : JValue.CreateNull();
			switch (name)
			{
				case "chat":
					lock (history)
					{
						history.Add(new JObject { { "data", data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None) } });
						if (history.Count > HistoryLength)
							history.RemoveAt(0);
					}
					return SendWhere(c => true, name, data, client);
				case "korean":
				case "english":
					return SendWhere(c => true, name, data, client);
				case "joinGuild":
					client.Guild = (ulong)data;
					break;
				case "leaveGuild":
					if (client.Guild == (ulong)data)
						client.Guild = 0;
					break;
			}
			return Task.CompletedTask;
		}

		/// <summary>The event to every client.</summary>
		public void Send(string name, JToken data)
		{
			SendWhere(c => true, name, data, null).Wait();
		}

		/// <summary>
		/// A "system" line {USN, Nick, ObjectType, LocationType, Grade, ID}, as the client's
		/// ChattingManager.SystemMsg reads it: the player user got the hero or equipment id there;
		/// grade is its grade, or for a cubic the cubic's id.
		/// </summary>
		public void SendSystem(JObject user, int objectType, int location, int grade, int id)
		{
			JObject line = new JObject { { "USN", user["MemberNo"] }, { "Nick", user["Nick"] }, { "ObjectType", objectType }, { "LocationType", location }, { "Grade", grade }, { "ID", id } };
			Send("system", line.ToString(Formatting.None));
		}

		/// <summary>A "guild" line {Nick, Msg} to the clients that joined the guild gsn.</summary>
		public void SendGuild(ulong gsn, string nick, string msg)
		{
			JObject line = new JObject { { "Nick", nick }, { "Msg", msg } };
			SendWhere(c => gsn != 0 && c.Guild == gsn, "guild", line.ToString(Formatting.None), null).Wait();
		}

		/// <summary>
		/// The event to the clients to; the sender's copy goes before its acknowledgement, the others'
		/// wait for theirs.
		/// </summary>
		private Task SendWhere(Func<Client, bool> to, string name, JToken data, Client sender)
		{
			Client[] targets;
			lock (clients)
				targets = clients.Where(to).ToArray();
			string json = new JArray(name, data).ToString(Formatting.None);
			return Task.WhenAll(targets.Select(client => client == sender ? SendTo(client, "42" + json) : Deliver(client, json)));
		}

		private static async Task Deliver(Client client, string json)
		{
			int id = Interlocked.Increment(ref client.LastId);
			TaskCompletionSource<bool> receipt = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			client.Receipts[id] = receipt;
			await SendTo(client, "42" + id + json).ConfigureAwait(false);
			await Task.WhenAny(receipt.Task, Task.Delay(ReceiptWait)).ConfigureAwait(false);
			client.Receipts.TryRemove(id, out receipt);
		}

		private static async Task SendTo(Client client, string packet)
		{
			await client.Sending.WaitAsync().ConfigureAwait(false);
			try
			{
				await client.Socket.SendAsync(Encoding.UTF8.GetBytes(packet), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
			finally
			{
				client.Sending.Release();
			}
		}
	}
}
