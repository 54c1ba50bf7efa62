/*
 * Checks, changes and classifies the player's currency balances kept on
 * SelfInfo.Instance.UserInfo. Each method takes the currency type as an int and casts it to
 * SelfInfo.User.GoodsType. Gold, diamond and honor points are handled, and each method treats
 * other types in its own way.
 */
using System.Collections.Generic;

namespace MELNERIO
{
    public class UserGoodsManagementBridge : MonoSingleton<UserGoodsManagementBridge>
    {
        /// <summary>
        /// Maps each goods type int to a sprite name. Type 1 has no entry, so looking it up with
        /// the indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> GoodsSpriteName = new Dictionary<int, string>(){{ 0, string.Empty }, { 2, "diamond_S" }, { 3, "medalBig" }, { 4, "coin" }};

        
        /// <summary>
        /// kNone always counts as affordable and an unknown type never does. Otherwise a balance
        /// below value fails; for example, Gold 100 against 150 returns false, and against 100
        /// returns true.
        /// </summary>
        public bool HasEnoughGoods(int type, int value)
        {
            switch ((SelfInfo.User.GoodsType)type)
            {
                case SelfInfo.User.GoodsType.kNone: break;
            
                case SelfInfo.User.GoodsType.kGold:
                {
                    if(SelfInfo.Instance.UserInfo.Gold < value)
                        return false;
                }
                break;
            
                case SelfInfo.User.GoodsType.kDiamond:
                {
                    if(SelfInfo.Instance.UserInfo.Diamond < value)
                        return false;
                }
                break;
            
                case SelfInfo.User.GoodsType.kHonorPoint:
                {
                    if(SelfInfo.Instance.UserInfo.HNP < value)
                        return false;
                }
                break;

                default: return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Adds value to the matching balance, so a negative value spends. No range check is made,
        /// and kNone or an unknown type changes nothing.
        /// </summary>
        public void CalculateGoods(int type, int value)
        {
            switch ((SelfInfo.User.GoodsType)type)
            {
                case SelfInfo.User.GoodsType.kGold: SelfInfo.Instance.UserInfo.Gold += value; break;
                case SelfInfo.User.GoodsType.kDiamond: SelfInfo.Instance.UserInfo.Diamond += value; break;
                case SelfInfo.User.GoodsType.kHonorPoint: SelfInfo.Instance.UserInfo.HNP += value; break;
            }
        }
        
        /// <summary>
        /// Unmapped types, including kNone, return ShopData.CATEGORY.NONE.
        /// </summary>
        public static ShopData.CATEGORY GetGoodsShopCategory(int userGoodsType)
        {
            ShopData.CATEGORY category = ShopData.CATEGORY.NONE;
            switch ((SelfInfo.User.GoodsType)userGoodsType)
            {
                case SelfInfo.User.GoodsType.kGold: category = ShopData.CATEGORY.GOLD; break;
                case SelfInfo.User.GoodsType.kDiamond: category = ShopData.CATEGORY.DIAMOND; break;
                case SelfInfo.User.GoodsType.kHonorPoint: category = ShopData.CATEGORY.HONOR; break;
            }
            return category;
        }
    }
}
