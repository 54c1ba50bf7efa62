using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A row of the cubic list: one cubic and how many the player owns.
	/// </summary>
	public class CubicUseListItem : MonoBehaviour
	{
		[SerializeField] int cubicID;
		[SerializeField] UILabel countLabel;

		/// <summary>
		/// Shows the owned count of the row's cubic (0 when the player has none).
		/// </summary>
		public void UpdateCubicCount()
		{
			int count;
			SelfInfo.Instance.CubicEnergy.TryGetValue(cubicID, out count);
			countLabel.text = count.ToString() + _Lang.Str(7);
		}
	}
}
