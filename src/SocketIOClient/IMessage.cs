/*
 * Defines the message kinds with fixed integers and a read-only view of a message.
 */
using System;

namespace SocketIOClient
{
    public enum SocketIOMessageTypes
    {
        Disconnect = 0,
        Connect = 1,
        Heartbeat = 2,
        Message = 3,
        JSONMessage = 4,
        Event = 5,
        ACK = 6,
        Error = 7,
        Noop = 8
    }
}

namespace SocketIOClient.Messages
{
    public interface IMessage
    {
        SocketIOMessageTypes MessageType { get; }
        string RawMessage { get; }
        string Event { get; }
        /// <summary>
        /// Being nullable, it can express a missing id separately from any number.
        /// </summary>
        int? AckId { get; }
        /// <summary>
        /// This is the only settable member.
        /// </summary>
        string Endpoint { get; set; }
        string MessageText { get; }
        JsonEncodedEventMessage Json { get; }
        /// <summary>
        /// Using it raises a compile-time warning that points callers to Json.
        /// </summary>
        [Obsolete(".JsonEncodedMessage has been deprecated. Please use .Json instead.")]
        JsonEncodedEventMessage JsonEncodedMessage { get; }
        string Encoded { get; }
    }
}
