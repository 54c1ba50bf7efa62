/*
 * Shows one character's card and stat sheet while the player picks equipment for a single part.
 * Initialize resolves the inventory character and its static data and fills the card. It then
 * builds the stat sheet through UpdateCharAbility, sets up the equipment list for SelPart and
 * lights "new" badges on the part menu. UpdateCharAbility compares the item now equipped in
 * SelPart with a candidate item, including enchant bonuses, and writes the result as NGUI
 * color-tagged text. UpdateEquipment redraws the sheet after an equip change and tells the list to
 * refresh.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    public class PopupCharEquipManagement : MonoBehaviour
    {
        ulong ISN;

        /// <summary>
        /// Decides which equipped slot is compared in UpdateCharAbility and which list the
        /// equipment view shows.
        /// </summary>
        public Item.EPART SelPart;

        SelfInfo.Character selfChar;
        BaseData.Character baseChar;
        Item.Equipment selfEquip;

        public ulong CSN { get; private set; }

        public HeroInfoView.EEQUIP_ACTION EquipAction { get; private set; }

        Transform infoTrans;
        Transform characterTrans;
        Transform imageTrans;
        Transform gradeTrans;
        /// <summary>
        /// Captured once in Awake from the Grade node's starting position, so every Initialize
        /// places the stars at the same spot.
        /// </summary>
        Vector3 gradePos;
        ItemInvenEquipList itemInvenEquipList;

        void Awake()
        {
            itemInvenEquipList = transform.FindChild("ItemInvenEquipList").GetComponent<ItemInvenEquipList>();
            characterTrans = transform.FindChild("Character");
            infoTrans = characterTrans.FindChild("Info");
            gradePos = infoTrans.FindChild("Grade").localPosition;
            imageTrans = characterTrans.FindChild("Image");
            gradeTrans = imageTrans.FindChild("Grade");
        }

        #region Initialized

        /// <summary>
        /// Awake must have run first. CSN must be a key in CharInven, and an ISN of 0 means there
        /// is no candidate item.
        /// </summary>
        public void Initialize(ulong CSN, ulong ISN, Item.EPART selPart, HeroInfoView.EEQUIP_ACTION equipAction)
        {
            this.CSN = CSN;
            this.ISN = ISN;
            this.SelPart = selPart;
            this.EquipAction = equipAction;

            selfChar = SelfInfo.Instance.CharInven[CSN];
            baseChar = Singleton<BaseData>.Instance.GetCharacter(selfChar.ID);
            selfEquip = ISN == 0 ? null : SelfInfo.Instance.ItemInven.GetEquipment(ISN);

            imageTrans.FindChild("FullShot").GetComponent<UITexture>().mainTexture = Util.GetThumbnailTexture(baseChar.ImageName);
            imageTrans.FindChild("Property").GetComponent<UISprite>().spriteName = baseChar.Element.ToString().ToLower();
            imageTrans.FindChild("Class").GetComponent<UISprite>().spriteName = "class_" + baseChar.Class.ToString().ToLower();
            gradeTrans.FindChild("Frame").GetComponent<UISprite>().spriteName = "card_" + baseChar.GradeStar.ToString().ToLower();
            imageTrans.FindChild("Level").FindChild("Text").GetComponent<UILabel>().text = selfChar.Lv.ToString();
            // A level of 0 shows nothing; a level of 5 shows " +5".
            imageTrans.FindChild("ReinforceLv").GetComponent<UILabel>().text = selfChar.ReinforceLv > 0 ? " +" + selfChar.ReinforceLv : string.Empty;
            Util.SetGradeStarSprite(infoTrans.FindChild("Grade"), gradePos, baseChar.Grade, 14, false, true, false, baseChar.AwakenType);

            infoTrans.FindChild("Name").GetComponent<UILabel>().text = baseChar.Name;

            // With ISN 0 the candidate counts as no item, so each diff shows the loss from
            // emptying the slot.
            UpdateCharAbility(ISN);

            itemInvenEquipList.Initialize(SelPart);
            itemInvenEquipList.SetBtnMenu(selPart);

            // Every badge is cleared first, so badges from an earlier call do not persist.
            for(int i = 0; i < transform.FindChild("Menu").childCount; i++)
            {
                NGUITools.SetActive(transform.FindChild("Menu").GetChild(i).FindChild("NewIcon").gameObject, false);
            }

            // Parts map to fixed menu children: weapon 0, armor 1, helmet 2, accessory 3. Any key
            // present turns its badge on, whatever its bool value, and other parts get no badge.
            foreach (KeyValuePair<Item.EPART, bool> kv in itemInvenEquipList.NewItemDic)
            {
                if(kv.Key == Item.EPART.ACCESSORY)
                {
                    NGUITools.SetActive(transform.FindChild("Menu").GetChild(3).FindChild("NewIcon").gameObject, true);
                }
                else if (kv.Key == Item.EPART.ARMOR)
                {
                    NGUITools.SetActive(transform.FindChild("Menu").GetChild(1).FindChild("NewIcon").gameObject, true);
                }
                else if (kv.Key == Item.EPART.HELMET)
                {
                    NGUITools.SetActive(transform.FindChild("Menu").GetChild(2).FindChild("NewIcon").gameObject, true);
                }
                else if (kv.Key == Item.EPART.WEAPON)
                {
                    NGUITools.SetActive(transform.FindChild("Menu").GetChild(0).FindChild("NewIcon").gameObject, true);
                }
            }
        }

        /// <summary>
        /// Returns only the extra amount an enchant percentage adds to the stat total. For a base
        /// of 100, an item stat of 20 and an enchant of 0.1: the total is 120, the scaled value is
        /// (int)132.0 = 132, and 12 is returned. The cast truncates toward zero.
        /// </summary>
        private int GetAppliedEnchantStat(int currentCharacterStatNoEquip, int equipStat, float equipEnchantStat)
        {
            int appliedEnchant = 0;

            int originStat = currentCharacterStatNoEquip + equipStat; // 보정을 안받는 수치.

            int appliedOriginStat = (int)(originStat * (1.0f + equipEnchantStat)); // 인챈 보정 적용한 수치.

            appliedEnchant = appliedOriginStat - originStat; // 순수하게 인챈만의 수치.

            return appliedEnchant;
        }

        public void UpdateCharAbility(ulong newISN)
        {
            // An equipped key of 0 means the slot is empty, which is treated as no item.
            Item.Equipment nowEquipment = selfChar.GetEquipISN(SelPart) == 0 ? null : SelfInfo.Instance.ItemInven.GetEquipment(selfChar.GetEquipISN(SelPart));
            Item.Equipment newEquipment = newISN == 0 ? null : SelfInfo.Instance.ItemInven.GetEquipment(newISN);

            // Indexed by the cast to ESTAT; the text below reads these slots in its own order, not
            // in index order.
            int[] diffs = new int[10];

            for (int i = 0; i < diffs.Length; ++i)
            {
                // Each stat entry is a delegate that is invoked to get its current value; a
                // missing item counts as 0.
                int originNewStat = newEquipment == null ? 0 : newEquipment.Stats[i]();
                int originNowStat = nowEquipment == null ? 0 : nowEquipment.Stats[i]();

                BuffData.Factor.Type buffType = BaseData.Character.StatTypeToBuffStat((BaseData.Character.ESTAT)i);

                int enchantID = nowEquipment == null ? 0 : nowEquipment.EnchantID;
                BaseData.EquipEnchant nowEeq = Singleton<BaseData>.Instance.GetEquipEnchant(enchantID);
                enchantID = newEquipment == null ? 0 : newEquipment.EnchantID;
                BaseData.EquipEnchant newEeq = Singleton<BaseData>.Instance.GetEquipEnchant(enchantID);
                // With no enchant data the factor is 0, so no enchant bonus is added.
                float enchantStatValueNow = nowEeq == null ? 0 : Util.GetFactor(nowEeq.LastingData, buffType, null);
                float enchantStatValueNew = newEeq == null ? 0 : Util.GetFactor(newEeq.LastingData, buffType, null);

                int appliedEnchantStatNow = 0;
                int appliedEnchantStatNew = 0;
                int defaultCharacterStats = 0;

                // For attack, defense and max HP, the current item's stat is subtracted from the
                // character total to get a base without this slot. Both items are then scaled on
                // that same base. Example: attack 500 with the current item giving 50 gives a base
                // of 450; a candidate giving 80 with a 0.1 enchant becomes 80 + 53 = 133.
                if (buffType == BuffData.Factor.Type.ATT)
                {
                    defaultCharacterStats = selfChar.Attack - originNowStat;
                    appliedEnchantStatNow = GetAppliedEnchantStat(defaultCharacterStats, originNowStat, enchantStatValueNow);
                    appliedEnchantStatNew = GetAppliedEnchantStat(defaultCharacterStats, originNewStat, enchantStatValueNew);
                }
                else if (buffType == BuffData.Factor.Type.DEF)
                {
                    defaultCharacterStats = selfChar.Defense - originNowStat;
                    appliedEnchantStatNow = GetAppliedEnchantStat(defaultCharacterStats, originNowStat, enchantStatValueNow);
                    appliedEnchantStatNew = GetAppliedEnchantStat(defaultCharacterStats, originNewStat, enchantStatValueNew);
                }
                else if (buffType == BuffData.Factor.Type.MHP)
                {
                    defaultCharacterStats = selfChar.MaxHP - originNowStat;
                    appliedEnchantStatNow = GetAppliedEnchantStat(defaultCharacterStats, originNowStat, enchantStatValueNow);
                    appliedEnchantStatNew = GetAppliedEnchantStat(defaultCharacterStats, originNewStat, enchantStatValueNew);
                }
                else
                {
                    // Other stats take the enchant factor as a flat amount, truncated to an int.
                    appliedEnchantStatNow += (int)enchantStatValueNow;
                    appliedEnchantStatNew += (int)enchantStatValueNew;
                }

                originNowStat += appliedEnchantStatNow;
                originNewStat += appliedEnchantStatNew;

                // A positive diff means the candidate raises the stat.
                diffs[i] = originNewStat - originNowStat;
            }
            // Displayed totals are current values: attack, defense and HP scale by (1 + factor),
            // and the other stats add the truncated factor.
            int atk = (int)(selfChar.Attack * (1.0f + selfChar.GetEEFactor(BuffData.Factor.Type.ATT, null)));
            int def = (int)(selfChar.Defense * (1.0f + selfChar.GetEEFactor(BuffData.Factor.Type.DEF, null)));
            int hp = (int)(selfChar.MaxHP * (1.0f + selfChar.GetEEFactor(BuffData.Factor.Type.MHP, null)));
            int ca = (int)selfChar.CounterAttack + (int)selfChar.GetEEFactor(BuffData.Factor.Type.CA, null);
            int acc = (int)selfChar.Accuracy + (int)selfChar.GetEEFactor(BuffData.Factor.Type.ACC, null);
            int ct = (int)selfChar.CriticalTrigger + (int)selfChar.GetEEFactor(BuffData.Factor.Type.CT, null);
            int cr = (int)selfChar.CriticalRange + (int)selfChar.GetEEFactor(BuffData.Factor.Type.CR, null);
            int et = (int)selfChar.EvasionTrigger + (int)selfChar.GetEEFactor(BuffData.Factor.Type.ET, null);

            // Each line has a localized label, the current value in FFFFC8, then the diff in green
            // or red. A diff of 0 prints no visible text. Speed has no diff, and the later lines
            // read diffs 6, 4, 7 and 5 out of index order.
            string font = _Lang.Str(185) + string.Format(" [{0}]{1}[-][{2}]  {3}[-]\n", "FFFFC8", atk, GetColorHexStr(diffs[0]), GetDiffStr(diffs[0]));
            font += _Lang.Str(186) + string.Format(" [{0}]{1}[-][{2}]  {3}[-]\n", "FFFFC8", def, GetColorHexStr(diffs[1]), GetDiffStr(diffs[1]));
            font += _Lang.Str(370) + string.Format(" [{0}]{1}[-][{2}]  {3}[-]\n", "FFFFC8", hp, GetColorHexStr(diffs[2]), GetDiffStr(diffs[2]));
            font += _Lang.Str(498) + string.Format(" [{0}]{1}[-]\n", "FFFFC8", selfChar.Speed);

            font += _Lang.Str(219) + string.Format(" [{0}]{1}[-][{2}]  {3}[-]\n", "FFFFC8", ca, GetColorHexStr(diffs[3]), GetDiffStr(diffs[3]));
            font += _Lang.Str(221) + string.Format(" [{0}]{1}[-][{2}]  {3}[-]\n", "FFFFC8", acc, GetColorHexStr(diffs[6]), GetDiffStr(diffs[6]));
            font += _Lang.Str(629) + string.Format(" [{0}]{1}[-][{2}]  {3}[-]\n", "FFFFC8", ct, GetColorHexStr(diffs[4]), GetDiffStr(diffs[4]));
            font += _Lang.Str(630) + string.Format(" [{0}]{1}[-][{2}]  {3}[-]\n", "FFFFC8", cr, GetColorHexStr(diffs[7]), GetDiffStr(diffs[7]));
            font += _Lang.Str(220) + string.Format(" [{0}]{1}[-][{2}]  {3}[-]\n", "FFFFC8", et, GetColorHexStr(diffs[5]), GetDiffStr(diffs[5]));

            // The two skill lines leave out the two-space gap, and the last line has no trailing
            // newline.
            font += _Lang.Str(361) + string.Format(" [FFFFC8]{0}[-][{1}]{2}[-]\n", selfChar.SkillAccuracy, GetColorHexStr(diffs[8]), GetDiffStr(diffs[8]));
            font += _Lang.Str(362) + string.Format(" [FFFFC8]{0}[-][{1}]{2}[-]", selfChar.SkillResist, GetColorHexStr(diffs[9]), GetDiffStr(diffs[9]));

            infoTrans.FindChild("Ability").GetComponent<UILabel>().text = font;
        }

        string GetDiffStr(int diff)
        {
            // A diff of 7 gives " (+7)", -3 gives " (-3)" and 0 gives an empty string.
            return diff == 0 ? string.Empty : diff > 0 ? " (+" + diff + ")" : " (" + diff.ToString() + ")";
        }

        string GetColorHexStr(int diff)
        {
            // Zero is colored green, but GetDiffStr prints nothing for it.
            return diff >= 0 ? "00FF00" : "FF0000";
        }

        #endregion Initialized

        public void UpdateEquipment()
        {
            // Passing the key now equipped makes both compared items the same, so every diff comes
            // out 0.
            UpdateCharAbility(selfChar.GetEquipISN(SelPart));

            // DontRequireReceiver keeps this from raising an error if no component handles the
            // message.
            itemInvenEquipList.SendMessage("UpdateItemEquipList", SendMessageOptions.DontRequireReceiver);
        }

        #region OnClick

        /// <summary>
        /// Only closes the popup; equip changes made earlier are not reverted.
        /// </summary>
        void OnCloseClick()
        {
            PopupManager popMgr = MonoSingleton<PopupManager>.Instance;
            popMgr.ClosePopup();
        }

        #endregion OnClick
    }
}
