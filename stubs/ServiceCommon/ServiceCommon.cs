// Stand-in for the shared server/client types library ServiceCommon (not shipped): the two message types the client reads, with the members it uses.
namespace ServiceCommon
{
    /// <summary>One line of the chat history sent with the chat server's "ok": data is a chat message as JSON text.</summary>
    public class ChattingHistory
    {
        public string data;
    }

    /// <summary>One entry of the "event/halloween/run" answer; the client reads none of its members.</summary>
    public class HalloweenGachaResult
    {
    }
}
