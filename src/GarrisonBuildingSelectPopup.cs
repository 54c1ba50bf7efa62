/*
 * Builds a list of garrison buildings and reports the chosen building number to a caller.
 * OnInitialize creates one list item for each entry in the base data's garrison building table and
 * wires each item to SelectBuildingEvent. OpenGarrisonSelectBuildingPopup stores the callback and
 * shows the popup. A click keeps the number in _bsn while a yes/no message asks for confirmation,
 * and only the confirming reply passes it on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// 보유한 건물 리스트 팝업
	/// </summary>
	public class GarrisonBuildingSelectPopup : PopupBase
	{
		private const string BUILDING_LIST_ITEM = "Prefab/GarrisonBuildingSelectItem";

		private enum Parts
		{
			kBuildingList = 1
			,
		}

		private Dictionary<int, GameObject> _popupParts;

		private UIGrid _buildingListGrid;

		/// <summary>
		/// Building number from the last item click, kept until SelectBuildingComplete reads it
		/// after the confirmation reply.
		/// </summary>
		private int _bsn;

		private System.Action<int> _selectBuildingAction;

		protected override void OnInitialize()
		{
			_popupParts = UI.GetUIChildList<GameObject>(gameObject);

			GameObject go = _popupParts[(int)Parts.kBuildingList];
			
			_buildingListGrid = UI.GetUIChildList<GameObject>(go)[0].GetComponent<UIGrid>();
			
			BaseData.GarrisonBuildingInfoData gbData = null;
			
			// 건물 리스트 만들기 Start
			System.Collections.IDictionaryEnumerator enumerator = (System.Collections.IDictionaryEnumerator)Singleton<BaseData>.Instance.GetGarrisonBuildingData().GetEnumerator();
			while (enumerator.MoveNext())
			{
				gbData = enumerator.Value as BaseData.GarrisonBuildingInfoData;

				go = ResourceLoader.CreatePrefab(BUILDING_LIST_ITEM, _buildingListGrid.transform);

				go.GetComponent<GarrisonBuildingSelectItem>().Initialize(gbData, SelectBuildingEvent);
			}
			
			// Items are all parented to the grid first, then laid out in a single pass.
			_buildingListGrid.Reposition();
		}

		public void OpenGarrisonSelectBuildingPopup(System.Action<int> selectBuildingAction)
		{
			_selectBuildingAction = selectBuildingAction;
			
			OpenDefaultPopup();
		}

		private void SelectBuildingEvent(int bsn)
		{
			// Zero is treated as an invalid number: it is logged, the popup closes and the
			// callback is not called.
			if (bsn == 0)
			{
				Debug.LogError("GarrisonBuildingSelectPopup : buildingIndex is Zero");
				
				ClosePopup();
				
				return;
			}
			
			_bsn = bsn;
			
			// The message popup receives the reply handlers as method-name strings on this
			// gameObject, so renaming SelectBuildingComplete breaks confirmation.
			MessagePopup.YesNo(_Lang.Str(4084), _Lang.Str(55), _Lang.Str(54), gameObject, "SelectBuildingComplete", null, null, "OnCancelClick");
		}
		/// <summary>
		/// Closes the popup first, then hands the stored number to the callback if one was given.
		/// </summary>
		private void SelectBuildingComplete()
		{
			ClosePopup();
			
			if( _selectBuildingAction != null )
				_selectBuildingAction(_bsn);
		}
	}
}//end of namespace MELNERIO
