/*
 * Shows the detail panel for one item picked from the inventory list and runs its sell flow.
 * Initialize reads the item type from the picked object's name and fills one of two views. The
 * equipment view shows stats, the owner's card and the enchant. The material view shows the count,
 * a where-to-get text and a dungeon search. It also sets which action buttons respond. A sale
 * passes through popup callbacks named by string: OnSellBtnClick, then OnSaleSet (directly or
 * through the material count popup), then OnSale, which sends the server request. Responses update
 * the local inventory and gold and refresh the list. The button handlers read the fields
 * Initialize sets, so Initialize must run first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// Keeps the selection from the last Initialize call in private fields so the button and popup
	/// callbacks can act on it later.
	/// </summary>
	public class InventoryItemInfo : MonoBehaviour {
        /// <summary>
        /// Used to check sell mode when the panel opens and to refresh the list after a sale; both
        /// refresh calls skip it when it is null.
        /// </summary>
        public ItemInvenList InvenList;
        public Transform CharTrans;
        public Transform ItemTrans;
        public Transform EquipInfoTrans;
        public Transform MaterialInfoTrans;
        /// <summary>
        /// Container of the action buttons; hidden as a whole while the inventory list is in sell
        /// mode.
        /// </summary>
        public GameObject BtnsObj;

        public UIButton EnhanceBtn;
        public UIButton SellBtn;
        public UIButton DisaBtn;

        /// <summary>
        /// Material ID and count parsed from the picked list entry. OnSaleSet and OnPartSaleClick
        /// overwrite them with the values in their sale strings. For an equipment sale that is the
        /// base equipment ID and a count of 1.
        /// </summary>
        int itemIDForDump;
        int itemCountForDump;

        /// <summary>
        /// Result of SearchRecipeInDungeon. It is set to true when any dungeon lists the item, and
        /// nothing in this class sets it back to false.
        /// </summary>
        bool isExist = false;
        /// <summary>
        /// The dungeon SearchRecipeInDungeon picked as the item's source; SetDungeonInfo turns it
        /// into a coloured text line.
        /// </summary>
        BaseData.PvEDungeon.Key dungeonKey;
        BaseData.BaseItem recipeItem;

        /// <summary>
        /// Inventory serial number of the selected equipment. It is 0 for every non-equipment
        /// selection, and InstantiatePopupEquipManagement refuses to open with 0.
        /// </summary>
        ulong selecetedISN;
        Item.ETYPE selectedItemType;

        /// <summary>
        /// Entry point when a list entry is picked. A null item hides the whole panel and leaves
        /// every selection field as it was.
        /// </summary>
        public void Initialize(GameObject item)
        {
            if (item == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // The entry's object name must be the integer value of an Item.ETYPE; any other text
            // makes Convert.ToInt32 throw a FormatException.
            selectedItemType = (Item.ETYPE)System.Convert.ToInt32(item.name);
            selecetedISN = 0;

            if (selectedItemType == Item.ETYPE.EQUIPMENT)
            {
                // For equipment, the entry's first child is named with the item's serial number,
                // which becomes the inventory key together with the type.
                selecetedISN = System.Convert.ToUInt64(item.transform.GetChild(0).name);

                Item.Equipment invenItem = (Item.Equipment)SelfInfo.Instance.ItemInven[new Item.Key(selecetedISN, selectedItemType)];
                BaseData.Equipment baseItem = BaseData.Instance.GetEquipment(invenItem.ID);

                EquipInfoTrans.gameObject.SetActive(true);
                MaterialInfoTrans.gameObject.SetActive(false);

                // All three buttons are switched on for equipment, both in colour and through
                // their box colliders, since a collider is what lets the button receive clicks.
                EnhanceBtn.UpdateButtonColor(true);
                EnhanceBtn.GetComponent<BoxCollider>().enabled = true;
                SellBtn.UpdateButtonColor(true);
                SellBtn.GetComponent<BoxCollider>().enabled = true;
                DisaBtn.UpdateButtonColor(true);
                DisaBtn.GetComponent<BoxCollider>().enabled = true;

                // An EnchantID of -1 is the no-enchant value here and in the enchant panel further
                // down.
                ItemTrans.FindChild("Enchant").gameObject.SetActive((invenItem.EnchantID != -1) ? true : false);
                ItemTrans.FindChild("Class").gameObject.SetActive(false);
                ItemTrans.FindChild("Grade").gameObject.SetActive(true);
                Util.SetGradeStarSprite(ItemTrans.FindChild("Grade"), new Vector3(0.0f, -75.0f, 0.0f), baseItem.Grade, 15, true, true, baseItem.Type == 1);
                
                UISprite sprite = ItemTrans.FindChild("Image/bgGrade").GetComponent<UISprite>();
                // Grade stars of 1 or below fall back to 2 for the glow sprite. GradeStar 1 gives
                // a name built from "light_" and "2", while GradeStar 4 uses "4".
                sprite.spriteName = Util.StringFormat("light_", (baseItem.GradeStar > 1) ? baseItem.GradeStar.ToString() : "2");

                ItemTrans.FindChild("Image/Icon").GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(baseItem.ImageName);
                ItemTrans.FindChild("Image/Quantity").GetComponent<UILabel>().text = string.Empty;
                // Level 0 leaves the label blank; level 7 shows "+" followed by 7.
                ItemTrans.FindChild("Image/ReinforceLv").GetComponent<UILabel>().text = (invenItem.ReinforceLv == 0) ? string.Empty : Util.StringFormat("+", invenItem.ReinforceLv.ToString());

                transform.FindChild("Main/Name").GetComponent<UILabel>().text = baseItem.GetName;
                transform.FindChild("Main/Name").GetComponent<UILabel>().color = Util.GetGradeColor(baseItem.GradeStar);

                // Only equipped items show the owner card. The card is looked up through OwnerCSN
                // in the character inventory, and CharTrans is hidden otherwise.
                if (invenItem.IsEquipped())
                {
                    CharTrans.gameObject.SetActive(true);
                    SelfInfo.Character invenChar = SelfInfo.Instance.CharInven[invenItem.OwnerCSN];
                    BaseData.Character baseChar = BaseData.Instance.GetCharacter(invenChar.ID);
                    
                    CharTrans.FindChild("Image/Class").GetComponent<UISprite>().spriteName = Util.StringFormat("class_", baseChar.Class.ToString().ToLower());
                    CharTrans.FindChild("Image/frame").GetComponent<UISprite>().spriteName = baseChar.IsAwaken() ? "card_awaken" : "card_frame";
                    CharTrans.FindChild("Image/FullShot").GetComponent<UITexture>().mainTexture = Util.GetThumbnailTexture(baseChar.ImageName);
                    CharTrans.FindChild("Image/Grade/Frame").GetComponent<UISprite>().spriteName = Util.StringFormat("card_", baseChar.GradeStar.ToString());

                    CharTrans.FindChild("Image/Property").GetComponent<UISprite>().spriteName = baseChar.Element.ToString().ToLower();
                    Util.SetGradeStarSprite(CharTrans.FindChild("Grade"), new Vector3(0.0f, -85.0f, 0.0f), baseChar.Grade, 15, false, true, false, baseChar.AwakenType);
                }
                else
                {
                    CharTrans.gameObject.SetActive(false);
                }

                Transform abilityChildTrans = EquipInfoTrans.FindChild("Ability");
                Stat equipStat = new Stat();

                // If we are doing crafting.
                if (selecetedISN == 0)            
                {
                    // With serial number 0 there is no inventory instance to read, so the stats
                    // come from the base item table. Otherwise they come from the owned instance.
                    equipStat = Util.GetStat( baseItem );
                }
                else
                {
                    equipStat = Util.GetStat(invenItem);
                }

                SetStatToUI(equipStat, abilityChildTrans);

                EquipInfoTrans.FindChild("Enchant/Icon").GetComponent<UISprite>().spriteName = (invenItem.EnchantID != -1) ? "Enchantoff_on" : "Enchant_off";
                // Without an enchant, the label shows a fixed localized text instead of a
                // description.
                EquipInfoTrans.FindChild("Enchant/Desc").GetComponent<UILabel>().text = (invenItem.EnchantID != -1) ? BaseData.Instance.GetEquipEnchant(invenItem.EnchantID).GetDesc : _Lang.Str(10007);

                Item.Key newItemKey = new Item.Key(selecetedISN, Item.ETYPE.EQUIPMENT);
                // Viewing an item clears its new-item flag both in SelfInfo and on the list
                // entry's icon. The flag is therefore cleared only on the first view.
                if (SelfInfo.Instance.IsNewItem(newItemKey))
                {
                    SelfInfo.Instance.UnsetNewItem(newItemKey);
                    item.GetComponent<ItemInvenListItem>().SetNewIcon(false);
                }
            }
            else
            {
                // Non-equipment entries name their first child "ID_Count". For example "305_12"
                // gives itemIDForDump 305 and itemCountForDump 12. A name without an underscore
                // makes itemStrs[1] throw.
                var itemStrs = item.transform.GetChild(0).name.Split('_');
                itemIDForDump = itemCountForDump = 0;

                itemIDForDump = System.Convert.ToInt32(itemStrs[0]);
                itemCountForDump = System.Convert.ToInt32(itemStrs[1]);

                // Materials are keyed by type and ID with serial number 0, because stacks of one
                // ID share a single inventory entry.
                Item.Key invenItemKey = new Item.Key(0, selectedItemType, itemIDForDump);
                BaseData.BaseItem baseItem = BaseData.Instance.GetItem(selectedItemType, itemIDForDump);

                EquipInfoTrans.gameObject.SetActive(false);
                MaterialInfoTrans.gameObject.SetActive(true);

                // Materials can only be sold. Enhance and disassemble are greyed out and their
                // colliders disabled so clicks do not reach them.
                EnhanceBtn.UpdateButtonColor(false);
                EnhanceBtn.GetComponent<BoxCollider>().enabled = false;
                SellBtn.UpdateButtonColor(true);
                SellBtn.GetComponent<BoxCollider>().enabled = true;
                DisaBtn.UpdateButtonColor(false);
                DisaBtn.GetComponent<BoxCollider>().enabled = false;

                ItemTrans.FindChild("Enchant").gameObject.SetActive(false);
                ItemTrans.FindChild("Class").gameObject.SetActive(false);
                ItemTrans.FindChild("Grade").gameObject.SetActive(false);

                UISprite sprite = ItemTrans.FindChild("Image/bgGrade").GetComponent<UISprite>();
                // Unlike the equipment branch, there is no fallback here: the material's own
                // GradeStar picks the glow sprite.
                sprite.spriteName = Util.StringFormat("light_" + baseItem.GradeStar.ToString());

                // The icon name is the per-type prefix from Item.ItemImagePrefixes, indexed by the
                // enum value, followed by the ID.
                ItemTrans.FindChild("Image/Icon").GetComponent<UITexture>().mainTexture = Util.GetMaterialTexture(Item.ItemImagePrefixes[(int)selectedItemType] + itemIDForDump);
                ItemTrans.FindChild("Image/Quantity").GetComponent<UILabel>().text = Util.StringFormat("X", itemCountForDump.ToString());
                ItemTrans.FindChild("Image/ReinforceLv").GetComponent<UILabel>().text = string.Empty;

                transform.FindChild("Main/Name").GetComponent<UILabel>().text = baseItem.GetName;
                transform.FindChild("Main/Name").GetComponent<UILabel>().color = Util.GetGradeColor(baseItem.GradeStar);

                invenItemKey = new Item.Key(0, selectedItemType, itemIDForDump);
                // Fills recipeItem, isExist and dungeonKey for this material. The Desc2 text below
                // is taken from GetMaterialDesc2 and does not use them.
                SearchRecipeInDungeon(invenItemKey);

                CharTrans.gameObject.SetActive(false);
                MaterialInfoTrans.FindChild("Desc1").GetComponent<UILabel>().text = baseItem.GetDesc;
                MaterialInfoTrans.FindChild("Desc2").GetComponent<UILabel>().text = GetMaterialDesc2(invenItemKey);

                if (SelfInfo.Instance.IsNewItem(invenItemKey))
                {
                    SelfInfo.Instance.UnsetNewItem(invenItemKey);
                    item.GetComponent<ItemInvenListItem>().SetNewIcon(false);
                }
            }

            // Evaluated after either branch, so the buttons stay hidden in sell mode even for
            // equipment.
            BtnsObj.SetActive(!InvenList.IsOnSellMode());
        }

        /// <summary>
        /// Chooses a localized where-to-get text by item type. Types other than the three checked
        /// here get an empty string.
        /// </summary>
        string GetMaterialDesc2(Item.Key itemKey)
        {
            string attainDesc = string.Empty;

            if (itemKey.Type == Item.ETYPE.ENCHANT_SCROLL)
            {
                attainDesc = _Lang.Str(2462); // 인챈트의 주문서 : 던전을 클리어 하면 얻을 수 있습니다.
            }
            else if (itemKey.Type == Item.ETYPE.ENCHANT_STONE)
            {
                attainDesc = _Lang.Str(2463); // 인챈트의 비석 : 던전을 클리어 하면 얻을 수 있습니다.
            }
            else if (itemKey.Type == Item.ETYPE.EQUIP_RECIPE)
            {
                // 흐릿한 미궁 통행증
                if(itemKey.ID == 20 )
                {
                    attainDesc = _Lang.Str(2463); // 인챈트의 비석 : 던전을 클리어 하면 얻을 수 있습니다.
                }
                // 통행증
                else
                {
                    attainDesc = _Lang.Str(2464); // 제작의 비급 : 던전을 클리어 하면 얻을 수 있습니다.
                }
                
            }

            return attainDesc;
        }

        /// <summary>
        /// Fills the ability rows under abilityTrans, one child per stat, from the dictionary built
        /// from the Stat.
        /// </summary>
        public void SetStatToUI(Stat sumStat, Transform abilityTrans)
        {
            Dictionary<Stat.Type, int> statDic = sumStat.ToDic();

            // Every row is hidden first, so rows left over from a previously shown item with more
            // stats do not stay visible.
            for (int i = 0; i < abilityTrans.childCount; i++)
                NGUITools.SetActive(abilityTrans.GetChild(i).gameObject, false);

            int childCount = 0; int statType = 0; int statValue = 0;

            string suffix = string.Empty;
            // Rows are filled in the dictionary's enumeration order. For example, with 5 stats and
            // 3 child rows, only the first 3 stats appear.
            foreach (KeyValuePair<Stat.Type, int> entry in statDic)
            {
                statType = (int)entry.Key;
                statValue = (int)entry.Value;

                Transform statTrans = abilityTrans.GetChild(childCount);
                statTrans.gameObject.SetActive(true);

                // Percent-type stats get a "%" suffix. A value of 15 on such a stat renders as
                // "+15%" after the coloured stat name.
                suffix = (Stat.IsPercentStat(statType)) ? "%" : string.Empty;
                statTrans.FindChild("Text").GetComponent<UILabel>().text = Util.StringFormat("[BDB76B]", Stat.EquipStatNames[statType], " [FFA500]+", statValue.ToString(), suffix);
                statTrans.FindChild("Icon").GetComponent<UISprite>().spriteName = Util.StringFormat("ability_", statType.ToString());

                ++childCount;

                // Stops once every child row is used, so GetChild is never asked for an index past
                // the last row.
                if (childCount >= abilityTrans.childCount)
                    break;
            }

            // The grid is repositioned after the rows are toggled so the visible rows close up
            // without gaps.
            abilityTrans.GetComponent<UIGrid>().Reposition();
        }
        
        /// <summary>
        /// Closes the current popup and opens the equipment management popup on the chosen phase. A
        /// serial number of 0 (no equipment selected) does nothing.
        /// </summary>
        void InstantiatePopupEquipManagement(PopupEquipManagement.EPHASE selPhase, ulong ISN)
        {
            if (ISN == 0)
                return;

            PopupManager.Instance.ClosePopup();
            PopupBase.GetPopup<EquipManagementPopup>(PopupUINo.kEquipManagementPopup).OpenPopupWithSetData(ISN, selPhase);
        }

        /// <summary>
        /// Picks the starting tab of the management popup from the item's grade, reinforce level
        /// and kind.
        /// </summary>
        public void OnEnhanceBtnClick()
        {
            Item.Equipment invenItem = SelfInfo.Instance.ItemInven.GetEquipment(selecetedISN);
            BaseData.Equipment baseItem = BaseData.Instance.GetEquipment(invenItem.ID);

            // Equipment with a grade below 1 cannot be managed; a message is shown and nothing
            // opens.
            if ((int)baseItem.Grade < 1)
            {
                MessagePopup.OK(DGWMsg.NOT_ENOUGH_EQUIP_REINFORCE, "확인", null, "OnOKClicked");
                return;
            }

            PopupEquipManagement.EPHASE selPhase = PopupEquipManagement.EPHASE.REINFORCE;
            // Below level 10 the phase is REINFORCE. At level 10 or more it becomes CRAFT, unless
            // the item is event or raid gear or its first UpgradeCraftID is -1, in which case it
            // is ENCHANT. For example, level 12 with UpgradeCraftID[0] = 5 gives CRAFT.
            if (invenItem.ReinforceLv >= 10)
            {
                selPhase = PopupEquipManagement.EPHASE.CRAFT;
                if (baseItem.IsEventEquip || baseItem.IsRaidEquip || baseItem.UpgradeCraftID[0] == -1)
                {
                    selPhase = PopupEquipManagement.EPHASE.ENCHANT;
                }
            }

            // 악세서리는 제작 못함
            if (baseItem.Part == Item.EPART.ACCESSORY)
                selPhase = PopupEquipManagement.EPHASE.ENCHANT;

            InstantiatePopupEquipManagement(selPhase, selecetedISN);
        }

        /// <summary>
        /// Starts a sale by packing the selection into an underscore-separated string, the format
        /// OnSaleSet and OnPartSaleClick parse.
        /// </summary>
        void OnSellBtnClick()
        {
            if (selectedItemType == Item.ETYPE.EQUIPMENT)
            {
                Item.Equipment invenItem = (Item.Equipment)SelfInfo.Instance.ItemInven[new Item.Key(selecetedISN, selectedItemType)];
                // Equipment skips the count popup. The string is "ID_1_type_ISN", for example base
                // ID 1203 and serial 88 give "1203_1_", the type number, "_88".
                OnSaleSet(Util.StringFormat(invenItem.ID.ToString(), "_1_", System.Convert.ToInt32(selectedItemType).ToString(), "_", selecetedISN.ToString()));
            }
            else
            {
                // Materials send "ID_Count_type" without a serial number and go through the count
                // popup first.
                OnPartSaleClick(Util.StringFormat(itemIDForDump.ToString(), "_", itemCountForDump.ToString(), "_", ((int)selectedItemType).ToString()));
            }
        }

        /// <summary>
        /// Reached either directly or as the named callback of the material count popup. Turns the
        /// sale string into a price and asks the player to confirm.
        /// </summary>
        void OnSaleSet(object param)
        {
            var vals = ((string)param).Split('_');
            itemIDForDump = System.Convert.ToInt32(vals[0]);
            itemCountForDump = System.Convert.ToInt32(vals[1]);
            Item.ETYPE selType = (Item.ETYPE)System.Convert.ToInt32(vals[2]);
            ulong ISN = 0;
            if (selType == Item.ETYPE.EQUIPMENT)
            {
                ISN = System.Convert.ToUInt64(vals[3]);
            }

            // Equipment sells at the base price. For materials, the unit price is multiplied by
            // the count chosen in the popup (MessagePopup.ActualSaleItemCount), not by the count
            // in the string. For example, price 50 with 4 chosen gives 200.
            int itemPrice = BaseData.Instance.GetItem(selType, itemIDForDump).Price;

            if (selType != Item.ETYPE.EQUIPMENT)
            {
                itemPrice = itemPrice * MessagePopup.ActualSaleItemCount;
            }

            // A material sale with zero or fewer items chosen stops here with a message, before
            // any confirmation is shown.
            if (selType != Item.ETYPE.EQUIPMENT && MessagePopup.ActualSaleItemCount <= 0)
            {
                MessagePopup.OK(DGWMsg.SALE_ATLEAST_ONE_ITEM, "확인", null, "OnOKClicked");
                return;
            }

            // OnSale unboxes these values as int and ulong. Unboxing needs the exact boxed type,
            // so ISN has to stay a ulong and the first three values ints, or the casts there throw
            // InvalidCastException.
            object[] messageParam = new object[4] { (int)selType, itemIDForDump, itemPrice, ISN };

            // "OnSale" is the method name the popup calls on this gameObject with messageParam, so
            // renaming OnSale breaks the confirmation.
            MessagePopup.YesNo(string.Format(_Lang.Str(1344), Util.GetPriceStringFromValue(itemPrice)), _Lang.Str(55), _Lang.Str(54), gameObject, "OnSale", messageParam, null, "OnCancelClick");
        }

        /// <summary>
        /// Opens the material count popup. It calls OnSaleSet back on this gameObject with the same
        /// sale string, and the chosen count is left in MessagePopup.ActualSaleItemCount.
        /// </summary>
        void OnPartSaleClick(object param)
        {
            var vals = ((string)param).Split('_');

            itemIDForDump = System.Convert.ToInt32(vals[0]);
            itemCountForDump = System.Convert.ToInt32(vals[1]);
            Item.ETYPE selType = (Item.ETYPE)System.Convert.ToInt32(vals[2]);

            MessagePopup.SaleMaterial(selType, itemIDForDump, gameObject, "OnSaleSet", param, gameObject, string.Empty, null, itemCountForDump); // #09949
        }

        /// <summary>
        /// Sends the sale once the player confirms. vals holds type, ID, price and serial number in
        /// the order built by OnSaleSet.
        /// </summary>
        void OnSale(object param)
        {
            object[] vals = (object[])param;
            Item.ETYPE selType = (Item.ETYPE)(int)vals[0];

            if (selType == Item.ETYPE.EQUIPMENT)
            {
                Item.Equipment invenItem = SelfInfo.Instance.ItemInven.GetEquipment((ulong)vals[3]);

                // Equipped gear cannot be sold directly. The player is asked to unequip first, and
                // SellUnequipedOK continues from the stored selection fields because this popup
                // passes no parameter.
                if (invenItem.IsEquipped()) // #09719
                {
                    MessagePopup.YesNo(_Lang.Str(1821), _Lang.Str(55), _Lang.Str(54), gameObject, "SellUnequipedOK", null, null, "OnCancelClick");
                    return;
                }

                HTTPRequest req = new HTTPRequest("sellEquipment");
                req.EncodeUInt64("ISN", (ulong)vals[3]);
                NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnSellEquipmentResponse);
            }
            else
            {
                HTTPRequest req = new HTTPRequest("sellItem");
                // The request carries type, ID and count only. The price in vals[2] is not sent,
                // and Cnt is read again from MessagePopup.ActualSaleItemCount.
                req.EncodeInt("Type", (int)vals[0]);
                req.EncodeInt("ID", (int)vals[1]);
                req.EncodeInt("Cnt", MessagePopup.ActualSaleItemCount);
                // The type is forwarded as the callback's first parameter, and OnSellItemResponse
                // unboxes it as an int.
                NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnSellItemResponse, vals[0]);
            }
        }

        /// <summary>
        /// First step of selling equipped gear: it sends ISN 0 for the owner's slot of this item's
        /// part. The sale itself is sent only once that update has answered.
        /// </summary>
        void SellUnequipedOK()
        {
            Item.Equipment invenItem = (Item.Equipment)SelfInfo.Instance.ItemInven[new Item.Key(selecetedISN, selectedItemType)];
            BaseData.Equipment baseItem = BaseData.Instance.GetEquipment(invenItem.ID);

            HTTPRequest req1 = new HTTPRequest("charequipupdate");
            req1.EncodeUInt64("CSN", invenItem.OwnerCSN);
            req1.EncodeInt("Part", (int)baseItem.Part);
            req1.EncodeUInt64("ISN", 0);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req1, OnCharEquipUpdateResponse);
        }

        /// <summary>
        /// Applies the equipment change locally before sending the sale. The serial number comes
        /// from selecetedISN, so the selection must not change between the two requests.
        /// </summary>
        void OnCharEquipUpdateResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.UpdateCharacterEquipment(res);

            HTTPRequest req2 = new HTTPRequest("sellEquipment");
            req2.EncodeUInt64("ISN", selecetedISN);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req2, OnSellEquipmentResponse);
        }

        /// <summary>
        /// Removes the sold item by the serial number in the response, adds the gold difference,
        /// closes the current popup, and refreshes the list and the main bar.
        /// </summary>
        void OnSellEquipmentResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.ItemInven.RemoveItem(res.DecodeUInt64("ISN"));
            SelfInfo.Instance.GoldUpdateAfterSell(res.DecodeInt("DeltaGold"));

            PopupManager.Instance.ClosePopup();

            if (InvenList != null)
                InvenList.UpdateList(false);

            Util.UpdateMainBar();

            MessagePopup.OK(DGWMsg.SELL_ITEM_COMPLETE, "확인", null, "OnOKClicked");
        }

        /// <summary>
        /// Removes the sold count of the stack by type and ID, adds the gold and achievement points
        /// from the response, then refreshes. This path closes no popup.
        /// </summary>
        void OnSellItemResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.ItemInven.RemoveItem((Item.ETYPE)res.DecodeInt(0, "Type"), res.DecodeInt(0, "ID"), res.DecodeInt(0, "Cnt"));
            SelfInfo.Instance.GoldUpdateAfterSell(res.DecodeInt(0, "DeltaGold"));
            SelfInfo.Instance.Achievements.UpdatePoint(res);
            Item.ETYPE selType = (Item.ETYPE)((int)param[0]);

            if (InvenList != null)
                InvenList.UpdateList(false);

            Util.UpdateMainBar();

            MessagePopup.OK(DGWMsg.SELL_ITEM_COMPLETE, "확인", null, "OnOKClicked");

            return;
        }        

        /// <summary>
        /// Finds which PvE dungeon the item comes from and stores it in dungeonKey; recipeItem is
        /// set from the base table for every type. A match at index 0 of a dungeon's list ends the
        /// search at once. Otherwise the dungeon with the smallest matching index is kept.
        /// </summary>
        void SearchRecipeInDungeon(Item.Key itemKey)
        {
            recipeItem = BaseData.Instance.GetItem(itemKey.Type, itemKey.ID);

            // For equipment, the lookup compares against the ID returned by GetCubicEquipID, not
            // the item's own ID. An ID of -1 is not searched.
            if (itemKey.Type == Item.ETYPE.EQUIPMENT)          //장비
            {
                if (itemKey.ID == -1)
                    return;

                int cubicEquipID = BaseData.Instance.GetCubicEquipID(itemKey.ID);

                Dictionary<BaseData.PvEDungeon.Key, BaseData.PvEDungeon> pvEDungeonDic = BaseData.Instance.GetPvEDungeonDic();

                foreach (var itorPvE in pvEDungeonDic)
                {
                    // This index is reset for every dungeon, so in this branch each dungeon with a
                    // match overwrites dungeonKey. Without an index-0 hit, the last such dungeon
                    // in the dictionary's order is kept.
                    int selRecipeIndex = -1;

                    BaseData.PvEDungeon pveDungeon = BaseData.Instance.GetPvEDungeon(itorPvE.Key);
                    for (int i = 0; i < pveDungeon.EquipmentID.Length; i++)
                    {
                        if (pveDungeon.EquipmentID[i] == cubicEquipID)
                        {
                            isExist = true;

                            if (i == 0) //18도 흐린 미궁
                            {
                                dungeonKey = itorPvE.Key;
                                return;
                            }

                            if (selRecipeIndex == -1)
                            {
                                selRecipeIndex = i;
                                dungeonKey = itorPvE.Key;
                            }
                            else if (selRecipeIndex > i)
                            {
                                selRecipeIndex = i;
                                dungeonKey = itorPvE.Key;

                                if (i == 0)
                                {
                                    dungeonKey = itorPvE.Key;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else if (itemKey.Type == Item.ETYPE.ENCHANT_SCROLL) //인챈트 주문서
            {
                // Here the index lives outside the dungeon loop, so the smallest index across all
                // dungeons wins. For example, a match at index 3 in one dungeon and at index 1 in
                // a later one keeps the later one. On a tie the earlier dungeon stays.
                int selRecipeIndex = -1;

                Dictionary<BaseData.PvEDungeon.Key, BaseData.PvEDungeon> pvEDungeonDic = BaseData.Instance.GetPvEDungeonDic();

                foreach (var itorPvE in pvEDungeonDic)
                {
                    // Dungeons with ActID 0 on Normal difficulty are left out of the scroll
                    // search; the stone and recipe searches skip them the same way.
                    if ((itorPvE.Key.ActID == 0) && (itorPvE.Key.Difficulty == Difficulty.eDifficulty.Normal))
                        continue;

                    BaseData.PvEDungeon pveDungeon = BaseData.Instance.GetPvEDungeon(itorPvE.Key);
                    for (int i = 0; i < pveDungeon.EnchantScrollID.Length; i++)
                    {
                        if (pveDungeon.EnchantScrollID[i] == itemKey.ID)
                        {
                            isExist = true;

                            if (i == 0) //18도 흐린 미궁
                            {
                                dungeonKey = itorPvE.Key;
                                return;
                            }

                            if (selRecipeIndex == -1)
                            {
                                selRecipeIndex = i;
                                dungeonKey = itorPvE.Key;
                                if (i == 0)//20도 초기화
                                {
                                    dungeonKey = itorPvE.Key;
                                    return;
                                }
                            }
                            else if (selRecipeIndex > i)
                            {
                                selRecipeIndex = i;
                                dungeonKey = itorPvE.Key;
                                if (i == 0)
                                {
                                    dungeonKey = itorPvE.Key;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else if (itemKey.Type == Item.ETYPE.ENCHANT_STONE)  //인챈트 비석
            {
                // Same smallest-index search as for scrolls, over each dungeon's EnchantStoneID
                // list.
                int selRecipeIndex = -1;

                Dictionary<BaseData.PvEDungeon.Key, BaseData.PvEDungeon> pvEDungeonDic = BaseData.Instance.GetPvEDungeonDic();

                foreach (var itorPvE in pvEDungeonDic)
                {
                    if ((itorPvE.Key.ActID == 0) && (itorPvE.Key.Difficulty == Difficulty.eDifficulty.Normal))
                        continue;

                    BaseData.PvEDungeon pveDungeon = BaseData.Instance.GetPvEDungeon(itorPvE.Key);
                    for (int i = 0; i < pveDungeon.EnchantStoneID.Length; i++)
                    {
                        if (pveDungeon.EnchantStoneID[i] == itemKey.ID)
                        {
                            isExist = true;

                            if (i == 0) //18도 흐린 미궁
                            {
                                dungeonKey = itorPvE.Key;
                                return;
                            }

                            if (selRecipeIndex == -1)
                            {
                                selRecipeIndex = i;
                                dungeonKey = itorPvE.Key;
                                if (i == 0)//20도 초기화
                                {
                                    dungeonKey = itorPvE.Key;
                                    return;
                                }
                            }
                            else if (selRecipeIndex > i)
                            {
                                selRecipeIndex = i;
                                dungeonKey = itorPvE.Key;
                                if (i == 0)
                                {
                                    dungeonKey = itorPvE.Key;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else if (itemKey.Type == Item.ETYPE.EQUIP_RECIPE)       //제작의 비급
            {
                // The cast needs GetItem to return an EquipRecipe for recipe items. Recipes of
                // Type 1 get a preset key first, and any match in the loop below still replaces
                // it.
                if ( ((BaseData.EquipRecipe)recipeItem).Type == 1)
                {
                    dungeonKey = new BaseData.PvEDungeon.Key(4, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY);
                }

                int selRecipeIndex = -1;

                Dictionary<BaseData.PvEDungeon.Key, BaseData.PvEDungeon> pvEDungeonDic = BaseData.Instance.GetPvEDungeonDic();

                foreach (var itorPvE in pvEDungeonDic)
                {
                    if ((itorPvE.Key.ActID == 0) && (itorPvE.Key.Difficulty == Difficulty.eDifficulty.Normal))
                        continue;

                    BaseData.PvEDungeon pveDungeon = BaseData.Instance.GetPvEDungeon(itorPvE.Key);
                    for (int i = 0; i < pveDungeon.EquipRecipeID.Length; i++)
                    {
                        if (pveDungeon.EquipRecipeID[i] == itemKey.ID)
                        {
                            isExist = true;

                            if (i == 0) //18도 흐린 미궁
                            {
                                dungeonKey = itorPvE.Key;
                                return;
                            }

                            if (selRecipeIndex == -1)
                            {
                                selRecipeIndex = i;
                                dungeonKey = itorPvE.Key;
                                if (i == 0)//20도 초기화
                                {
                                    dungeonKey = itorPvE.Key;
                                    return;
                                }
                            }
                            else if (selRecipeIndex > i)
                            {
                                selRecipeIndex = i;
                                dungeonKey = itorPvE.Key;
                                if (i == 0)
                                {
                                    dungeonKey = itorPvE.Key;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one coloured label line from dungeonKey. ActID 4 gives a fixed red line; any
        /// other ActID gives a green line with difficulty and act names.
        /// </summary>
        string SetDungeonInfo()
        {
            string actName = string.Empty;
            string diffName = string.Empty;

            if (dungeonKey.ActID == 4)
            {
                return Util.StringFormat("[FF0000]", _Lang.Str(619), "- ", _Lang.Str(617), "[-]\n"); // 하드타임어택
            }

            // Only ActIDs 0 to 3 have a name; any other value leaves actName empty.
            switch (dungeonKey.ActID)
            {
                case 0: actName = _Lang.Str(193); break;    // 18 흐린 미궁
                case 1: actName = _Lang.Str(194); break;    // 19 회색 평원
                case 2: actName = _Lang.Str(195); break;    // 20 잿빛 신전
                case 3: actName = _Lang.Str(322); break;    // 21 검은 감옥
            }

            switch (dungeonKey.Difficulty)
            {
                // Each difficulty name carries a trailing space so it reads apart from the act
                // name that follows it in the line.
                case Difficulty.eDifficulty.Normal:  diffName = Util.StringFormat(_Lang.Str(34), " "); break;
                case Difficulty.eDifficulty.Hard:    diffName = Util.StringFormat(_Lang.Str(35), " "); break;
                case Difficulty.eDifficulty.VeryHard:    diffName = Util.StringFormat(_Lang.Str(184), " "); break;
                case Difficulty.eDifficulty.Helldom: diffName = Util.StringFormat(_Lang.Str(36), " "); break;
                case Difficulty.eDifficulty.Fury:    diffName = Util.StringFormat(_Lang.Str(37), " "); break;
            }

            return Util.StringFormat("[00FF00]", _Lang.Str(619), "- ", diffName, actName, "[-]\n");
        }

        /// <summary>
        /// Opens the hero info view for the character wearing the selected equipment, looked up
        /// through its OwnerCSN.
        /// </summary>
        void HeroInfoOpen()
        {
            Item.Equipment invenItem = (Item.Equipment)SelfInfo.Instance.ItemInven[new Item.Key(selecetedISN, selectedItemType)];
            var view = ContentsViewBase.GetView<HeroInfoView>(ViewNo.kHeroInfoView);
            view.OpenView();
            view.SetViewData(SelfInfo.Instance.GetCharFromCharInven(invenItem.OwnerCSN), SelfInfo.Instance.CharInven,false);
        }
    }
}
