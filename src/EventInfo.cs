namespace MELNERIO
{
	/// <summary>
	/// An event the server lists (event/list). No screen of the game reads its fields; it keeps the answer it was read from.
	/// </summary>
	public class EventInfo
	{
		private HTTPResponse _data;

		public void Decode(HTTPResponse res)
		{
			_data = res;
		}
	}
}
