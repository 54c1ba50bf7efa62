/*
 * Contract for subscribing to named events, emitting payloads with callbacks, and sending
 * messages.
 */
using System;
using SocketIOClient.Messages;
namespace SocketIOClient
{
    public interface IEndPointClient
    {
        void On(string eventName, Action<IMessage> action);
        void Emit(string eventName, object payload, Action<object> callBack);
        void Send(IMessage msg);
    }
}
