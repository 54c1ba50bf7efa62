// Stand-in for BestHTTP's Socket.IO client (not shipped): a client of the chat server stand-in (stubs/GameServer/ChatServer.cs) over the framework's WebSocket, speaking Socket.IO's text packets ("40" connected, "41" disconnect, "42N[name, data...]" event N, "43N[]" its acknowledgement); its callbacks run on the game's frames, as BestHTTP's do.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using BestHTTP.SocketIO.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BestHTTP.SocketIO
{
    public class SocketOptions
    {
        /// <summary>When true the manager opens as soon as it is made.</summary>
        public bool AutoConnect { get; set; } = true;
    }

    public class Packet
    {
        public Packet(string eventName, string payload)
        {
            EventName = eventName;
            Payload = payload;
        }

        public string EventName { get; private set; }

        /// <summary>The JSON array [event name, data...].</summary>
        public string Payload { get; private set; }
    }

    /// <summary>
    /// One connection to a Socket.IO server. The socket's own happenings are raised to the handlers
    /// of "connect", "error" and "disconnect"; every event the server sends is raised to the
    /// handlers of "event", with the packet naming it.
    /// </summary>
    public class SocketManager
    {
        public enum States
        {
            Initial,
            Opening,
            Open,
            Closed,
        }

        /// <summary>How long a frame waits for the connection, and for the acknowledgement of an event sent.</summary>
        private static readonly TimeSpan ConnectWait = TimeSpan.FromSeconds(5), ReplyWait = TimeSpan.FromSeconds(2);

        private readonly ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();
        private readonly ManualResetEventSlim firstArrived = new ManualResetEventSlim(false);
        /// <summary>The events sent that the server has not acknowledged yet.</summary>
        private readonly CountdownEvent unacknowledged = new CountdownEvent(0);
        private int lastAckId;
        private readonly object sending = new object();
        private ClientWebSocket webSocket;

        public SocketManager(Uri uri, SocketOptions options)
        {
            Uri = uri;
            Socket = new Socket(this);
            if (options == null || options.AutoConnect)
                Open();
        }

        public Uri Uri { get; private set; }

        public Socket Socket { get; private set; }

        public States State { get; private set; }

        public void Open()
        {
            if (State == States.Opening || State == States.Open)
                return;
            State = States.Opening;
            firstArrived.Reset();
            Dispatcher.Add(this);
            ClientWebSocket ws = webSocket = new ClientWebSocket();
            UriBuilder address = new UriBuilder(Uri) { Scheme = Uri.Scheme == "https" ? "wss" : "ws", Query = "EIO=3&transport=websocket" };
            new Thread(() => Run(ws, address.Uri)) { IsBackground = true, Name = "SocketIO " + Uri }.Start();
        }

        /// <summary>Ends the connection; no handler hears of it.</summary>
        public void Close()
        {
            State = States.Closed;
            unacknowledged.Reset(0);
            ClientWebSocket ws = webSocket;
            webSocket = null;
            if (ws == null)
                return;
            try { ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(ConnectWait); }
            catch (Exception) { }
            ws.Dispose();
        }

        /// <summary>Sends an event (asking for its acknowledgement) or another packet.</summary>
        internal void Send(string text)
        {
            ClientWebSocket ws = webSocket;
            if (ws == null || State != States.Open)
                return;
            if (text.StartsWith("42"))
            {
                text = "42" + (++lastAckId) + text.Substring(2);
                if (!unacknowledged.TryAddCount())
                    unacknowledged.Reset(1);
            }
            SendNow(ws, text);
        }

        private void SendNow(ClientWebSocket ws, string text)
        {
            lock (sending)
            {
                try { ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None).Wait(ConnectWait); }
                catch (Exception) { }
            }
        }

        /// <summary>Runs on its own thread: the connection and the packets read from it.</summary>
        private void Run(ClientWebSocket ws, Uri address)
        {
            try
            {
                ws.ConnectAsync(address, CancellationToken.None).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Arrive(() => Lost(ws, "error", "Cannot connect to the chat server at " + Uri + ": " + e.Message));
                return;
            }
            byte[] buffer = new byte[8192];
            StringBuilder message = new StringBuilder();
            try
            {
                while (true)
                {
                    WebSocketReceiveResult result = ws.ReceiveAsync(buffer, CancellationToken.None).GetAwaiter().GetResult();
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    message.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (!result.EndOfMessage)
                        continue;
                    string text = message.ToString();
                    message.Clear();
                    int start = text.IndexOf('[');
                    if (text.StartsWith("43"))
                    {
                        Acknowledged();
                        continue;
                    }
                    Arrive(() => Receive(ws, text));
                    // An event the server asks the acknowledgement of: it is kept for the frames now.
                    if (text.StartsWith("42") && start > 2)
                        SendNow(ws, "43" + text.Substring(2, start - 2) + "[]");
                }
            }
            catch (Exception)
            {
            }
            Arrive(() => Lost(ws, "disconnect", "The chat server closed the connection"));
        }

        private void Acknowledged()
        {
            try { unacknowledged.Signal(); }
            catch (InvalidOperationException) { }
        }

        private void Arrive(Action action)
        {
            received.Enqueue(action);
            firstArrived.Set();
        }

        /// <summary>Runs on a frame: one packet from the server.</summary>
        private void Receive(ClientWebSocket ws, string text)
        {
            if (ws != webSocket)
                return;
            if (text == "40")
            {
                State = States.Open;
                Socket.Raise("connect", new Packet("connect", "[\"connect\"]"));
            }
            else if (text == "41")
            {
                Lost(ws, "disconnect", "The chat server ended the connection");
            }
            else if (text.StartsWith("42"))
            {
                string payload = text.Substring(text.IndexOf('['));
                JArray array = JArray.Parse(payload);
                Socket.Raise("event", new Packet((string)array[0], payload), array.Count > 1 ? array[1].ToString() : null);
            }
        }

        /// <summary>Runs on a frame: the connection failed or ended, not by this side's Close.</summary>
        private void Lost(ClientWebSocket ws, string eventName, string message)
        {
            if (ws != webSocket)
                return;
            webSocket = null;
            State = States.Closed;
            unacknowledged.Reset(0);
            ws.Dispose();
            Socket.Raise(eventName, new Packet(eventName, JsonConvert.SerializeObject(new object[] { eventName, message })), message);
        }

        private void RunReceived()
        {
            Action action;
            while (received.TryDequeue(out action))
                action();
        }

        /// <summary>
        /// Runs the managers' callbacks on the game's frames (BestHTTP's update delegator); made again
        /// after the engine is reset, so a manager of an earlier start is not run. As a device would
        /// have them by then, a frame first waits for a connection being made, and after an event was
        /// sent for its acknowledgement, which the server gives once every client has its copy.
        /// </summary>
        private class Dispatcher : MonoBehaviour
        {
            private static Dispatcher current;
            private readonly List<SocketManager> managers = new List<SocketManager>();

            public static void Add(SocketManager manager)
            {
                if (current == null)
                {
                    GameObject go = new GameObject("SocketIO Dispatcher");
                    DontDestroyOnLoad(go);
                    current = go.AddComponent<Dispatcher>();
                }
                if (!current.managers.Contains(manager))
                    current.managers.Add(manager);
            }

            private void Update()
            {
                foreach (SocketManager manager in managers.ToArray())
                {
                    if (manager.State == States.Opening)
                        manager.firstArrived.Wait(ConnectWait);
                    manager.unacknowledged.Wait(ReplyWait);
                }
                foreach (SocketManager manager in managers.ToArray())
                    manager.RunReceived();
            }
        }
    }

    public class Socket
    {
        private readonly SocketManager manager;
        private readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager)
        {
            this.manager = manager;
        }

        public bool IsOpen => manager.State == SocketManager.States.Open;

        public void On(string eventName, SocketIOCallback callback)
        {
            if (!handlers.TryGetValue(eventName, out List<SocketIOCallback> list))
                handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        /// <summary>Sends the event with its arguments (as JSON values) while the socket is open.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            JArray array = new JArray(eventName);
            foreach (object arg in args)
                array.Add(arg == null ? JValue.CreateNull() : JToken.FromObject(arg));
            manager.Send("42" + array.ToString(Formatting.None));
            return this;
        }

        /// <summary>Tells the server this socket leaves.</summary>
        public void Disconnect()
        {
            manager.Send("41");
        }

        internal void Raise(string eventName, Packet packet, params object[] args)
        {
            if (!handlers.TryGetValue(eventName, out List<SocketIOCallback> list))
                return;
            foreach (SocketIOCallback callback in list.ToArray())
                callback(this, packet, args);
        }
    }
}

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
