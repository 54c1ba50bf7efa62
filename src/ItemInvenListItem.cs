/*
 * One cell of the item inventory grid, driven by an ItemInvenList. Initialize reads a positional
 * parameter array to show an empty slot, an equipment item or a stackable material. It then
 * restores its check and info highlights by asking the list whether this item's key string is
 * recorded. Outside sell mode a click marks the item for the info panel. In sell mode the checkbox
 * toggles it into a sell list capped at ten, and equipped gear is first unequipped through a
 * server request.
 */
using UnityEngine;

namespace MELNERIO
{
    public class ItemInvenListItem : MonoBehaviour
    {
        private ItemInvenList itemInvenList;
        private bool isSelected;
        private bool isInfoSelected;
        private Item.ETYPE itemType;
        private Item.Key itemKey;
        private int itemID;
        private int itemCnt;
        private int invenIdx;
        /// <summary>
        /// Scene-assigned objects whose visibility the IsSelected and IsInfoSelected setters keep
        /// in step with their flags.
        /// </summary>
        public GameObject CheckMark;
        public GameObject InfoSelect;

        public bool IsSelected
        {
            get 
            { 
                return isSelected; 
            }
            set
            {
                isSelected = value;
                CheckMark.SetActive(isSelected);
            }
        }

        public bool IsInfoSelected
        {
            get
            {
                return isInfoSelected;
            }
            set
            {
                isInfoSelected = value;
                InfoSelect.SetActive(isInfoSelected);
            }
        }

        public void OnItemUnselect()
        {
            IsInfoSelected = false;
        }

        /// <summary>
        /// param is read by position: 0 is the ISN, 1 the Item.ETYPE, 2 the item ID, 3 the count
        /// and 8 the inventory index; no other positions are read here.
        /// </summary>
        public void Initialize(ItemInvenList invenList, object[] param)
        {
            this.itemInvenList = invenList;
            var image = this.transform.FindChild("Image");
            var eclass = this.transform.FindChild("Class");
            var enchant = this.transform.FindChild("Enchant");
            var cursor = this.transform.GetChild(0);
            image.gameObject.SetActive(true);

            // Shows the check mark from the field's current value before the real state is
            // restored at the end of Initialize.
            CheckMark.SetActive(isSelected);
            itemType = (Item.ETYPE)param[1];
            itemCnt = (int)param[3];
            // An ETC type is treated as an empty slot, and CheckSelected and CheckInfoSelected
            // always return false for it.
            if (itemType == Item.ETYPE.ETC)
            {
                // 빈슬롯
                cursor.gameObject.SetActive(false);
                image.gameObject.SetActive(false);
                eclass.gameObject.SetActive(false);
                enchant.gameObject.SetActive(false);
                this.transform.name = "empty";
                this.transform.FindChild("Checkbox").gameObject.SetActive(false);
            }
            else if (itemType == Item.ETYPE.EQUIP)
            {
                // 장비
                cursor.gameObject.SetActive(!itemInvenList.IsOnSellMode());
                image.gameObject.SetActive(true);
                eclass.gameObject.SetActive(false);
                enchant.gameObject.SetActive(true);
                this.transform.FindChild("Checkbox").gameObject.SetActive(itemInvenList.IsOnSellMode());

                // The key combines ISN, type and ID, and the equipment is then read from the
                // player's inventory by that key.
                itemKey = new Item.Key((ulong)param[0], itemType, (int)param[2]);
                var item = (Item.Equipment)SelfInfo.Instance.ItemInven[itemKey];
                itemID = item.ID;
                var tItem = Singleton<BaseData>.Instance.GetEquipment(itemID);

                this.transform.name = ((int)itemType).ToString();
                cursor.name = ((ulong)param[0]).ToString();
                image.FindChild("bgGrade").gameObject.SetActive(true);
                image.FindChild("bgGrade").GetComponent<UISprite>().spriteName = Util.StringFormat("light_", tItem.GradeStar <= 1 ? "2" : tItem.GradeStar.ToString());
                image.FindChild("Icon").GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(tItem.ImageName);
                SetNewIcon(SelfInfo.Instance.IsNewItem(itemKey));
                image.FindChild("Quantity").GetComponent<UILabel>().text = string.Empty;
                image.FindChild("ReinforceLv").GetComponent<UILabel>().text = item.ReinforceLv == 0 ? string.Empty : Util.StringFormat("+{0}", item.ReinforceLv);
                image.FindChild("Equiped").gameObject.SetActive(item.IsEquipped());

                // An EnchantID of -1 hides the enchant marker that was just turned on.
                if (item.EnchantID == -1)
                    enchant.gameObject.SetActive(false);
            }
            else
            {
                // 재료
                cursor.gameObject.SetActive(!itemInvenList.IsOnSellMode());
                image.gameObject.SetActive(true);
                eclass.gameObject.SetActive(false);
                enchant.gameObject.SetActive(false);
                this.transform.FindChild("Checkbox").gameObject.SetActive(itemInvenList.IsOnSellMode());

                // Materials are keyed with ISN 0 and their ID; the cursor name joins ID and count,
                // so ID 2001 with 15 units becomes 2001_15 and the quantity reads X15.
                itemKey = new Item.Key(0, itemType, (int)param[2]);
                itemID = (int)param[2];
                var tItem = Singleton<BaseData>.Instance.GetItem(itemType, (int)param[2]);

                this.transform.name = ((int)itemType).ToString();
                cursor.name = Util.StringFormat("{0}_{1}", (int)param[2], itemCnt);

                image.FindChild("bgGrade").gameObject.SetActive(true);
                image.FindChild("bgGrade").GetComponent<UISprite>().spriteName = Util.StringFormat("light_{0}", tItem.GradeStar);
                image.FindChild("Icon").GetComponent<UITexture>().mainTexture = Util.GetMaterialTexture(Util.StringFormat("{0}{1}", Item.ItemImagePrefixes[(int)itemType], param[2]));
                SetNewIcon(SelfInfo.Instance.IsNewItem(itemKey));
                image.FindChild("Quantity").GetComponent<UILabel>().text = Util.StringFormat("X{0}", itemCnt);
                image.FindChild("ReinforceLv").GetComponent<UILabel>().text = string.Empty;
                image.FindChild("Equiped").gameObject.SetActive(false);
            }

            // The restore calls must come after every field used in the key string is set, since
            // they rebuild that string from those fields.
            invenIdx = (int)param[8];
            IsSelected = CheckSelected();
            IsInfoSelected = CheckInfoSelected();
        }

        public void OnInfoClick()
        {
            if (itemInvenList.IsOnSellMode())
                return;
            // Every receiver under the list clears its info highlight first; if this row is among
            // them, the toggle below then turns its highlight on.
            itemInvenList.BroadcastMessage("OnItemUnselect", SendMessageOptions.DontRequireReceiver);
            IsInfoSelected = !IsInfoSelected;

            // The key format is type_id_count_ISN_index, so type 2, ID 2001, count 15, ISN 0 and
            // index 7 give 2_2001_15_0_7; the list's checks take this same string.
            var info = Util.StringFormat("{0}_{1}_{2}_{3}_{4}", (int)itemType, itemID, itemCnt, itemKey.ISN, invenIdx);
            itemInvenList.OnListITemInfoSet(gameObject, info);
        }

        void OnCheckboxClick()
        {
            if (!itemInvenList.IsOnSellMode())
                return;

            // 착용중인 장비는 else
            if (itemType == Item.ETYPE.EQUIP &&
                SelfInfo.Instance.ItemInven.GetEquipment(itemKey.ISN).IsEquipped())
            {
                // Equipped gear is not toggled here; a Yes reply calls SellUnequipedOK on this
                // object, and the toggle happens only after the server responds.
                MessagePopup.YesNo(_Lang.Str(1821), _Lang.Str(55), _Lang.Str(54), gameObject, "SellUnequipedOK", null, null, "OnCancelClick", null);
                return;
            }

            IsSelected = !IsSelected;

            // Example: with ten items already in the sell list, checking an eleventh reverts the
            // flag and shows a popup instead of notifying the list.
            int itemCount = 10;
            if (IsSelected && itemInvenList.SellListCount() >= itemCount)
            {
                IsSelected = false;
                MessagePopup.OK(_Lang.Str(1921), "확인", null, "OnOKClicked");
                return;
            }

            var info = Util.StringFormat("{0}_{1}_{2}_{3}_{4}", (int)itemType, itemID, itemCnt, itemKey.ISN, invenIdx);
            itemInvenList.OnListItemSelectedSet(gameObject, info, isSelected);
        }

        void SellUnequipedOK()
        {
            // 장착 해제시 장비 리스트에서 해당 장비를 체크하여 판매 요청
            Item.Equipment equipment = (Item.Equipment)SelfInfo.Instance.ItemInven[itemKey];
            BaseData.Equipment tableEquipment = Singleton<BaseData>.Instance.GetEquipment(equipment.ID);

            // ISN 0 names no item for the owner's part; the reply is handled by
            // OnCharEquipUpdateResponse.
            var req = new HTTPRequest("charequipupdate");
            req.EncodeUInt64("CSN", equipment.OwnerCSN);
            req.EncodeInt("Part", (int)tableEquipment.Part);
            req.EncodeUInt64("ISN", 0);
            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnCharEquipUpdateResponse);
        }

        /// <summary>
        /// Runs after the shared inventory is updated from the response. It repeats the checkbox
        /// toggle and ten-item cap on the isSelected field, then refreshes the Equiped marker from
        /// the updated equipment.
        /// </summary>
        void OnCharEquipUpdateResponse(HTTPResponse res, params object[] param)
        {   
            SelfInfo.Instance.UpdateCharacterEquipment(res);
            isSelected = !isSelected;
            int itemCount = 10;
            if (isSelected && itemInvenList.SellListCount() >= itemCount)
            {
                isSelected = false;
                MessagePopup.OK(_Lang.Str(1921), "확인", null, "OnOKClicked");
                return;
            }
            CheckMark.SetActive(isSelected);

            var info = Util.StringFormat("{0}_{1}_{2}_{3}_{4}", (int)itemType, itemID, itemCnt, itemKey.ISN, invenIdx);
            itemInvenList.OnListItemSelectedSet(gameObject, info, isSelected);

            Item.Equipment equipment = (Item.Equipment)SelfInfo.Instance.ItemInven[itemKey];
            transform.FindChild("Image/Equiped").gameObject.SetActive(equipment.IsEquipped());
        }

        /// <summary>
        /// Both checks rebuild the same key string as the click handlers, so a reused row reflects
        /// whatever the list recorded for that item.
        /// </summary>
        bool CheckSelected()
        {
            if (itemType == Item.ETYPE.ETC)
                return false;
            var info = Util.StringFormat("{0}_{1}_{2}_{3}_{4}", (int)itemType, itemID, itemCnt, itemKey.ISN, invenIdx);
            return itemInvenList.CheckSelectedSellItem(info);
        }

        bool CheckInfoSelected()
        {
            if (itemType == Item.ETYPE.ETC)
                return false;
            var info = Util.StringFormat("{0}_{1}_{2}_{3}_{4}", (int)itemType, itemID, itemCnt, itemKey.ISN, invenIdx);
            return itemInvenList.CheckSelectedInfoItem(info);
        }

        public void SetNewIcon(bool isOn)
        {
            transform.FindChild("Image/NewIcon").gameObject.SetActive(isOn);
        }
    }
}
