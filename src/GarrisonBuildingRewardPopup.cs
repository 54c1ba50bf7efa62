using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// What collecting a garrison building's work gave (PopupUINo.kGarrisonBuildingRewardPopup): a
	/// row for the work's own reward, the building grade's extra, the heroes' extra and the total
	/// (by GarrisonBuildingAcquireData.RewardType), each with its goods' picture and amount; the
	/// building's grade and the number of heroes that worked.
	/// </summary>
	public class GarrisonBuildingRewardPopup : PopupBase
	{
		private enum Parts
		{
			kRewardRows = 1,	// rows 1 to 4, one a RewardType
			kBuildingGrade = 5,
			kHeroCount = 6,
		}

		private enum RewardRowParts
		{
			kIcon = 1,
			kValue = 2,
		}

		/// <summary>
		/// rewardData: by RewardType, the goods type (BaseData.RewardGoodsType) and the amount.
		/// </summary>
		public void SetRewardPopupDataWithOpen(Dictionary<int, KeyValuePair<int, int>> rewardData, int buildingGrade, int heroCount)
		{
			foreach (KeyValuePair<int, KeyValuePair<int, int>> reward in rewardData)
			{
				Dictionary<int, GameObject> row = UI.GetUIChildList<GameObject>(parts[(int)Parts.kRewardRows + reward.Key]);
				string imageName;
				BaseData.RewardGoodsTextureImageName.TryGetValue(reward.Value.Key, out imageName);
				row[(int)RewardRowParts.kIcon].GetComponent<UITexture>().mainTexture = imageName != null ? Util.GetMaterialTexture(imageName) : null;
				row[(int)RewardRowParts.kValue].GetComponent<UILabel>().text = Util.GetPriceStringFromValue(reward.Value.Value);
			}
			GetPart<UILabel>(Parts.kBuildingGrade).text = Util.StringFormat(_Lang.Str(125), ".", buildingGrade.ToString());
			GetPart<UILabel>(Parts.kHeroCount).text = heroCount.ToString();

			OpenDefaultPopup();
		}
	}
}
