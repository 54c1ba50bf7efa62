using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The way back: the Escape key (or a click on this object's UIButton) closes the top popup,
	/// else the open view, reopening the view opened before it. Views add themselves when they
	/// open. While turned off with ActiveBackButton(false) the key does nothing.
	/// </summary>
	public class BackButton : MonoSingleton<BackButton>
	{
		/// <summary>
		/// The views opened, oldest first; the last is the open one.
		/// </summary>
		private List<ViewNo> _viewHistory = new List<ViewNo>();

		void Awake()
		{
			UIButton button = GetComponent<UIButton>();
			if (button != null)
			{
				EventDelegate.Add(button.onClick, RunBackButton);
			}
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				RunBackButton();
			}
		}

		public void RunBackButton()
		{
			if (MonoSingleton<PopupManager>.Instance.PopupOn())
			{
				MonoSingleton<PopupManager>.Instance.ClosePopup();
				return;
			}
			if (PopupBase.current != null)
			{
				PopupBase.current.ClosePopup();
				return;
			}
			if (_viewHistory.Count < 2)
			{
				return;
			}
			ViewNo closing = _viewHistory[_viewHistory.Count - 1];
			_viewHistory.RemoveAt(_viewHistory.Count - 1);
			ContentsViewBase.GetView(closing).CloseView();
			ContentsViewBase.GetView(_viewHistory[_viewHistory.Count - 1]).OpenView();
		}

		/// <summary>
		/// Closes the open view and forgets the way back.
		/// </summary>
		public void CloseAllOpenView()
		{
			if (ContentsViewBase.CurrentView != null)
			{
				ContentsViewBase.CurrentView.CloseView();
			}
			_viewHistory.Clear();
		}

		/// <summary>
		/// Takes removeViewNo off the way back from viewNo, so going back from viewNo skips it.
		/// </summary>
		public void RemoveView(ViewNo viewNo, ViewNo removeViewNo)
		{
			int index = _viewHistory.LastIndexOf(viewNo);
			for (int i = index - 1; i >= 0; --i)
			{
				if (_viewHistory[i] == removeViewNo)
				{
					_viewHistory.RemoveAt(i);
				}
			}
		}

		public void ActiveBackButton(bool isActive)
		{
			gameObject.SetActive(isActive);
		}

		/// <summary>
		/// Puts viewNo last on the way back; a view already on it is gone back to, dropping the
		/// views after it.
		/// </summary>
		internal void AddView(ViewNo viewNo)
		{
			int index = _viewHistory.IndexOf(viewNo);
			if (index >= 0)
			{
				_viewHistory.RemoveRange(index, _viewHistory.Count - index);
			}
			_viewHistory.Add(viewNo);
		}
	}
}
