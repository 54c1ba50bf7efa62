/*
 * Drives one row of the guide book list. SetData links the row to its entry, the left list's
 * scroll view and the right-hand description label. OnActivate shows or hides the selection mark
 * and, on selection, fills the description and passes the key to the popup.
 */
using UnityEngine;
using static MELNERIO.BaseData;

namespace MELNERIO
{
	public class WalkThroughBookListItem : MonoBehaviour
	{
		enum Parts
		{
			Button = 1,
			Select,
			Name,
		}
		
		/// <summary>
		/// Every row's toggle joins this same NGUI group, so selecting one row deselects the
		/// others.
		/// </summary>
		const int TOGGLE_NUM = 415;

		private UIToggle		_button;
		private GameObject		_selectMark;
		private UILabel			_contentName;
		private UILabel			_contentDesc;
		private WalkThroughItem	_data;
		private UIScrollView	_descScrollView;
		
		private bool			_isInitialize;
		
		/// <summary>
		/// Raises the initialize event.
		/// </summary>
		private void OnInitialize()
		{
			var dic = UI.GetUIChildList<GameObject>(gameObject);
			
			_button			= dic[(int)Parts.Button].GetComponent<UIToggle>();
			_selectMark		= dic[(int)Parts.Select];
			_contentName	= dic[(int)Parts.Name].GetComponent<UILabel>();

			_isInitialize	= true;
		}
		
		public void SetData(string key, WalkThroughItem item, UIScrollView leftScrollView, UIScrollView rightScrollView)
		{
			if(!_isInitialize)
			{
				OnInitialize();
			}

			_data				= item;
			_contentDesc		= rightScrollView.transform.FindChild("Text").GetComponent<UILabel>();
			_descScrollView		= rightScrollView;

			name				= key;
			_contentName.text	= _data.GetName;
			_button.GetComponent<UIDragScrollView>().scrollView = leftScrollView;
			_button.group		= TOGGLE_NUM;
		}
		
		public void OnActivate(bool isActive)
		{
			// Resets the description scroll position on both selection and deselection.
			_descScrollView.ResetPosition();
			_selectMark.gameObject.SetActive(isActive);
			if(isActive)
			{
				_contentDesc.text	= _data.GetDesc;
				// The row's name is its entry's key, which the book compares to choose a row again.
				PopupBase.GetPopup<GuideBookPopup>(PopupUINo.kGuideBookPopup).SetDataKey(name);
				
			}
		}
	}
}
