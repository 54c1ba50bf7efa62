/*
 * Shows the cost and gains of upgrading a garrison building to its next grade. Once the user
 * confirms and holds enough goods, it passes the target grade to a caller. OnInitialize binds the
 * widgets, so it must run before OpenGarrisonBuildingUpgradePopup, which fills them from the
 * next-grade data and compares that data with the current grade to list hero slot and gold
 * increases. OKClick checks goods through UserGoodsManagementBridge and either calls the confirm
 * callback or raises a message popup, from which MoveToShop can open the matching shop tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// 건물 업그레이드 
	/// </summary>
	public class GarrisonBuildingUpgradePopup : PopupBase
	{
		
		private enum Parts
		{
			kBuildingImage = 1
			, kBuildingUpgradeCostType
			, kBuildingUpgradeCostValue
			, kUpgradeGradeInfo
			, kUpgradePlusValueInfo
			, kButtonNO
			, kButtonOK
		}
		
		private Dictionary<int, GameObject> _popupParts;

		//참조
		private BaseData.GarrisonBuildingUpgradeData _buildingNextUpgradeData;

		/// <summary>
		/// Copied from the next grade's BuildGrade; this is the value handed to the confirm
		/// callback.
		/// </summary>
		private int _targetGrade;
		
		private UISprite _buildingImage;
		
		private UISprite _upgradeCostType;

		private UILabel _upgradeCostValue;
		private UILabel _upgradeGradeInfo;
		private UILabel _upgradeTotalValueInfo;

		private Action<int> _confirmAction;

		protected override void OnInitialize()
		{
			_popupParts = UI.GetUIChildList<GameObject>(gameObject);

			_buildingImage = _popupParts[(int)Parts.kBuildingImage].GetComponent<UISprite>();
			_upgradeCostType = _popupParts[(int)Parts.kBuildingUpgradeCostType].GetComponent<UISprite>();
			_upgradeCostValue = _popupParts[(int)Parts.kBuildingUpgradeCostValue].GetComponent<UILabel>();
			_upgradeGradeInfo = _popupParts[(int)Parts.kUpgradeGradeInfo].GetComponent<UILabel>();
			_upgradeTotalValueInfo = _popupParts[(int)Parts.kUpgradePlusValueInfo].GetComponent<UILabel>();

			EventDelegate.Add(_popupParts[(int)Parts.kButtonNO].GetComponent<UIButton>().onClick, ClosePopup);
			EventDelegate.Add(_popupParts[(int)Parts.kButtonOK].GetComponent<UIButton>().onClick, OKClick);
		}
		
		public void OpenGarrisonBuildingUpgradePopup(BaseData.GarrisonBuildingUpgradeData currentUpgradeData ,BaseData.GarrisonBuildingUpgradeData nextUpgradeData, Action<int> confirmAction)
		{
			OpenDefaultPopup();
			
			_buildingNextUpgradeData = nextUpgradeData;
			_targetGrade = nextUpgradeData.BuildGrade;
			_confirmAction = confirmAction;

			_buildingImage.spriteName = _buildingNextUpgradeData.BuildingImage;

			_upgradeCostType.spriteName = UserGoodsManagementBridge.GoodsSpriteName[_buildingNextUpgradeData.UpgradeCostType];

			_upgradeCostValue.text = Util.GetPriceStringFromValue(_buildingNextUpgradeData.UpgradeCostValue);

			// Joins two copies of the same grade word into a pattern such as "<grade>.{0} >>
			// <grade>.{1}", whose placeholders the next line fills.
			var str = Util.StringFormat(_Lang.Str(125), ".{0} >> ", _Lang.Str(125), ".{1}");

			// The previous grade is taken as BuildGrade - 1, so a next grade of 3 reads as grade 2
			// >> grade 3.
			_upgradeGradeInfo.text = string.Format(str, _buildingNextUpgradeData.BuildGrade - 1, _buildingNextUpgradeData.BuildGrade);
			
			// 모집용사 증가 계산.
			string heroUnlockValueString = string.Empty;
			bool hasHeroValueInfo = false;

			// Only a positive difference is shown: 4 slots next against 3 now gives "+1", while
			// equal or fewer slots leave the string empty.
			int heroValue = nextUpgradeData.ExtendHeroSlotCount - currentUpgradeData.ExtendHeroSlotCount;

			if( heroValue > 0 )
			{
				str = Util.StringFormat(_Lang.Str(4096), " +{0}");
			
				heroUnlockValueString = string.Format(str, heroValue);
				
				hasHeroValueInfo = true;
			}
			
			// 골드 획득량 증가 계산.
			string goldValueString = string.Empty;
			bool hasGoldValueInfo = false;

			// The gold acquisition bonus follows the same rule: only a positive difference is
			// shown.
			int aquireValue = nextUpgradeData.PlusAquireValue - currentUpgradeData.PlusAquireValue;
			
			if( aquireValue > 0 )
			{
				str = Util.StringFormat(_Lang.Str(4095), " +{0}");
			
				goldValueString = string.Format(str, aquireValue);
				
				hasGoldValueInfo = true;
			}
			
			// Gold comes first and hero slots second, joined by ", " only when both are present.
			// When neither increased, the label is set to an empty string.
			string allText = string.Empty;
			
			// 골드 정보가 있을 경우.
			if( hasGoldValueInfo )
			{
				allText = goldValueString;
			}
			
			if( hasHeroValueInfo )
			{
				if( string.IsNullOrEmpty(allText) )
					allText = heroUnlockValueString;
				else
					allText = Util.StringFormat(allText, ", ", heroUnlockValueString);
			}
			
			_upgradeTotalValueInfo.text = allText;
		}
		
		// OK버튼 클릭 이벤트
		private void OKClick()
		{
			// 재화 체크 . 
			if(!MonoSingleton<UserGoodsManagementBridge>.Instance.HasEnoughGoods(_buildingNextUpgradeData.UpgradeCostType, _buildingNextUpgradeData.UpgradeCostValue))
			{
				// For cost type 3 only a notice is shown. Other cost types offer to move to the
				// shop.
				if(_buildingNextUpgradeData.UpgradeCostType == 3) 
				{
					MessagePopup.OK(_Lang.Str(944),"확인");
					return;
				}
				
				// MoveToShop is named as a string and receives the cost type as its argument, so
				// the method name and signature must match.
				MessagePopup.IconAndAmountYesNoSpritePopup(_Lang.Str(4092), UserGoodsManagementBridge.GoodsSpriteName[_buildingNextUpgradeData.UpgradeCostType], _buildingNextUpgradeData.UpgradeCostValue, _Lang.Str(55), _Lang.Str(54), gameObject, "MoveToShop", _buildingNextUpgradeData.UpgradeCostType, null, "OnCancelClick");
				
				return;
			}
				
			// The callback runs before ClosePopup here, the reverse of the order in the building
			// select popup.
			if( _confirmAction != null )
				_confirmAction(_targetGrade);
				
			ClosePopup();
		}
		
		// 상점으로 이동
		private void MoveToShop(int garrisonGoodsType)
		{
			// Maps the goods type to a shop category, opens the shop view, then switches it to
			// that tab.
			ShopData.CATEGORY goodsShopType = UserGoodsManagementBridge.GetGoodsShopCategory(garrisonGoodsType);

			ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).OpenView();
			ContentsViewBase.GetView<ShopView>(ViewNo.kShopView).ChangeTab(goodsShopType);
			
			ClosePopup();
		}
	}
}//end of namespace MELNERIO
