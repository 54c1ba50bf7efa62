/*
 * Marks one enemy so that the owner's attacks on it gain an ATT bonus. CanUseSkill picks the
 * target and rolls resistance. StartSkillSequence applies a three-round DeathMark buff and stores
 * the victim in designatedChar, and GetPassiveFactor reads that field to return dmgFactor when the
 * owner attacks the marked character. While the marked character is alive, the skill cannot be
 * used again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    public class DGWNewSkill_DeathMark : DGWNewSkill
    {
        /// <summary>
        /// Holds the current mark holder. It is set only when the buff was not resisted, and it is
        /// cleared when CanUseSkill or GetPassiveFactor finds the holder dead.
        /// </summary>
        public DGWCharacter designatedChar;
        private float dmgFactor;
        public DGWNewSkill_DeathMark()
            : base()
        {

        }
        public override void Initialize(BaseData.skill_table skillData ,DGWCharacter owner, int idx, int skillID)
        {
            base.Initialize(skillData, owner, idx, skillID);
            BaseData.skill_effect_table effectTable = Singleton<BaseData>.Instance.GetSkill_Effect_table(this.BaseSkill.SkillIndex_1);
            // The level-scaled bonus is fixed at initialization: a base rate of 0.2 plus 0.05 per
            // level at level 3 gives 0.35. It reads the effect row named by SkillIndex_1, so that
            // row must exist.
            this.dmgFactor = (float)System.Convert.ToDouble(effectTable.BasicRateValue + (effectTable.IncreaseValuePerLv * this.BaseSkill.SkillLevel));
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

            // A living mark blocks reuse. A dead one is cleared so that a new target can be
            // chosen.
            if (designatedChar != null)
            {
                if (!designatedChar.IsDead)
                {
                    return false;
                }
                else
                {
                    designatedChar = null;
                }
            }

            // The chosen target and its resistance roll are stored for StartSkillSequence, which
            // reads index 0 of both lists.
            DGWCharacter target = InGameAI.AI_SelectTargetFromListDamager(Owner,charList);
            preCollectedTargets = new List<DGWCharacter>();
            preCollectedTargets.Add(target);
            preCollectedTargetResistant = this.CalculateSkillResistant(preCollectedTargets);
            return true;
        }
        public override float GetPassiveFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo, DGWCharacter owner)
        {
            if (type != BuffData.Factor.Type.ATT)
            {
                return 0;
            }
            if (designatedChar == null)
            {
                return 0;
            }
            if (designatedChar.IsDead)
            {
                designatedChar = null;
                return 0;
            }

            // Only attacks whose victim is the marked character get the bonus. Every other factor
            // type or victim returns 0.
            if (etcInfo.Victim == designatedChar)
            {
                return this.dmgFactor;

            }
            return 0;
        }
        public override void StartSkillSequence()
        {
            base.StartSkillSequence();

            DGWSkillAffectData skillAffectData = new DGWSkillAffectData();

            skillAffectData.TypeValue = DGWSkillAffectData.Type.Skill;
            skillAffectData.skillObj = this;

            DGWAffectData buffAffect = new DGWAffectData();

            buffAffect.Shooter = Owner;
            buffAffect.Victim = this.preCollectedTargets[0];
            buffAffect.Action = DGWAffectData.Type.BuffActive;

            bool isResistant = preCollectedTargetResistant[0];
            // 스킬 저항
            if (isResistant)
            {
                buffAffect.IsSkillResistant = true;
                skillAffectData.AddAffect(buffAffect);
            }
            else
            {
                BuffData targetedBuff = new BuffData();

                // 버프 아이디
                targetedBuff.name = "DeathMark";
                // 버프 유지 조건

                targetedBuff.lastingCondition.type = BuffData.LastingCondition.Type.ROUND;
                targetedBuff.lastingCondition.value = 3;

                // 버프 팩터

                BuffData.Factor focusFactor = new BuffData.Factor();

                focusFactor.type = BuffData.Factor.Type.TargetFocused;
                focusFactor.value = 1f;
                targetedBuff.factors.Add(focusFactor);

                // 버프 적용

                DGWBuff afterTargetBuff = this.preCollectedTargets[0].BuffSystem.Add(targetedBuff);
                // A null result from BuffSystem.Add marks the affect as a failed buff, but the
                // character is still recorded as designatedChar below.
                if (afterTargetBuff == null)
                {
                    buffAffect.IsBuffFailed = true;
                }
                buffAffect.BuffName = "DeathMark";
                skillAffectData.AddAffect(buffAffect);

                designatedChar = this.preCollectedTargets[0];
            }

            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();

        }
    }
}
