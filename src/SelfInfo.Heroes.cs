using System.Collections.Generic;

namespace MELNERIO
{
	public partial class SelfInfo
	{
		/// <summary>The tutorials the player has cleared (TutorialProcessInfo.TutorialFlag names).</summary>
		public List<string> ClearedTutorials = new List<string>();

		/// <summary>The sign-in's section Tutorials: [flag name, ...].</summary>
		private void ReadClearedTutorials(HTTPResponse login)
		{
			ClearedTutorials.Clear();
			foreach (HTTPResponse name in login.DecodeArr("Tutorials"))
				ClearedTutorials.Add(name.DecodeStr());
		}
	}
}
