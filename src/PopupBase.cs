using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A numbered popup (PopupUINo). GetPopup makes it once from the prefab "Popup/" + its number's
	/// name without the leading k (kEnemyInfoPopup: Popup/EnemyInfoPopup) under UIParentTrans,
	/// hidden, and keeps it for the scene. A default popup takes the place of the popups open
	/// before it; a separate one opens on top of them.
	/// </summary>
	public class PopupBase : MonoBehaviour
	{
		private static Dictionary<PopupUINo, PopupBase> _popups = new Dictionary<PopupUINo, PopupBase>();
		private static List<PopupBase> _openPopups = new List<PopupBase>();

		/// <summary>
		/// Set in the prefab; a click on it closes the popup.
		/// </summary>
		[SerializeField]
		protected UIButton _cancelButton;

		/// <summary>
		/// The prefab's numbered parts (see UI.GetUIChildList).
		/// </summary>
		protected Dictionary<int, GameObject> parts;

		/// <summary>
		/// The popup opened last of those still open, or null.
		/// </summary>
		public static PopupBase current
		{
			get
			{
				_openPopups.RemoveAll(popup => popup == null);
				return _openPopups.Count > 0 ? _openPopups[_openPopups.Count - 1] : null;
			}
		}

		public static bool isOpenPopup
		{
			get { return current != null; }
		}

		public static PopupBase GetPopup(PopupUINo popupNo)
		{
			PopupBase popup;
			if (_popups.TryGetValue(popupNo, out popup) && popup != null)
			{
				return popup;
			}
			// Made shown, so that OnInitialize finds its parts as Unity finds them (on active
			// objects only), and hidden after it.
			GameObject go = Util.CreatePrefabOnUI("Popup/" + popupNo.ToString().Substring(1), true);
			popup = go.GetComponent<PopupBase>();
			popup.parts = UI.GetUIChildList<GameObject>(go);
			if (popup._cancelButton != null)
			{
				EventDelegate.Add(popup._cancelButton.onClick, popup.ClosePopup);
			}
			popup.OnInitialize();
			go.SetActive(false);
			_popups[popupNo] = popup;
			return popup;
		}

		public static T GetPopup<T>(PopupUINo popupNo) where T : PopupBase
		{
			return GetPopup(popupNo) as T;
		}

		/// <summary>
		/// Runs once, when GetPopup has made the popup and read its parts.
		/// </summary>
		protected virtual void OnInitialize()
		{
		}

		public virtual void OpenPopup(bool isIndependent)
		{
			if (!isIndependent)
			{
				foreach (PopupBase popup in _openPopups.ToArray())
				{
					if (popup != null && popup != this)
					{
						popup.ClosePopup();
					}
				}
			}
			_openPopups.Remove(this);
			_openPopups.Add(this);
			gameObject.SetActive(true);
		}

		public void OpenDefaultPopup()
		{
			OpenPopup(false);
		}

		public void OpenSeparatePopup()
		{
			OpenPopup(true);
		}

		public virtual void ClosePopup()
		{
			_openPopups.Remove(this);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// The part with key part: the object itself for GameObject, else its component T; null
		/// when there is no such part.
		/// </summary>
		protected T GetPart<T>(Enum part) where T : UnityEngine.Object
		{
			GameObject go;
			parts.TryGetValue(Convert.ToInt32(part), out go);
			return UI.GetAs<T>(go);
		}
	}
}
