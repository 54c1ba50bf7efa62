using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle scene's in-game UI. The battle core tells it whose turn it is: the player's hero
	/// that acts is shown in the left corner.
	/// </summary>
	public class DGWInGameUI : MonoBehaviour
	{
		public static DGWInGameUI Instance;

		public int LeftCornerCharIdx = -1;

		void Awake()
		{
			Instance = this;
		}

		public void SetLeftCornerCharIdx(int idx)
		{
			LeftCornerCharIdx = idx;
		}
	}
}
