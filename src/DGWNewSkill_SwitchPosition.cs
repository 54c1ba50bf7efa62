/*
 * Hits one enemy, preferring the front row, then swaps it with the living character directly
 * behind it. CanUseSkill narrows the selector's targets to the front row when any are there, lets
 * the AI pick one and rolls resistance. StartSkillSequence applies a scaled attack, or a resisted
 * marker, and then performs the swap. The swap does not depend on the resistance roll.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    public class DGWNewSkill_SwitchPosition : DGWNewSkill
    {
        public DGWNewSkill_SwitchPosition()
            : base()
        {

        }
        public override void Initialize(BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
        {
            base.Initialize(skillData, owner, idx, skillID);
        }
        public override bool CanUseSkill()
        {
            if (!CanUseSkillBaseCheck())
            {
                return false;
            }

            List<DGWCharacter> charList = DGWNewSkillTargetSelector.Instance.GetTarget(this.BaseSkill.TargetInfoType, Owner, DGWNewSkillTargetSelector.FIRSTTARGET_CONDITION.NONE, false);

            if (charList == null)
            {
                return false;
            }

            List<DGWCharacter> backChars = new List<DGWCharacter>();
            List<DGWCharacter> frontChars = new List<DGWCharacter>();

            for (int i = 0; i < charList.Count; i++ )
            {
                DGWCharacter character = charList[i];

                // Slots 0 to 2 are the front row and slots 3 to 5 are the back. A back-row enemy
                // is chosen only when the list holds no front-row enemy.
                if (character.Idx < 3)
                {
                    frontChars.Add(character);
                }
                else
                {
                    backChars.Add(character);
                }
            }
            if (frontChars.Count <= 0)
            {
                charList = backChars;
            }
            else
            {
                charList = frontChars;
            }

            // The pick and its resistance roll are stored for StartSkillSequence, which reads
            // index 0 of each list.
            DGWCharacter target = InGameAI.AI_SelectTargetFromListDamager(Owner, charList);
            preCollectedTargets = new List<DGWCharacter>();
            preCollectedTargets.Add(target);
            preCollectedTargetResistant = this.CalculateSkillResistant(preCollectedTargets);
            return true;
        }
        public override void StartSkillSequence()
        {            
            base.StartSkillSequence();

            DGWSkillAffectData skillAffectData = new DGWSkillAffectData();

            skillAffectData.TypeValue = DGWSkillAffectData.Type.Skill;
            skillAffectData.skillObj = this;
            Debug.Log("SkillSequence=" + this.BaseSkill.GetSkillName + " Precollect=" + this.preCollectedTargets.Count);
            // SkillStatusInfo fills the record before the attack and swap affects are appended.
            this.SkillStatusInfo(skillAffectData);

            BaseData.skill_effect_table effectTable = new BaseData.skill_effect_table();
            effectTable = Singleton<BaseData>.Instance.GetSkill_Effect_table(this.BaseSkill.SkillIndex_1);
            float damageFactor = 0;
            float basicValue = (float)System.Convert.ToDouble(effectTable.BasicRateValue + (effectTable.IncreaseValuePerLv * this.BaseSkill.SkillLevel));
            // Add means 1 plus the table value, so 0.5 gives 1.5. Value means the table value
            // alone. Any other CalculatorType keeps the factor at 0.
            if (effectTable.CalculatorType == "Add")
            {
                damageFactor = 1 + basicValue; // Add
            }
            else if (effectTable.CalculatorType == "Value")
            {
                damageFactor = basicValue; // Value
            }

            DGWCharacter caster = new DGWCharacter();
            DGWCharacter backTarget = null;
            // Here caster holds the enemy being hit and moved, not the skill owner.
            caster = preCollectedTargets[0];
            // Only a front-row target has a slot behind it; slot 1 pairs with slot 4. A back-row
            // target, or an empty or dead slot behind, leaves backTarget null, and then no swap
            // happens.
            if (caster.Idx < 3)
            {
                DGWCharacter changeChar = caster.CurrentTeam.Deck[caster.Idx + 3];
                if (changeChar != null && !changeChar.IsDead)
                {
                    backTarget = changeChar;
                }
            }

            // 스킬 공격
            if (preCollectedTargetResistant[0])
            {
                DGWAffectData normalAttack = new DGWAffectData(Owner, caster, DGWAffectData.Type.Damaging);
                normalAttack.IsSkillResistant = true;
                skillAffectData.AddAffect(normalAttack);
                Debug.Log("Resisted!!=" + caster.BaseDataCharacter.Name);
            }
            else
            {
                DGWAffectData normalAttack = DGWEvent.NormalAttack(Owner, caster, this.GetSkillEtcInfo(caster), damageFactor);
                skillAffectData.AddAffect(normalAttack);
            }

            // 포지션 변경
            if (backTarget != null && backTarget.Idx >= 3)
            {
                // The swap runs whether or not the attack was resisted. The PositionChange affect
                // reads backTarget.Idx for goingPosition before ChangePos swaps the two slots.
                Debug.LogWarning("FrontIdx : " + caster.Idx + ", RealIdx : " + backTarget.Idx);
                // Victim is null here, and the shooter is the moved enemy itself.
                DGWAffectData positionChange = new DGWAffectData(caster, null, DGWAffectData.Type.PositionChange); // 변경할 위치정보
                positionChange.goingPosition = backTarget.Idx;
                skillAffectData.AddAffect(positionChange);
                caster.CurrentTeam.ChangePos(caster.Idx, backTarget.Idx);
                Debug.Log("Changed Position!");
            }
			
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();
        }
    }

}
