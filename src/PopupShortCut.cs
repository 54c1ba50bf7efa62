using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The popup shown when pieces make a hero whose data this build lacks: the hero's name.
	/// </summary>
	public class PopupShortCut : MonoBehaviour
	{
		[SerializeField] UILabel nameLabel;

		public void Initialize(BaseData.Character baseChar)
		{
			nameLabel.text = baseChar.Name;
		}
	}
}
