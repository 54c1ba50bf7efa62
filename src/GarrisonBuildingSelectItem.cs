/*
 * Fills one selectable building entry from a GarrisonBuildingInfoData row and, on click, passes
 * that row's BuildingIndex to the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class GarrisonBuildingSelectItem : MonoBehaviour
	{
		private enum Parts
		{
			kBuildingName = 1,
			kBuildingDescription = 2,
			kBuildingIcon = 3,
		}
		
		private Dictionary<int, GameObject> _itemParts = null;
		private int _buildingIndex = 0;
		private System.Action<int> _buttonAction = null;
		
		public void Initialize(BaseData.GarrisonBuildingInfoData garrisonBuildingData, System.Action<int> buttonAction)
		{
			_itemParts = UI.GetUIChildList<GameObject>(gameObject);
			_itemParts[(int)Parts.kBuildingName].GetComponent<UILabel>().text 			= garrisonBuildingData.StringName;
			_itemParts[(int)Parts.kBuildingDescription].GetComponent<UILabel>().text 	= garrisonBuildingData.StringDescription;
			_itemParts[(int)Parts.kBuildingIcon].GetComponent<UISprite>().spriteName 	= garrisonBuildingData.BuildingInfoImage;
			_buildingIndex = garrisonBuildingData.BuildingIndex;
			_buttonAction = buttonAction;
			
			EventDelegate.Add(gameObject.GetComponent<UIButton>().onClick, Click);
		}
		
		/// <summary>
		/// With a null callback the click does nothing.
		/// </summary>
		private void Click()
		{
			if (_buttonAction != null) {
				_buttonAction.Invoke(_buildingIndex);
			}
		}	
	}
}
