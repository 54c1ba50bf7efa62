using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The list part of a several-heroes result popup: the names of the heroes got, in order.
	/// </summary>
	public class PopupResultGetCharList : MonoBehaviour
	{
		[SerializeField] UILabel namesLabel;
		[SerializeField] UISprite cardSprite;

		/// <summary>
		/// An empty imageName keeps the prefab's card sprite.
		/// </summary>
		public void Initialize(List<ulong> charCSNList, string imageName)
		{
			List<string> names = new List<string>();
			foreach (ulong csn in charCSNList)
			{
				names.Add(Singleton<BaseData>.Instance.GetCharacter(SelfInfo.Instance.CharInven[csn].ID).Name);
			}
			namesLabel.text = string.Join("\n", names);
			if (!string.IsNullOrEmpty(imageName))
			{
				cardSprite.spriteName = imageName;
			}
		}
	}
}
