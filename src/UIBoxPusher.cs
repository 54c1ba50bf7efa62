using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle's floating labels (damage, heal, miss): each shows over its hero for a while and
	/// goes; AbandonAll takes away those still shown.
	/// </summary>
	public static class UIBoxPusher
	{
		private const float SHOW_TIME = 1f;

		private static readonly List<GameObject> _boxes = new List<GameObject>();

		/// <summary>A label of text under parent at pos, gone after SHOW_TIME.</summary>
		public static UILabel Push(Transform parent, string text, Vector3 pos)
		{
			GameObject box = new GameObject("Label");
			box.transform.SetParent(parent, false);
			box.transform.localPosition = pos;
			UILabel label = box.AddComponent<UILabel>();
			label.text = text;
			_boxes.RemoveAll(b => b == null);
			_boxes.Add(box);
			Object.Destroy(box, SHOW_TIME);
			return label;
		}

		public static void AbandonAll()
		{
			foreach (GameObject box in _boxes)
			{
				if (box != null)
				{
					Object.Destroy(box);
				}
			}
			_boxes.Clear();
		}
	}
}
