/*
 * Renders one row of the reward tier list: a grade sprite, the rank or score range the tier
 * covers, and the reward's icon and quantity. RankingInfoView's reward list calls SetData for each
 * row, and SetData runs Initialize each time to resolve the child widgets before filling them.
 */
using UnityEngine;
using MELNERIO;
using System.Collections.Generic;

namespace MELNERIO
{
    public class RankingRewardItem : MonoBehaviour
    {
        #region Member Variables
        /// <summary>
        /// Keys into the child dictionary returned by UI.GetUIChildList.
        /// </summary>
        enum Parts
        {
            kGradeIcon = 1,
            kScore,
            kRewardInfo,
            kRewardIcon
        }

        Dictionary<int, GameObject> _itemParts;
        UISprite _gradeIcon;
        UILabel _score;
        UILabel _rewardInfo;
        UITexture _rewardTextureIcon;
        #endregion

        #region Public Methods
        public void Initialize()
        {
            _itemParts = UI.GetUIChildList<GameObject>(this.gameObject);
            _gradeIcon = _itemParts[(int)Parts.kGradeIcon].GetComponent<UISprite>();
            _score = _itemParts[(int)Parts.kScore].GetComponent<UILabel>();
            _rewardInfo = _itemParts[(int)Parts.kRewardInfo].GetComponent<UILabel>();
            _rewardTextureIcon = _itemParts[(int)Parts.kRewardIcon].GetComponent<UITexture>();
        }

        /// <summary>
        /// A range_type of 2 adds "%" after each bound, and 3 puts "Score " before it; other types
        /// show the bare number. Equal bounds show one value; otherwise the two are joined by " ~
        /// ", so type 2 with 1 and 10 gives "1% ~ 10%".
        /// </summary>
        public void SetData(BaseData.RankingRewardData rewardData)
        {
            var front = string.Empty;
            var back = string.Empty;

            Initialize();

            _gradeIcon.spriteName = rewardData.Rating;

            if (rewardData.range_type == 2)
            {
                back = "%";
            }

            if (rewardData.range_type == 3)
            {
                front = "Score ";
            }

            if (rewardData.range_min == rewardData.range_max)
            {
                _score.text = Util.StringFormat(front, rewardData.range_min.ToString(), back);
            }
            else
            {
                _score.text = Util.StringFormat(front, rewardData.range_min.ToString(), back, " ~ ", front, rewardData.range_max.ToString(), back);
            }

            SetRewardInfo(rewardData.reward_id);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Same lookup as RankingInfoView's reward helper: only COUPON shop items produce a texture
        /// name and an "x " quantity. Other types leave the label empty and pass an empty name to
        /// GetMaterialTexture.
        /// </summary>
        void SetRewardInfo(int shopID)
        {
            var name = string.Empty;
            var quantity = string.Empty;

            ShopData.ShopItemData shopData = ShopData.Instance.GetShopItem(shopID);

            if(shopData.SaleType == ShopData.SALE_TYPE.COUPON)
            {
                if(BaseData.RewardGoodsTextureImageName.ContainsKey((int)shopData.ItemID))
                {
                    name = BaseData.RewardGoodsTextureImageName[(int)shopData.ItemID];
                }
                else
                {
                    Debug.LogError("RankingInfoView : Item ID is Not Contain To BaseData RewardGoodsImageName");
                }

                quantity = Util.StringFormat("x ", Util.GetPriceStringFromValue(shopData.CommonValue));
            }

            _rewardTextureIcon.mainTexture = Util.GetMaterialTexture(name);
            _rewardInfo.text = quantity;
        }
        #endregion
    }
}
