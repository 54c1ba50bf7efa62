using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// A screen of the lobby, found by its ViewNo. GetView makes it once from the prefab "View/" +
	/// the ViewNo's name without the leading k (kShopView: View/ShopView) under UIParentTrans,
	/// hidden, and keeps it for the scene. One view is open at a time: OpenView closes the one
	/// before and puts this one on the BackButton's way back.
	/// </summary>
	public class ContentsViewBase : MonoBehaviour
	{
		private static Dictionary<ViewNo, ContentsViewBase> _views = new Dictionary<ViewNo, ContentsViewBase>();
		private static ContentsViewBase _currentView;

		/// <summary>
		/// Whether the shop's opening promotions were shown in this run.
		/// </summary>
		protected static bool IsShopFirstPopupOpen;

		/// <summary>
		/// The prefab's numbered parts (see UI.GetUIChildList).
		/// </summary>
		protected Dictionary<int, GameObject> parts;

		public ViewNo ViewNo { get; private set; }

		/// <summary>
		/// The open view, or null.
		/// </summary>
		public static ContentsViewBase CurrentView
		{
			get { return _currentView; }
		}

		public static ContentsViewBase GetView(ViewNo viewNo)
		{
			ContentsViewBase view;
			if (_views.TryGetValue(viewNo, out view) && view != null)
			{
				return view;
			}
			// Made shown, so that OnInitialize finds its parts as Unity finds them (on active
			// objects only), and hidden after it. The view itself is off meanwhile: as in Unity,
			// where a view is set up before it is shown, its OnEnable runs first when it opens.
			string path = "View/" + viewNo.ToString().Substring(1);
			ContentsViewBase prefabView = Resources.Load<ContentsViewBase>(path);
			prefabView.enabled = false;
			GameObject go = Util.CreatePrefabOnUI(path, true);
			prefabView.enabled = true;
			view = go.GetComponent<ContentsViewBase>();
			view.ViewNo = viewNo;
			view.parts = UI.GetUIChildList<GameObject>(go);
			view.OnInitialize();
			go.SetActive(false);
			view.enabled = true;
			_views[viewNo] = view;
			return view;
		}

		public static T GetView<T>(ViewNo viewNo) where T : ContentsViewBase
		{
			return GetView(viewNo) as T;
		}

		/// <summary>
		/// Runs once, when GetView has made the view and read its parts.
		/// </summary>
		protected virtual void OnInitialize()
		{
		}

		public virtual void OpenView()
		{
			if (_currentView != null && _currentView != this)
			{
				_currentView.CloseView();
			}
			_currentView = this;
			gameObject.SetActive(true);
			// A view that had the way back turned off (My Home) leaves it off no longer.
			MonoSingleton<BackButton>.Instance.ActiveBackButton(true);
			MonoSingleton<BackButton>.Instance.AddView(ViewNo);
			// The title a view gives itself shows in its "Title" label, where its layout has one.
			Transform title = transform.Find("Title");
			if (title != null)
			{
				title.GetComponent<UILabel>().text = GetTitleName();
			}
		}

		public virtual void CloseView()
		{
			gameObject.SetActive(false);
			if (_currentView == this)
			{
				_currentView = null;
			}
		}

		/// <summary>
		/// The title a view gives itself; none by default.
		/// </summary>
		protected virtual string GetTitleName()
		{
			return string.Empty;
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

		protected static Dictionary<int, T> GetUIChildList<T>(GameObject parent) where T : UnityEngine.Object
		{
			return UI.GetUIChildList<T>(parent);
		}
	}
}
