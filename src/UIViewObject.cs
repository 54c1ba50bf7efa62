using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A view made in the editor: its items are the objects under it, found by name, and the
	/// events sent to it (as UnityTrigger sends them) go to the scripts on it and under it.
	/// </summary>
	public class UIViewObject : MonoBehaviour
	{
		/// <summary>
		/// The first object under this one named name, or null.
		/// </summary>
		public GameObject GetViewItem(string name)
		{
			Transform item = Find(transform, name);
			return item != null ? item.gameObject : null;
		}

		public void OnViewEvent(string message)
		{
			BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}

		public void OnViewEvent(string message, object value)
		{
			BroadcastMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}

		private static Transform Find(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				Transform found = child.name == name ? child : Find(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
