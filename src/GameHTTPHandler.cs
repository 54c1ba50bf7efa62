/*
 * GameHTTPHandler is a NetSingleton over GameHTTPHandler_Clone with a private constructor.
 */
namespace MELNERIO
{
public class GameHTTPHandler : NetSingleton<GameHTTPHandler_Clone>
{
	private GameHTTPHandler ()
	{
	}
}
}
