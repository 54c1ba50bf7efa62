/*
 * Both the constructor and InitializeGameCenter have empty bodies, so creating or initialising it
 * has no effect.
 */
namespace MELNERIO
{
	public class GameCenterManager
	{
		public GameCenterManager()
		{
		}

		public void InitializeGameCenter()
		{
		}
	}
}
