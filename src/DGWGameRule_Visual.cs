using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle scene's side of a game rule: it shows what the rule computes. The battle core
	/// only reaches it for the visual character of a fighter (by its DGWCharacter.ID); the scene's
	/// rule visuals derive from it and set the singleton.
	/// </summary>
	public abstract class DGWGameRule_Visual : MonoBehaviour
	{
		protected static DGWGameRule_Visual singleton;

		public static DGWGameRule_Visual Instance
		{
			get { return singleton; }
		}

		private Dictionary<int, DGWVisualChar> _visualChars = new Dictionary<int, DGWVisualChar>();

		public void AddVisualCharInfo(int id, DGWVisualChar visualChar)
		{
			_visualChars[id] = visualChar;
		}

		public DGWVisualChar GetVisualChar(int id)
		{
			DGWVisualChar visualChar;
			return _visualChars.TryGetValue(id, out visualChar) ? visualChar : null;
		}

		public DGWVisualChar GetVisualChar(DGWCharacter character)
		{
			return GetVisualChar(character.ID);
		}
	}
}
