namespace MELNERIO
{
	/// <summary>
	/// The step event's progress (event/halloween/info). No screen of the game reads its fields; it keeps the answer it was read from.
	/// </summary>
	public class StepEventInfo
	{
		private HTTPResponse _data;

		public void Decode(HTTPResponse res)
		{
			_data = res;
		}
	}
}
