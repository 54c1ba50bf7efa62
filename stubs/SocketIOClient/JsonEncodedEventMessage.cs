// Stand-in for the Socket.IO client library's JSON event message (not shipped; its interfaces are in src/SocketIOClient): only the type that IMessage names.
namespace SocketIOClient.Messages
{
    public class JsonEncodedEventMessage
    {
    }
}
