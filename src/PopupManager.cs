using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The stack of popups made from prefabs (reward windows, message boxes ...): OpenPopup shows
	/// one on top, ClosePopup destroys the top one.
	/// </summary>
	public class PopupManager : MonoSingleton<PopupManager>
	{
		private List<GameObject> _popups = new List<GameObject>();

		public void OpenPopup(GameObject popup)
		{
			_popups.Remove(popup);
			_popups.Add(popup);
			popup.SetActive(true);
		}

		/// <summary>
		/// Closes the given popup, or the top one when none is given.
		/// </summary>
		public void ClosePopup(GameObject popup = null)
		{
			RemoveClosed();
			if (popup == null && _popups.Count > 0)
			{
				popup = _popups[_popups.Count - 1];
			}
			if (popup != null)
			{
				_popups.Remove(popup);
				Destroy(popup);
			}
		}

		public bool PopupOn()
		{
			RemoveClosed();
			return _popups.Count > 0;
		}

		/// <summary>
		/// Drops popups that their own code has destroyed.
		/// </summary>
		private void RemoveClosed()
		{
			_popups.RemoveAll(popup => popup == null);
		}
	}
}
