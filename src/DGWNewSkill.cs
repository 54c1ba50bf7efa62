/*
 * Models one castable skill of a battle character: it tracks the skill's cooldown, decides whether
 * it may be cast, gathers its targets and each target's resist result, and turns the skill's
 * effect-table rows into damage, heal, buff and damage-over-time affects. The affects are
 * collected in a DGWSkillAffectData and handed to DGWGameSimulation for publishing. CanUseSkill
 * fills the parallel lists preCollectedTargets and preCollectedTargetResistant, and every apply
 * and handle method then reads those lists. StartSkillSequence spends the cooldown, pushing team
 * skills to the global cooldown and this skill to its full one. Two routes turn rows into affects:
 * ApplySkill dispatches each row on its own, while SkillStatusInfoCalculation lets the first row
 * decide and folds later rows into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Derives from DGWMsgListener; OnMessage, ResetPassiveActive, GetPassiveFactor, CanUseSkill,
	/// StartSkillSequence, Initialize and CurrentCoolTime are virtual so a derived skill can
	/// replace the cooldown, targeting or passive behaviour while reusing the apply methods below.
	/// </summary>
	public class DGWNewSkill : DGWMsgListener
	{
        /// <summary>
        /// Every member carries an explicit integer, so a stored or cast number maps to the same
        /// member whatever the declaration order; for example casting 41 yields NewActive. The
        /// chosen member is kept in TypeValue.
        /// </summary>
        public enum ActionType
        {
            Invalid = 0,
            Active = 1,
            NormalAttack = 2,
            SummonScarecrow = 3,
            SwitchPosition = 4,
            Resurrection = 5,
            RemoveBadEffect = 6,
            FireAttack = 7,
            RemoveGoodEffect = 8,
            DeathMark = 9,
            Specialist = 10,
            NormalBuff = 11,
            Friendship = 12,
            CrisisBuff = 13,
            SacrificeEffectScarecrow = 14,
            SacrificeEffectBuff = 15,
            CounterNerf = 16,
            RevengeFriend = 17,
            Rebirth = 18,
            PoisonSkin = 19,
            NormalAttackDebuff = 20,
            Fighting = 21,
            IgnoreCloaking = 22,
            SelfHeal = 23,
            Murderer = 24,
            ReadySkill = 25,
            SacrificeEffectReflect = 26,
            SacrificeEffectActive = 27,
            RoundHeal = 28,
            SkillBonusBuff = 29,
            Curse = 30,
            ClearBonus = 31,
            SoulCollector = 32,
            HPDrain = 33,
            StartBuff = 34,
            SacrificeEffectMezer = 35,
            SacrificeEffectDarkSoul = 36,
            FinalHit = 37,
            RessurectionSupport = 38,
            Standing = 39,
            Moving = 40,
            NewActive = 41,
        }

        /// <summary>
        /// Compared against the CalculatorType and SkillFunction columns of a skill_effect_table
        /// row. "Add" turns the level-scaled rate into a multiplier of 1 plus the rate, "Value"
        /// uses the rate as is, and both string comparisons are case-sensitive.
        /// </summary>
        const string SkillEffectTableCalculatorTypeAdd = "Add";
        const string SkillEffectTableCalculatorTypeValue = "Value";
        const string SkillEffectTableSkillFunctionDamaging = "Damaging";
        const string SkillEffectTableSkillFunctionHealing = "Healing";


        /// <summary>
        /// ApplySkill gets a value of this enum by parsing a row's ActionType text with Enum.Parse,
        /// which is case-sensitive, so table text must match these names exactly; for example
        /// "Buff" parses but "buff" does not.
        /// </summary>
        private enum SkillEffectTableActionType
        {
            None,
            Buff,
            Debuff,
            Dot,
        }

        /// <summary>
        /// Starting at zero makes a freshly built skill pass IsSkillAvailableToUse and the cooldown
        /// test in CanUseSkillBaseCheck right away.
        /// </summary>
        public DGWNewSkill()
        {
            currentCoolTime = 0f;
        }
        /// <summary>
        /// Read from the static value on every access, so a change to it shows up in the next
        /// ResetToGlobalTime or ForceGlobalTime call without rebuilding any skill.
        /// </summary>
        public static float GLOBAL_COOLTIME
        {
            get { return EnterPrototypeSimulation.globalValue; }
        }

        /// <summary>
        /// Only ever raised to true here, through SetPassiveActive; nothing in this class lowers it
        /// again, since ResetPassiveActive has an empty body and is left for derived skills to
        /// override.
        /// </summary>
        protected bool isPassiveActive = false;

        public bool IsPassiveActive
        {
            get
            {
                return isPassiveActive;
            }
        }
        /// <summary>
        /// Row that supplies the cooldown, the skill level, the targeting options, the key written
        /// into DGWEtcInfo and up to five effect-row indexes. CoolTime tolerates it being null, but
        /// most other members read it unchecked.
        /// </summary>
        public BaseData.skill_table BaseSkill;
        public BaseData.skill_effect_table BaseSkillInfo;

        public DGWCharacter Owner;
        public int Idx;
        public int SkillID;

        public ActionType TypeValue;

        /// <summary>
        /// Parallel to preCollectedTargetResistant: entry i of the bool list tells whether target i
        /// resisted. Both lists are replaced on every CanUseSkill call and read by all apply and
        /// handle methods.
        /// </summary>
        protected List<DGWCharacter> preCollectedTargets;
        protected List<bool> preCollectedTargetResistant;

        public NewSkillActive SkillActiveDelegate;
        public bool isIgnoreDef;

        public Dictionary<string, object> etcInfo = new Dictionary<string, object>();

        /// <summary>
        /// Only stores the row, owner, slot index and id; it leaves the cooldown as it is, so a
        /// reused skill object keeps whatever cooldown it had.
        /// </summary>
        public virtual void Initialize(BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
        {
            this.BaseSkill = skillData;
            this.Owner = owner;
            this.Idx = idx;
            this.SkillID = skillID;
        }
        private float currentCoolTime = 0f;

        /// <summary>
        /// Every cooldown method in this class goes through this property rather than the field, so
        /// an override of it changes them all.
        /// </summary>
        public virtual float CurrentCoolTime
        {
            get
            {
                return currentCoolTime;
            }
            set
            {
                currentCoolTime = value;
            }
        }

        public void InitializerFirstCoolTime()
        {
        }

        /// <summary>
        /// Zero and negative values both count as ready; UpdateTime can drive the value below zero,
        /// for example 0.05 minus a 0.1 tick gives -0.05, which still passes.
        /// </summary>
        public bool IsSkillAvailableToUse()
        {
            if (CurrentCoolTime <= 0f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only raises the cooldown, never lowers it. With a global value of 1.5, a skill at 0.3 or
        /// already ready at -0.2 becomes 1.5, while one at 4.0 keeps 4.0.
        /// </summary>
        public void ResetToGlobalTime()
        {
            if (CurrentCoolTime <= GLOBAL_COOLTIME)
            {
                CurrentCoolTime = GLOBAL_COOLTIME;
            }
        }

        /// <summary>
        /// Full cooldown: the table value plus the owner's SCT factor, so a table cooldown of 10
        /// with an SCT factor of -2 gives 8. A null BaseSkill yields 0, but when BaseSkill is set
        /// Owner has to be set too.
        /// </summary>
        public float CoolTime
        {
            get
            {
                if (BaseSkill == null)
                {
                    return 0f;
                }

                return BaseSkill.CoolTime + Owner.GetFactor(BuffData.Factor.Type.SCT, null);
            }
        }

        public void ResetCoolTime()
        {
            CurrentCoolTime = CoolTime;
        }

        /// <summary>
        /// The value is not clamped, so it keeps falling below zero while ticks continue;
        /// IsSkillAvailableToUse treats every such value as ready.
        /// </summary>
        public void UpdateTime(float deltaTime)
        {
            CurrentCoolTime -= deltaTime;
        }

        /// <summary>
        /// Visits the first six deck slots of the owner's team, skipping empty slots, dead members
        /// and empty skill entries. This skill is included when its owner is alive, and each
        /// visited skill only rises to the global cooldown, as ResetToGlobalTime does.
        /// </summary>
        public void ResetAllSkillToGlobalTime()
        {
            MELNERIOTeam _team = this.Owner.CurrentTeam;

            for (int memberIdx = 0; memberIdx < 6; memberIdx++)
            {
                DGWCharacter deckChar = _team.Deck[memberIdx];

                if (deckChar == null)
                {
                    continue;
                }

                if (deckChar.IsDead)
                {
                    continue;
                }


                for (int skillIdx = 0; skillIdx < deckChar.ActiveSkill.Length; skillIdx++)
                {
                    DGWNewSkill newSkill = deckChar.ActiveSkill[skillIdx];

                    if (newSkill == null)
                    {
                        continue;
                    }

                    newSkill.ResetToGlobalTime();

                }
            }


        }



        #region 액션 함수들
        /// <summary>
        /// The order of steps matters. First every living team skill, this one included, is raised
        /// to the global cooldown. Then the team's preselected skill is cleared when it is this
        /// one. Last, ResetCoolTime overwrites this skill with its full CoolTime, so with a global
        /// of 1.5 and a CoolTime of 1.0 this skill ends at 1.0, not 1.5.
        /// </summary>
        public virtual void StartSkillSequence()
        {
            ResetAllSkillToGlobalTime();

            int memberIdx = 0;

            DGWCharacter presettedCharacter = Owner.CurrentTeam.GetPreselectedSkill(out memberIdx);


            // A preselection matches only when both the character and the slot match, so another
            // skill of the same owner that is still preselected stays set.
            if (presettedCharacter == this.Owner && memberIdx == this.Idx)
            {
                Owner.CurrentTeam.ClearPresettedSkill();
            }

            ResetCoolTime();
        }

        /// <summary>
        /// Unlike ResetAllSkillToGlobalTime, this assigns the global value unconditionally, so
        /// longer cooldowns are shortened as well. A skill at 7.0 with a global value of 1.5 drops
        /// to 1.5.
        /// </summary>
        public void ForceGlobalTime()
        {
            MELNERIOTeam _team = this.Owner.CurrentTeam;

            for (int memberIdx = 0; memberIdx < 6; memberIdx++)
            {
                DGWCharacter deckChar = _team.Deck[memberIdx];

                if (deckChar == null)
                {
                    continue;
                }

                if (deckChar.IsDead)
                {
                    continue;
                }

                for (int skillIdx = 0; skillIdx < deckChar.ActiveSkill.Length; skillIdx++)
                {
                    DGWNewSkill newSkill = deckChar.ActiveSkill[skillIdx];
                    newSkill.CurrentCoolTime = GLOBAL_COOLTIME;

                }
            }
        }
        /// <summary>
        /// The checks run in this order: owner dead, boss turn restriction for this slot, blocking
        /// status effects, then remaining cooldown. Only the status-effect case writes a warning to
        /// the Unity log before returning false.
        /// </summary>
        protected bool CanUseSkillBaseCheck()
        {
            if (Owner.IsDead)
            {
                return false;
            }
            // Turn restrictions apply only to bosses and are indexed by this skill's slot Idx; any
            // positive count for the slot blocks the cast.
            if (Owner.SkillTurnRestrict != null && Owner.IsBoss)
            {
                if (Owner.SkillTurnRestrict[Idx] > 0)
                {
                    return false;
                }
            }
            // Any one of the four factor types CantSkill, MorphIntoAnimal, Stun and Frozen is
            // enough to block casting.
            if (Owner.BuffSystem.HasBuff(BuffData.Factor.Type.CantSkill) || Owner.BuffSystem.HasBuff(BuffData.Factor.Type.MorphIntoAnimal) || Owner.BuffSystem.HasBuff(BuffData.Factor.Type.Stun) || Owner.BuffSystem.HasBuff(BuffData.Factor.Type.Frozen))
            {
                Debug.LogWarning("Skill Can't Used");

                return false;
            }

            if (this.CurrentCoolTime > 0f)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Side effect beyond the bool: on success it leaves the targets and their resist flags in
        /// preCollectedTargets and preCollectedTargetResistant for the apply and handle methods to
        /// read.
        /// </summary>
        public virtual bool CanUseSkill()
        {
            // Both lists are replaced before the base check, so a failed check leaves empty lists
            // rather than targets left over from an earlier cast.
            preCollectedTargets = new List<DGWCharacter>();
            preCollectedTargetResistant = new List<bool>();
              

            if (!CanUseSkillBaseCheck())
            {
                return false;
            }
             
            preCollectedTargets = GetTarget();
            preCollectedTargetResistant = CalculateSkillResistant(preCollectedTargets);

            // Only a null target list fails here; an empty list still returns true, and the later
            // per-target loops then add no affects.
            if (preCollectedTargets == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one flag per character in the same order as the input, so index i lines up with
        /// target i. Characters on the owner's side always get false, so allies never resist; a
        /// null input gives null.
        /// </summary>
        public List<bool> CalculateSkillResistant( List<DGWCharacter> chrList)
        {
            if (chrList == null)
            {
                return null;
            }
            List<bool> result = new List<bool>();

            for (int i = 0; i < chrList.Count; i++)
            {
                if (Owner.Side == chrList[i].Side)
                {
                    result.Add(false);
                }
                else
                {
                    BaseData.skill_table skill_table = this.BaseSkill;


                    result.Add(DGWEvent.IsResistSkill_New(this.Owner, chrList[i], skill_table));
                }
            }

            return result;
        }

        /// <summary>
        /// The final bool argument is true only when the first-target condition is
        /// HITPOINT_REMAING_FEW; the skill's target type, the owner and that condition are passed
        /// through unchanged.
        /// </summary>
        protected List<DGWCharacter> GetTarget()
        {
            if (BaseSkill.FirstTargetingInfoType == DGWNewSkillTargetSelector.FIRSTTARGET_CONDITION.HITPOINT_REMAING_FEW)
            {
                return DGWNewSkillTargetSelector.Instance.GetTarget(BaseSkill.TargetInfoType, Owner, BaseSkill.FirstTargetingInfoType, true);
            }
            else
            {
                return DGWNewSkillTargetSelector.Instance.GetTarget(BaseSkill.TargetInfoType, Owner, BaseSkill.FirstTargetingInfoType, false);
            }
        }
        #endregion

        public virtual void OnMessage(DGWMessage temp)
        {
        }

        public virtual void ResetPassiveActive()
        {
        }
        /// <summary>
        /// Latching: passing false leaves the flag unchanged, so once set it stays true for this
        /// object unless a derived ResetPassiveActive clears the field.
        /// </summary>
        protected void SetPassiveActive(bool value)
        {
            if (value)
            {
                isPassiveActive = true;
            }
        }

        /// <summary>
        /// Base skills add nothing to factor totals; a derived passive skill returns its
        /// contribution here.
        /// </summary>
        public virtual float GetPassiveFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo, DGWCharacter owner)
        {
            return 0;
        }
        private DGWEtcInfo skillEtcInfo = new DGWEtcInfo();


        /// <summary>
        /// Used by the reflect paths, where the reflecting target acts as caster and the owner as
        /// victim. The info object comes from DGWEtcInfo.GetInstance, not from the skillEtcInfo
        /// field, and Init is not called on it here.
        /// </summary>
        public DGWEtcInfo GetSkillEtcInfo(DGWCharacter caster, DGWCharacter victim)
        {
            DGWEtcInfo efi = DGWEtcInfo.GetInstance();
            efi.type = DGWEtcInfo.Type.UsingSkill;
            efi.Shooter = caster;
            efi.Victim = victim;
            efi.SkillID = this.BaseSkill.key;
            return efi;
        }

        /// <summary>
        /// Starts from the SkillEtcIfno property, which re-initialises the skillEtcInfo field each
        /// time, then sets the victim.
        /// </summary>
        public DGWEtcInfo GetSkillEtcInfo(DGWCharacter victim)
        {
            DGWEtcInfo result = SkillEtcIfno;
            result.Victim = victim;

            return result;
        }

        /// <summary>
        /// Each read calls Init on the stored field and then sets the using-skill type, this
        /// skill's owner as shooter and the BaseSkill key; the victim is left to the caller.
        /// </summary>
        public DGWEtcInfo SkillEtcIfno
        {
            get
            {
                DGWEtcInfo efi = skillEtcInfo;
                efi.Init();

                efi.type = DGWEtcInfo.Type.UsingSkill;
                efi.Shooter = this.Owner;
            
                efi.SkillID = this.BaseSkill.key;

                return efi;
            }
        }

        /// <summary>
        /// Collects effect rows for the five index slots in order 1 to 5, skipping any slot holding
        /// 0. With indexes 101, 0, 205, 0, 0 the list holds two rows, and the row from slot 3 ends
        /// up at position 1. Callers that read infoList[0] need at least one nonzero slot.
        /// </summary>
        public List<BaseData.skill_effect_table> GetSkillStatusInfo(BaseData.skill_table baseskill)
        {
            List<BaseData.skill_effect_table> skillstatusinformation = new List<BaseData.skill_effect_table>();

            if (BaseSkill.SkillIndex_1 != 0)
            {
                skillstatusinformation.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(BaseSkill.SkillIndex_1));
            }
            if (BaseSkill.SkillIndex_2 != 0)
            {
                skillstatusinformation.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(BaseSkill.SkillIndex_2));
            }
            if (BaseSkill.SkillIndex_3 != 0)
            {
                skillstatusinformation.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(BaseSkill.SkillIndex_3));
            }
            if (BaseSkill.SkillIndex_4 != 0)
            {
                skillstatusinformation.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(BaseSkill.SkillIndex_4));
            }
            if (BaseSkill.SkillIndex_5 != 0)
            {
                skillstatusinformation.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(BaseSkill.SkillIndex_5));
            }


            return skillstatusinformation;
        }
       
        /// <summary>
        /// Entry point of the row-folding route; the effect rows come from GetSkillStatusInfo and
        /// the targets are the ones CanUseSkill stored earlier.
        /// </summary>
        public void SkillStatusInfo(DGWSkillAffectData skillAffectData)
        {
            List<BaseData.skill_effect_table> skillstatusinformationlist = new List<BaseData.skill_effect_table>();
            skillstatusinformationlist = GetSkillStatusInfo(this.BaseSkill);

            SkillStatusInfoCalculation(skillstatusinformationlist, skillAffectData);
        }

        /// <summary>
        /// The first row's ActionType picks the branch: "None" deals damage or heals, with one
        /// extra dot or merged buff taken from the later rows; "Dot" runs DotHandle on the first
        /// row alone; any other text merges all rows into one buff for BuffHandle. It needs a
        /// non-empty row list, and the "None" branch also needs at least one resist flag.
        /// </summary>
        public void SkillStatusInfoCalculation(List<BaseData.skill_effect_table> infoList, DGWSkillAffectData skillAffectData)
        {
            #region targetPortion
            if(infoList[0].ActionType == "None")
            {
                DotInfo dotinfo = null;
                BuffData[] buffdatalist = null;
                List<BaseData.skill_effect_table> nonetargetbuffdebuffdotlist = new List<BaseData.skill_effect_table>();
                // Only the first target's resist flag decides whether the extra dot or buff is
                // prepared, and that one decision covers every target.
                bool isresist = preCollectedTargetResistant[0];

                if (infoList.Count > 1)
                {
                    if (isresist == false)
                    {
                        // Only the second row's ActionType decides between dot and buff; a dot is
                        // built from that row alone, and later rows are not read in the dot case.
                        if (infoList[1].ActionType == "Dot")
                        {
                            dotinfo = new DotInfo();
                            dotinfo.TurnCount = infoList[1].TotalDuration;
                            // SkillFunction must be a DOTType name here, and DamagingHandle and
                            // HealingHandle parse the same text again as a Factor.Type name, so it
                            // has to be valid in both enums.
                            dotinfo.dotType = (DGWCharacter.DOTType)System.Enum.Parse(typeof(DGWCharacter.DOTType), infoList[1].SkillFunction);
                            dotinfo.dotMethod = DGWCharacter.DOTMethod.OnCharActiveTurn;
                            // Level-scaled rate: base 0.1 with 0.02 per level at level 5 gives
                            // 0.2. The handlers multiply the damage or heal they produce by this
                            // factor to get the dot amount.
                            dotinfo.dotFactor = (float)System.Convert.ToDouble(infoList[1].BasicRateValue + (infoList[1].IncreaseValuePerLv * this.BaseSkill.SkillLevel));
                            dotinfo.IsHeal = false;
                            dotinfo.doticon = infoList[1].BuffIcon;

                        }
                        else if (infoList[1].ActionType == "Buff" || infoList[1].ActionType == "Debuff")
                        {
                            // The list grows by one row per pass and BuffDataAdd is rebuilt from
                            // it each time, so the last call, covering rows 1 to the end, is the
                            // one kept. With rows 1 and 2, the first pass builds from row 1 and
                            // the second from rows 1 and 2.
                            for (int buffidx = 1; buffidx < infoList.Count; buffidx++)
                            {
                                nonetargetbuffdebuffdotlist.Add(infoList[buffidx]);
                                buffdatalist = BuffDataAdd(nonetargetbuffdebuffdotlist);
                            }

                        }
                    }
                }


                // When the first row's SkillFunction is neither "Damaging" nor "Healing", no
                // handler runs, nothing is published and the prepared dot or buff is discarded.
                if (infoList[0].SkillFunction == SkillEffectTableSkillFunctionDamaging)
                {
                    DamagingHandle(infoList, skillAffectData, dotinfo, buffdatalist, isresist);
                }
                else if (infoList[0].SkillFunction == SkillEffectTableSkillFunctionHealing)
                {
                    HealingHandle(infoList, skillAffectData, dotinfo, buffdatalist);
                }


            }         
            else if (infoList[0].ActionType == "Dot")//dot
            {
                // DotHandle runs over every stored target without consulting the resist flags.
                DotHandle(skillAffectData, infoList[0]);
            }
            else
            {
                // Reached for "Buff", "Debuff" and any other text; every row, the first included,
                // becomes one factor of a single merged buff.
                BuffData[] buffdatalist = null;
                buffdatalist = BuffDataAdd(infoList);

                BuffHandle(skillAffectData, buffdatalist);

            }
            #endregion
        }

        /// <summary>
        /// Apply ActionType Damaging
        /// </summary>
        /// <param name="skillEffectTableData"></param>
        /// <param name="skillAffectData"></param>
        private void ApplyDamagingAction(BaseData.skill_effect_table skillEffectTableData, DGWSkillAffectData skillAffectData)
        {
            // Worked example: base 0.5 with 0.1 per level at level 3 gives 0.8, so "Add" yields a
            // multiplier of 1.8 and "Value" yields 0.8. Any other CalculatorType leaves the
            // multiplier at 0.
            float skillBonusValue = 0.0f;
            float tempSkillIncreaseValue = skillEffectTableData.BasicRateValue + ((skillEffectTableData.IncreaseValuePerLv) * this.BaseSkill.SkillLevel);
            if (String.Compare(skillEffectTableData.CalculatorType, DGWNewSkill.SkillEffectTableCalculatorTypeAdd) == 0)
            {
                skillBonusValue = 1.0f + tempSkillIncreaseValue;
            }
            else if (String.Compare(skillEffectTableData.CalculatorType, DGWNewSkill.SkillEffectTableCalculatorTypeValue) == 0)
            {
                skillBonusValue = tempSkillIncreaseValue;
            }

            // Null and dead targets are skipped and add no affect. An enemy with a positive
            // RefSkill factor turns the hit back onto the owner, and otherwise a resisted target
            // gets a flagged affect with no attack.
            for (int i = 0; i < preCollectedTargets.Count; i++)
            {
                DGWCharacter ownerCharacter = preCollectedTargets[i];

                if (ownerCharacter == null)
                {
                    continue;
                }

                if (ownerCharacter.IsDead)
                {
                    continue;
                }

                if (ownerCharacter.Side != this.Owner.Side)
                {
                    // The RefSkill factor is read with this skill's info and the target as victim;
                    // any value above zero counts as reflecting, whatever its size.
                    float invincibility = ownerCharacter.GetFactor(BuffData.Factor.Type.RefSkill, GetSkillEtcInfo(ownerCharacter));

                    if (invincibility > 0)
                    {
                        if (i < preCollectedTargetResistant.Count)
                        {
                            if (preCollectedTargetResistant[i])
                            {
                                // A resisted reflect still goes through NormalAttack from the
                                // target onto the owner, but with a multiplier of 0, and is marked
                                // as resisted.
                                DGWAffectData daSkill = DGWEvent.NormalAttack(ownerCharacter, this.Owner, GetSkillEtcInfo(ownerCharacter, this.Owner), 0f, false, false);
                                daSkill.IsSkillResistant = true;
                                skillAffectData.AddAffect(daSkill);

                                continue;
                            }
                        }

                        // An unresisted reflect applies the full skill multiplier to the owner,
                        // with the target as attacker, and always passes false for ignore-defence
                        // rather than isIgnoreDef.
                        DGWAffectData reflectedDa = DGWEvent.NormalAttack(ownerCharacter, this.Owner, GetSkillEtcInfo(ownerCharacter, this.Owner), skillBonusValue, false, false);
                        skillAffectData.AddAffect(reflectedDa);

                        // An unresisted reflect takes this target's hit; the loop then moves on
                        // to the next target.
                        continue;
                    }
                }

                if (i < preCollectedTargetResistant.Count)
                {
                    if (preCollectedTargetResistant[i])
                    {
                        // A resisted target gets a bare Damaging affect built directly, without
                        // calling NormalAttack, so only the resist flag is recorded for it.
                        DGWAffectData daSkill = new DGWAffectData(this.Owner, preCollectedTargets[i], DGWAffectData.Type.Damaging);
                        daSkill.IsSkillResistant = true;
                        skillAffectData.AddAffect(daSkill);

                        continue;
                    }
                }

                // Only this direct path honours isIgnoreDef.
                DGWAffectData da = DGWEvent.NormalAttack(this.Owner, preCollectedTargets[i], GetSkillEtcInfo(preCollectedTargets[i]), skillBonusValue, this.isIgnoreDef, false);

                skillAffectData.AddAffect(da);
                continue;
            }
        }

        /// <summary>
        /// Apply ActionType Healing        
        /// </summary>
        /// <param name="skill_effect_table"></param>
        /// <param name="skillAffectData"></param>
        private void ApplyHealingAction(BaseData.skill_effect_table skillEffectTableData, DGWSkillAffectData skillAffectData)
        {
            // Same multiplier rule as ApplyDamagingAction, for example 1.8 under "Add" for a 0.8
            // rate. Healing checks neither sides nor resist flags, so every living collected
            // target, enemy or ally, goes through NormalHeal.
            float skillBonusValue = 0.0f;
            float tempSkillIncreaseValue = skillEffectTableData.BasicRateValue + ((skillEffectTableData.IncreaseValuePerLv) * this.BaseSkill.SkillLevel);
            if (String.Compare(skillEffectTableData.CalculatorType, DGWNewSkill.SkillEffectTableCalculatorTypeAdd) == 0)
            {
                skillBonusValue = 1.0f + tempSkillIncreaseValue;
            }
            else if (String.Compare(skillEffectTableData.CalculatorType, DGWNewSkill.SkillEffectTableCalculatorTypeValue) == 0)
            {
                skillBonusValue = tempSkillIncreaseValue;
            }

            for (int i = 0; i < preCollectedTargets.Count; i++)
            {
                DGWCharacter ownerCharacter = preCollectedTargets[i];

                if (ownerCharacter == null)
                {
                    continue;
                }

                if (ownerCharacter.IsDead)
                {
                    continue;
                }

                DGWAffectData da = DGWEvent.NormalHeal(this.Owner, ownerCharacter, GetSkillEtcInfo(ownerCharacter), skillBonusValue);

                skillAffectData.AddAffect(da);
                continue;
            }


        }

        /// <summary>
        /// Apply ActionType Buff, Debuff
        /// </summary>
        /// <param name="skillEffectTableData"></param>
        /// <param name="skillAffectData"></param>
        /// <param name="goodOrBad"></param>
        private void ApplyBuffAction(BaseData.skill_effect_table skillEffectTableData, DGWSkillAffectData skillAffectData, BuffData.GoodOrBad goodOrBad)
        {

            // Builds one buff from one row: named after the row key, lasting TotalDuration turns,
            // with the row's icon and the good-or-bad marker given by the caller. The same buff
            // data is offered to every eligible target in the loop below.
            BuffData buffData = new BuffData();
            buffData.name = skillEffectTableData.key.ToString();
            buffData.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
            buffData.lastingCondition.value = skillEffectTableData.TotalDuration;
            buffData.iconName = skillEffectTableData.BuffIcon;
            buffData.gob = goodOrBad;

            // An empty BuffEffect leaves vbType at its default; otherwise the text must be a
            // BuffVisual name or Enum.Parse throws.
            if (skillEffectTableData.BuffEffect != string.Empty)
            {
                buffData.vbType = (BuffVisual)System.Enum.Parse(typeof(BuffVisual), skillEffectTableData.BuffEffect);
            }

            if (!string.IsNullOrEmpty(skillEffectTableData.AddFunction))
            {

                BuffData.FactorApplyCondition effectApplyCondition = new BuffData.FactorApplyCondition();
                // The first element names the condition function and must parse as a
                // FactorApplyCondition.Func; the optional second element is its parameter. For
                // WhenUseSkill the parameter is split on underscores into integers, so "12_34"
                // yields 12 and 34; every other function takes one value through ParamToInt.
                List<string> funcAndParam = Util.GetFuncAndParamFromString(skillEffectTableData.AddFunction);

                if (funcAndParam.Count > 0)
                {
                    effectApplyCondition.type = (BuffData.FactorApplyCondition.Func)System.Enum.Parse(typeof(BuffData.FactorApplyCondition.Func), funcAndParam[0]);

                    if (funcAndParam.Count > 1)
                    {
                        switch (effectApplyCondition.type)
                        {
                            case BuffData.FactorApplyCondition.Func.WhenUseSkill:
                                {
                                    string[] values = funcAndParam[1].Split('_');

                                    for (int i = 0; i < values.Length; i++)
                                    {
                                        int val = System.Convert.ToInt32(values[i]);
                                        effectApplyCondition.intValues.Add(val);
                                    }
                                }
                                break;
                            default:
                                {
                                    effectApplyCondition.value = BuffData.FactorApplyCondition.ParamToInt(funcAndParam[1]);
                                }
                                break;

                        }

                    }

                    // The condition is attached only when parsing produced at least one element;
                    // an empty result leaves the buff without a condition.
                    buffData.condition = effectApplyCondition;
                }
            }

            // The buff gets exactly one factor; its type is the SkillFunction name and its value
            // the level-scaled rate, for example 5 + 1 per level at level 3 gives 8.
            BuffData.Factor factor = new BuffData.Factor();
            factor.type = (BuffData.Factor.Type)System.Enum.Parse(typeof(BuffData.Factor.Type), skillEffectTableData.SkillFunction);
            factor.value = (float)System.Convert.ToDouble(skillEffectTableData.BasicRateValue + (skillEffectTableData.IncreaseValuePerLv * this.BaseSkill.SkillLevel));
            buffData.factors.Add(factor);


            for (int i = 0; i < preCollectedTargets.Count; i++)
            {
                DGWCharacter ownerCharacter = preCollectedTargets[i];

                if (ownerCharacter == null)
                {
                    continue;
                }
                if (ownerCharacter.IsDead)
                {
                    continue;
                }
                DGWAffectData da = new DGWAffectData();
                da.Shooter = this.Owner;
                da.Victim = ownerCharacter;
                da.Action = DGWAffectData.Type.BuffActive;
                // The visual name is set before the resist check, so resisted affects carry it
                // too.
                da.BuffName = buffData.vbType.ToString();

                if (i < preCollectedTargetResistant.Count)
                {
                    if (preCollectedTargetResistant[i])
                    {
                        da.IsSkillResistant = true;
                        skillAffectData.AddAffect(da);

                        continue;
                    }
                }


                // A null result from BuffSystem.Add is recorded as a failed buff, but the affect
                // is still added so the outcome is reported.
                DGWBuff buffOb = ownerCharacter.BuffSystem.Add(buffData);

                if (buffOb == null)
                {
                    da.IsBuffFailed = true;
                }

                skillAffectData.AddAffect(da);
            }

        }

        /// <summary>
        /// Apply ActionType DOT
        /// </summary>
        /// <param name="skill_effect_table"></param>
        /// <param name="skillAffectData"></param>
        private void ApplyDotAction(BaseData.skill_effect_table skillEffectTableData, DGWSkillAffectData skillAffectData)
        {
            // The dot settings are built once before the loop and shared by every target.
            // SkillFunction must parse both as a DOTType here and as a Factor.Type in the loop.
            DotInfo dotinfo = new DotInfo();

            dotinfo.TurnCount = skillEffectTableData.TotalDuration;
            dotinfo.dotType = (DGWCharacter.DOTType)System.Enum.Parse(typeof(DGWCharacter.DOTType), skillEffectTableData.SkillFunction);
            dotinfo.dotMethod = DGWCharacter.DOTMethod.OnCharActiveTurn;
            dotinfo.dotFactor = skillEffectTableData.BasicRateValue + ((skillEffectTableData.IncreaseValuePerLv) * this.BaseSkill.SkillLevel);
            dotinfo.doticon = skillEffectTableData.BuffIcon;
            dotinfo.IsHeal = false;


            for (int i = 0; i < preCollectedTargets.Count; i++)
            {
                DGWCharacter ownerCharacter = preCollectedTargets[i];

                if (ownerCharacter == null)
                {
                    continue;
                }
                if (ownerCharacter.IsDead)
                {
                    continue;
                }

                // A resisted target gets only a flagged BuffActive affect with no BuffName;
                // neither the buff record nor the dot is added for it.
                DGWAffectData da = new DGWAffectData();

                da.Shooter = this.Owner;
                da.Victim = ownerCharacter;
                da.Action = DGWAffectData.Type.BuffActive;

                if (i < preCollectedTargetResistant.Count)
                {
                    if (preCollectedTargetResistant[i])
                    {
                        da.IsSkillResistant = true;
                        skillAffectData.AddAffect(da);

                        continue;
                    }
                }

                BuffData buffdata = new BuffData();
                buffdata.name = skillEffectTableData.key.ToString();
                buffdata.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
                buffdata.lastingCondition.value = skillEffectTableData.TotalDuration;
                // IsHeal is fixed to false above, so this record is always marked bad.
                buffdata.gob = dotinfo.IsHeal ? BuffData.GoodOrBad.GOOD : BuffData.GoodOrBad.BAD;

                BuffData.Factor factor = new BuffData.Factor();
                factor.type = (BuffData.Factor.Type)System.Enum.Parse(typeof(BuffData.Factor.Type), skillEffectTableData.SkillFunction);
                factor.value = dotinfo.dotFactor;
                buffdata.factors.Add(factor);


                ownerCharacter.BuffSystem.Add(buffdata);

                // The dot amount is worked out once, at cast time, through DGWEvent.DotDamage from
                // the owner, target and factor, then handed to AddDOT with the turn count and
                // icon.
                int DotDamage = DGWEvent.DotDamage(this.Owner, ownerCharacter, GetSkillEtcInfo(ownerCharacter), dotinfo.dotFactor);
                ownerCharacter.AddDOT(dotinfo.dotType, dotinfo.dotMethod, DotDamage, dotinfo.TurnCount, dotinfo.doticon, dotinfo.IsHeal);


                da.BuffName = BuffVisual.Invalid.ToString();
                skillAffectData.AddAffect(da);
            }
        }

        /// <summary>
        /// 스킬 주체를 대상으로 스킬을 시전한다.
        /// </summary>
        public void ApplySkill(DGWSkillAffectData skillAffectData)
        {


            // Unlike SkillStatusInfoCalculation, each row is dispatched on its own by its own
            // ActionType, so a skill with a damage row and a debuff row runs both appliers over
            // the same targets. Publishing happens once, after all rows.
            List<BaseData.skill_effect_table> skillstatusinformation = new List<BaseData.skill_effect_table>();
            skillstatusinformation = GetSkillStatusInfo(this.BaseSkill);

            SkillEffectTableActionType type = SkillEffectTableActionType.None;
            BaseData.skill_effect_table currentSkillEffectTableData = null;

            for (int i = 0; i < skillstatusinformation.Count; i++)
            {
                currentSkillEffectTableData = skillstatusinformation[i];

                // When the text does not parse, the error is logged and type keeps the previous
                // row's value, or None for the first row, so the row is still dispatched under
                // that type.
                try
                {
                    type = (SkillEffectTableActionType)Enum.Parse(typeof(SkillEffectTableActionType), currentSkillEffectTableData.ActionType);
                }
                catch (Exception e)
                {
                    Debug.LogError("DGWNewSkill [ApplySkill] : Exception[" + e.ToString() + "], To Try Enum Parse - Value [" + currentSkillEffectTableData.ActionType + "]");
                }

                switch (type)
                {
                    case SkillEffectTableActionType.None:
                        {
                            // A "None" row whose SkillFunction is neither "Damaging" nor "Healing"
                            // adds no affects.
                            if (String.Compare(currentSkillEffectTableData.SkillFunction, SkillEffectTableSkillFunctionDamaging) == 0)
                            {
                                ApplyDamagingAction(currentSkillEffectTableData, skillAffectData);
                            }
                            else if (String.Compare(currentSkillEffectTableData.SkillFunction, SkillEffectTableSkillFunctionHealing) == 0)
                            {
                                ApplyHealingAction(currentSkillEffectTableData, skillAffectData);
                            }


                        }
                        break;
                    case SkillEffectTableActionType.Buff:
                        {
                            ApplyBuffAction(currentSkillEffectTableData, skillAffectData, BuffData.GoodOrBad.GOOD);
                        }
                        break;
                    case SkillEffectTableActionType.Debuff:
                        {
                            ApplyBuffAction(currentSkillEffectTableData, skillAffectData, BuffData.GoodOrBad.BAD);
                        }
                        break;
                    case SkillEffectTableActionType.Dot:
                        {
                            ApplyDotAction(currentSkillEffectTableData, skillAffectData);

                        }
                        break;

                }

            }
            // Called even when no row produced an affect.
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
        }
        #region Disregarded
        /// <summary>
        /// Publishes by itself and returns. A single enemy target with a positive RefSkill factor
        /// turns the whole skill back onto the owner, the multiplier and the prepared buff
        /// included, while the prepared dot is not reflected. With two or more targets reflection
        /// is never checked.
        /// </summary>
        public void DamagingHandle(List<BaseData.skill_effect_table> skillstatusinfo, DGWSkillAffectData skillAffectData, DotInfo dotinfo = null, BuffData[] buffdata = null, bool isresist = false)
        {
            if (preCollectedTargets.Count == 1)
            {
                DGWCharacter target = preCollectedTargets[0];
                bool isSkillResist = preCollectedTargetResistant[0];
                if (target.Side != this.Owner.Side)
                {
                    float invincibility = target.GetFactor(BuffData.Factor.Type.RefSkill, GetSkillEtcInfo(target));

                    if (invincibility > 0)
                    {
                        // Marks the whole affect set as reflected, in addition to the per-affect
                        // flags.
                        skillAffectData.IsSkillReflect = true;
                        if (isSkillResist)
                        {
                            DGWAffectData daSkill = DGWEvent.NormalAttack(target, this.Owner, GetSkillEtcInfo(target, this.Owner), 0f, false, false);
                            daSkill.IsSkillResistant = true;
                            skillAffectData.AddAffect(daSkill);
                        }
                        else
                        {
                            float reflectBonusValue = 0.0f;
                            // Same rule as the normal path below: a 0.8 rate gives 1.8 under "Add"
                            // and 0.8 under "Value", and any other CalculatorType leaves 0.
                            float tempSkillIncreaseValue = (float)System.Convert.ToDouble(skillstatusinfo[0].BasicRateValue + (skillstatusinfo[0].IncreaseValuePerLv * this.BaseSkill.SkillLevel));
                            if (skillstatusinfo[0].CalculatorType == SkillEffectTableCalculatorTypeAdd)
                            {
                                reflectBonusValue = 1f + tempSkillIncreaseValue;
                            }
                            else if (skillstatusinfo[0].CalculatorType == SkillEffectTableCalculatorTypeValue)
                            {
                                reflectBonusValue = tempSkillIncreaseValue;
                            }

                            DGWAffectData daSkill = DGWEvent.NormalAttack(target, this.Owner, GetSkillEtcInfo(target, this.Owner), reflectBonusValue, false, false);
                            skillAffectData.AddAffect(daSkill);
                        }
                        // The reflected buff needs the caller's isresist to be false, a second
                        // effect row, and buff data prepared by the caller.
                        if (isresist == false && skillstatusinfo.Count > 1 && buffdata != null) // Handling Buff
                        {
                            DGWAffectData daSkill = new DGWAffectData();
                            daSkill.Shooter = target;
                            daSkill.Victim = this.Owner;
                            daSkill.Action = DGWAffectData.Type.BuffActive;

                            DGWBuff buffObject = this.Owner.BuffSystem.Add(buffdata[0]);

                            if (buffObject == null)
                            {
                                daSkill.IsBuffFailed = true;
                            }

                            if (isSkillResist && this.Owner.Side != target.Side)
                            {
                                daSkill.IsSkillResistant = true;
                            }

                            daSkill.BuffName = buffdata[0].vbType.ToString();
                            skillAffectData.AddAffect(daSkill);
                        }
                        DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
                        return;
                    }
                }
            }

            // The multiplier is worked out from the first row only; later rows feed only the dot
            // and buff steps.
            float skillBonusValue = 0.0f;
            float increaseValue = (float)System.Convert.ToDouble(skillstatusinfo[0].BasicRateValue + (skillstatusinfo[0].IncreaseValuePerLv * this.BaseSkill.SkillLevel));
            if (skillstatusinfo[0].CalculatorType == SkillEffectTableCalculatorTypeAdd)
            {
                skillBonusValue = 1f + increaseValue;
            }
            else if (skillstatusinfo[0].CalculatorType == SkillEffectTableCalculatorTypeValue)
            {
                skillBonusValue = increaseValue;
            }

            for (int i = 0; i < preCollectedTargets.Count; i++)
            {
                // A resisted target gets a bare flagged Damaging affect and skips the attack, the
                // dot and the buff.
                if (preCollectedTargetResistant[i] == true)
                {
                    DGWAffectData daSkill = new DGWAffectData(this.Owner, preCollectedTargets[i], DGWAffectData.Type.Damaging);
                    daSkill.IsSkillResistant = true;
                    skillAffectData.AddAffect(daSkill);
                    continue;
                }

                DGWAffectData da = DGWEvent.NormalAttack(this.Owner, preCollectedTargets[i], GetSkillEtcInfo(preCollectedTargets[i]), skillBonusValue, this.isIgnoreDef, false);
                skillAffectData.AddAffect(da);

                if (skillstatusinfo.Count > 1)
                {
                    if (dotinfo != null) // Handling Dot
                    {

                        // The dot amount scales the hit just dealt: 200 damage with a factor of
                        // 0.2 gives 40, and the int cast drops any fraction. This differs from
                        // ApplyDotAction and DotHandle, which go through DGWEvent.DotDamage.
                        int DotDamage = (int)(da.DamageValue * dotinfo.dotFactor);

                        DGWAffectData daSkill = new DGWAffectData();
                        daSkill.Shooter = this.Owner;
                        daSkill.Victim = preCollectedTargets[i];
                        daSkill.Action = DGWAffectData.Type.BuffActive;

                        List<BuffData> dotlist = new List<BuffData>();
                        BuffData dotBuffData = new BuffData();

                        dotBuffData.name = skillstatusinfo[1].key.ToString();
                        dotBuffData.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
                        dotBuffData.lastingCondition.value = skillstatusinfo[1].TotalDuration;
                        dotBuffData.gob = BuffData.GoodOrBad.BAD;

                        BuffData.Factor factor = new BuffData.Factor();
                        // The buff record is built from the second row, so its SkillFunction must
                        // also be a Factor.Type name.
                        factor.type = (BuffData.Factor.Type)System.Enum.Parse(typeof(BuffData.Factor.Type), skillstatusinfo[1].SkillFunction);
                        factor.value = skillstatusinfo[1].BasicRateValue + (skillstatusinfo[1].IncreaseValuePerLv * this.BaseSkill.SkillLevel);
                        dotBuffData.factors.Add(factor);

                        preCollectedTargets[i].BuffSystem.Add(dotBuffData);
                        preCollectedTargets[i].AddDOT(dotinfo.dotType, dotinfo.dotMethod, DotDamage, dotinfo.TurnCount, dotinfo.doticon, false);

                        daSkill.BuffName = BuffVisual.Invalid.ToString();
                        skillAffectData.AddAffect(daSkill);
                    }
                    // Only element 0 is used; BuffDataAdd always returns a one-element array.
                    if (buffdata != null) //handle Buff
                    {
                        DGWAffectData daSkill = new DGWAffectData();

                        daSkill.Shooter = this.Owner;
                        daSkill.Victim = preCollectedTargets[i];
                        daSkill.Action = DGWAffectData.Type.BuffActive;

                        DGWBuff buffObject = preCollectedTargets[i].BuffSystem.Add(buffdata[0]);

                        if (buffObject == null)
                        {
                            daSkill.IsBuffFailed = true;
                        }

                        daSkill.BuffName = buffdata[0].vbType.ToString();
                        skillAffectData.AddAffect(daSkill);
                    }

                }

            }
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
        }
        /// <summary>
        /// Publishes by itself once the loop ends. It checks neither reflection, resist flags nor
        /// dead targets, and heals every collected target.
        /// </summary>
        public void HealingHandle(List<BaseData.skill_effect_table> skillstatusinfo, DGWSkillAffectData skillAffectData, DotInfo dotinfo = null, BuffData[] buffdata = null)
        {
            float increaseValue = (float)System.Convert.ToDouble(skillstatusinfo[0].BasicRateValue + (skillstatusinfo[0].IncreaseValuePerLv * this.BaseSkill.SkillLevel));
            for (int i = 0; i < preCollectedTargets.Count; i++)
            {
                // The multiplier is rebuilt for each target starting from 1: a 0.3 rate gives 1.3
                // under "Add" and 0.3 under "Value", and any other CalculatorType keeps 1, whereas
                // ApplyHealingAction falls back to 0.
                float skillBonusValue = 1f;
                if (skillstatusinfo[0].CalculatorType == SkillEffectTableCalculatorTypeAdd)
                {
                    skillBonusValue += increaseValue;
                }
                else if (skillstatusinfo[0].CalculatorType == SkillEffectTableCalculatorTypeValue)
                {
                    skillBonusValue = increaseValue;
                }

                DGWAffectData da = DGWEvent.NormalHeal(this.Owner, preCollectedTargets[i], GetSkillEtcInfo(preCollectedTargets[i]), skillBonusValue);
                skillAffectData.AddAffect(da);

                if (skillstatusinfo.Count > 1)
                {
                    if (dotinfo != null) // handling dot
                    {

                        // Same scaling as the damage path, using the heal affect's DamageValue:
                        // 150 times a factor of 0.1 gives 15.
                        int DotDamage = (int)(da.DamageValue * dotinfo.dotFactor);

                        DGWAffectData daSkill = new DGWAffectData();

                        daSkill.Shooter = this.Owner;
                        daSkill.Victim = preCollectedTargets[i];
                        daSkill.Action = DGWAffectData.Type.BuffActive;

                        List<BuffData> dotlist = new List<BuffData>();
                        BuffData dotBuffData = new BuffData();

                        dotBuffData.name = skillstatusinfo[1].key.ToString();
                        dotBuffData.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
                        dotBuffData.lastingCondition.value = skillstatusinfo[1].TotalDuration;
                        dotBuffData.gob = BuffData.GoodOrBad.BAD;

                        BuffData.Factor factor = new BuffData.Factor();
                        factor.type = (BuffData.Factor.Type)System.Enum.Parse(typeof(BuffData.Factor.Type), skillstatusinfo[1].SkillFunction);
                        factor.value = (skillstatusinfo[1].BasicRateValue + (skillstatusinfo[1].IncreaseValuePerLv * this.BaseSkill.SkillLevel));
                        dotBuffData.factors.Add(factor);


                        preCollectedTargets[i].BuffSystem.Add(dotBuffData);

                        // The last AddDOT argument is true here, while DamagingHandle passes
                        // false.
                        preCollectedTargets[i].AddDOT(dotinfo.dotType, dotinfo.dotMethod, DotDamage, dotinfo.TurnCount, dotinfo.doticon, true);

                        daSkill.BuffName = BuffVisual.Invalid.ToString();
                        skillAffectData.AddAffect(daSkill);
                    }
                    if (buffdata != null)  // handling Buff
                    {
                        DGWAffectData daSkill = new DGWAffectData();

                        daSkill.Shooter = this.Owner;
                        daSkill.Victim = preCollectedTargets[i];
                        daSkill.Action = DGWAffectData.Type.BuffActive;

                        DGWBuff buffObject = preCollectedTargets[i].BuffSystem.Add(buffdata[0]);

                        if (buffObject == null)
                        {
                            daSkill.IsBuffFailed = true;
                        }

                        daSkill.BuffName = buffdata[0].vbType.ToString();
                        skillAffectData.AddAffect(daSkill);
                    }
                }
            }
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
        }
        /// <summary>
        /// Merges every row given into one buff. Name, duration, icon and visual come from the
        /// first row, and each row adds one factor. The buff is marked bad only when the first row
        /// says "Debuff"; otherwise gob keeps its default. The result is always a one-element
        /// array.
        /// </summary>
        public BuffData[] BuffDataAdd(List<BaseData.skill_effect_table> skilleffect) //Handling Buff and Debuff, excluding dot
        {
            List<BuffData> buffdatalist = new List<BuffData>();
            BuffData buffdata = new BuffData();

            buffdata.name = skilleffect[0].key.ToString();
            buffdata.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
            buffdata.lastingCondition.value = skilleffect[0].TotalDuration;

            if (skilleffect[0].ActionType == "Debuff")
            {
                buffdata.gob = BuffData.GoodOrBad.BAD;
            }

            for (int count = 0; count < skilleffect.Count; count++)
            {
                BuffData.Factor factor = new BuffData.Factor();

                factor.type = (BuffData.Factor.Type)System.Enum.Parse(typeof(BuffData.Factor.Type), skilleffect[count].SkillFunction);
                factor.value = (float)System.Convert.ToDouble(skilleffect[count].BasicRateValue + (skilleffect[count].IncreaseValuePerLv * this.BaseSkill.SkillLevel));
                buffdata.factors.Add(factor);

                // Each row with a non-empty AddFunction replaces the condition, so the last such
                // row decides it. A row whose text parses to no elements still assigns a default
                // condition, unlike ApplyBuffAction.
                if (!string.IsNullOrEmpty(skilleffect[count].AddFunction))
                {

                    BuffData.FactorApplyCondition effectApplyCondition = new BuffData.FactorApplyCondition();
                    List<string> funcAndParam = Util.GetFuncAndParamFromString(skilleffect[count].AddFunction);

                    if (funcAndParam.Count > 0)
                    {
                        effectApplyCondition.type = (BuffData.FactorApplyCondition.Func)System.Enum.Parse(typeof(BuffData.FactorApplyCondition.Func), funcAndParam[0]);

                        if (funcAndParam.Count > 1)
                        {
                            switch (effectApplyCondition.type)
                            {
                                case BuffData.FactorApplyCondition.Func.WhenUseSkill:
                                    {
                                        string[] values = funcAndParam[1].Split('_');

                                        for (int i = 0; i < values.Length; i++)
                                        {
                                            int val = System.Convert.ToInt32(values[i]);
                                            effectApplyCondition.intValues.Add(val);
                                        }
                                    }
                                    break;
                                default:
                                    {
                                        effectApplyCondition.value = BuffData.FactorApplyCondition.ParamToInt(funcAndParam[1]);
                                    }
                                    break;

                            }

                        }
                    }

                    buffdata.condition = effectApplyCondition;
                }


            }

            buffdata.iconName = skilleffect[0].BuffIcon;

            // Read from the first row only; an empty BuffEffect leaves vbType at its default.
            if (skilleffect[0].BuffEffect != string.Empty)
            {
                buffdata.vbType = (BuffVisual)System.Enum.Parse(typeof(BuffVisual), skilleffect[0].BuffEffect);
            }

            buffdatalist.Add(buffdata);
            return buffdatalist.ToArray();
        }

        /// <summary>
        /// Publishes by itself. It checks neither resist flags nor dead targets. The factor is
        /// recomputed for each target and sent through DGWEvent.DotDamage, and the dot is added
        /// with only five arguments, so the heal flag is left to AddDOT.
        /// </summary>
        public void DotHandle(DGWSkillAffectData skillAffectData, BaseData.skill_effect_table skillstatusinfo)
        {
            for (int i = 0; i < preCollectedTargets.Count; i++)
            {
                DGWAffectData da = new DGWAffectData();

                da.Shooter = this.Owner;
                da.Victim = preCollectedTargets[i];
                da.Action = DGWAffectData.Type.BuffActive;

                float dotfactor = (float)System.Convert.ToDouble(skillstatusinfo.BasicRateValue + (skillstatusinfo.IncreaseValuePerLv * this.BaseSkill.SkillLevel));

                int DotDamage = DGWEvent.DotDamage(this.Owner, preCollectedTargets[i], GetSkillEtcInfo(preCollectedTargets[i]), dotfactor);

                List<BuffData> dotlist = new List<BuffData>();
                BuffData buffdata = new BuffData();

                buffdata.name = skillstatusinfo.key.ToString();
                buffdata.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
                buffdata.lastingCondition.value = skillstatusinfo.TotalDuration;
                buffdata.gob = BuffData.GoodOrBad.BAD;

                BuffData.Factor factor = new BuffData.Factor();
                factor.type = (BuffData.Factor.Type)System.Enum.Parse(typeof(BuffData.Factor.Type), skillstatusinfo.SkillFunction);
                factor.value = skillstatusinfo.BasicRateValue + (skillstatusinfo.IncreaseValuePerLv * this.BaseSkill.SkillLevel);
                buffdata.factors.Add(factor);


                preCollectedTargets[i].BuffSystem.Add(buffdata);

                // SkillFunction is parsed a second time, here as a DOTType, so it must be a valid
                // name in both DOTType and Factor.Type.
                preCollectedTargets[i].AddDOT((DGWCharacter.DOTType)System.Enum.Parse(typeof(DGWCharacter.DOTType), skillstatusinfo.SkillFunction), DGWCharacter.DOTMethod.OnCharActiveTurn, DotDamage, skillstatusinfo.TotalDuration, skillstatusinfo.BuffIcon);

                da.BuffName = BuffVisual.Invalid.ToString();
                skillAffectData.AddAffect(da);
            }
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
        }

        /// <summary>
        /// A null buff array ends the call before anything is published.
        /// </summary>
        public void BuffHandle(DGWSkillAffectData skillAffectData, BuffData[] buffData = null)
        {
            if (buffData == null)
            {
                return;
            }
            // With a single enemy target whose RefSkill factor is positive, the buff lands on the
            // owner instead, the affect set is flagged as reflected, and the method publishes and
            // returns. With two or more targets the loop below runs without any reflection check.
            if (preCollectedTargets.Count == 1)
            {
                DGWCharacter target = preCollectedTargets[0];
                bool isSkillResist = preCollectedTargetResistant[0];
                if (target.Side != this.Owner.Side)
                {
                    float invincibility = target.GetFactor(BuffData.Factor.Type.RefSkill, GetSkillEtcInfo(target));

                    if (invincibility > 0)
                    {
                        skillAffectData.IsSkillReflect = true;
                        DGWAffectData daSkill = new DGWAffectData();
                        daSkill.Shooter = target;
                        daSkill.Victim = this.Owner;
                        daSkill.Action = DGWAffectData.Type.BuffActive;

                        DGWBuff buffObject = this.Owner.BuffSystem.Add(buffData[0]);

                        if (buffObject == null)
                        {
                            daSkill.IsBuffFailed = true;
                        }

                        // The side test always holds on this path, since only enemies reach it, so
                        // the flag simply copies the first target's resist result.
                        if (isSkillResist && this.Owner.Side != target.Side)
                        {
                            daSkill.IsSkillResistant = true;
                        }

                        daSkill.BuffName = buffData[0].vbType.ToString();
                        skillAffectData.AddAffect(daSkill);
                        DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
                        return;
                    }
                }
            }
            for (int i = 0; i < preCollectedTargets.Count; i++)
            {
                // Dead targets are skipped without an affect; resisted ones get a flagged affect
                // with no BuffName.
                if (preCollectedTargets[i].IsDead)
                {
                    continue;
                }
                DGWAffectData da = new DGWAffectData();
                da.Shooter = this.Owner;
                da.Victim = preCollectedTargets[i];
                da.Action = DGWAffectData.Type.BuffActive;

                if (preCollectedTargetResistant[i])
                {
                    da.IsSkillResistant = true;
                    skillAffectData.AddAffect(da);

                    continue;
                }

                DGWBuff buffObject = preCollectedTargets[i].BuffSystem.Add(buffData[0]);

                if (buffObject == null)
                {
                    da.IsBuffFailed = true;
                }

                da.BuffName = buffData[0].vbType.ToString();
                skillAffectData.AddAffect(da);
            }
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
        }
        #endregion
        /// <summary>
        /// Carries dot settings from SkillStatusInfoCalculation or ApplyDotAction to the code that
        /// calls AddDOT. TurnCount holds the row's TotalDuration. dotFactor is either multiplied
        /// into the damage or heal just dealt or passed to DGWEvent.DotDamage, depending on the
        /// path.
        /// </summary>
        public class DotInfo
        {
            public DGWCharacter.DOTType dotType;
            public DGWCharacter.DOTMethod dotMethod;
            public float dotFactor;
            public int TurnCount;
            public bool IsHeal;
            public string doticon;
        }
    }
}
