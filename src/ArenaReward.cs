namespace MELNERIO
{
	/// <summary>
	/// An arena ranking reward the server lists (arena/reward/list). No screen of the game reads its fields; it keeps the answer it was read from.
	/// </summary>
	public class ArenaReward
	{
		private HTTPResponse _data;

		public void Decode(HTTPResponse res)
		{
			_data = res;
		}
	}
}
