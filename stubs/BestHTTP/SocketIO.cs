// Stand-in for BestHTTP's Socket.IO client (not shipped; no chat server can be had): opening reports "error" to the handlers registered with On, and nothing is sent.
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO.Events;
using Newtonsoft.Json;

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

    public class SocketManager
    {
        public enum States
        {
            Initial,
            Open,
            Closed,
        }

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

        /// <summary>There is no chat server: the attempt fails at once, as a refused connection does.</summary>
        public void Open()
        {
            if (State == States.Open)
                return;
            State = States.Closed;
            Socket.Raise("error", "Cannot connect to the chat server at " + Uri);
        }

        public void Close()
        {
            State = States.Closed;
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

        /// <summary>Nothing is sent: the socket is never open.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            return this;
        }

        /// <summary>A socket that never opened has nothing to close and raises nothing.</summary>
        public void Disconnect()
        {
        }

        internal void Raise(string eventName, string message)
        {
            if (!handlers.TryGetValue(eventName, out List<SocketIOCallback> list))
                return;
            Packet packet = new Packet(eventName, JsonConvert.SerializeObject(new object[] { eventName, message }));
            foreach (SocketIOCallback callback in list.ToArray())
                callback(this, packet, message);
        }
    }
}

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
