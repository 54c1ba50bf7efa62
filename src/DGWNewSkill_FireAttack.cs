/*
 * Strikes one target with a scaled normal attack, then spreads burn to its living neighbours in
 * the same row. A resisted hit is published at once and the method returns. Otherwise half the
 * damage dealt becomes a damage-over-time amount. Each left or right neighbour then gets a
 * two-turn FireAttack buff plus that DOT for the effect table's TotalDuration.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    public class DGWNewSkill_FireAttack : DGWNewSkill
    {
        public DGWNewSkill_FireAttack()
            : base()
        {

        }
        public override void Initialize(BaseData.skill_table skillData ,DGWCharacter owner, int idx, int skillID)
        {
            base.Initialize(skillData, owner, idx, skillID);
        }
        public override void StartSkillSequence()
        {
            base.StartSkillSequence();

            DGWSkillAffectData skillAffectData = new DGWSkillAffectData();

            skillAffectData.TypeValue = DGWSkillAffectData.Type.Skill;
            skillAffectData.skillObj = this;
            // Resistance was rolled earlier into preCollectedTargetResistant, and index 0 matches
            // preCollectedTargets[0].
            bool isResistant = preCollectedTargetResistant[0];

            // 스킬 저항
            if (isResistant)
            {
                DGWAffectData buffAffect = new DGWAffectData(Owner, this.preCollectedTargets[0], DGWAffectData.Type.Damaging);
                buffAffect.IsSkillResistant = true;
                skillAffectData.AddAffect(buffAffect);
                DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
                Owner.BuffSystem.DecreaseTurnLasting();
                return;
            }

            BaseData.skill_effect_table effectTable = Singleton<BaseData>.Instance.GetSkill_Effect_table(this.BaseSkill.SkillIndex_1);
            float damageFactor = 0;
            float basicValue = (float)System.Convert.ToDouble(effectTable.BasicRateValue + (effectTable.IncreaseValuePerLv * this.BaseSkill.SkillLevel));
            // Add treats the table value as a bonus on top of a full hit, so 0.3 gives 1.3. Value
            // uses it directly, so 0.3 gives 0.3. Any other CalculatorType leaves the factor at 0.
            if (effectTable.CalculatorType == "Add")
            {
                damageFactor = 1 + basicValue; // Add
            }
            else if (effectTable.CalculatorType == "Value")
            {
                damageFactor = basicValue; // Value
            }

            // 보정치, 도트 딜 비율이다
            float dotDamageFactor = 0.5f;
            int totalDuration = effectTable.TotalDuration;


            // 스킬 공격
            DGWAffectData normalAttack = DGWEvent.NormalAttack(Owner, this.preCollectedTargets[0], this.GetSkillEtcInfo(this.preCollectedTargets[0]), damageFactor); //bonus
            skillAffectData.AddAffect(normalAttack);
           

            // The cast truncates, so 25 damage gives 12. A hit of 1 damage or less gives 0 and
            // skips the splash entirely.
            int firDamage = (int)(normalAttack.DamageValue * dotDamageFactor);

            if (firDamage > 0)
            {
                DGWCharacter originalTarget = this.preCollectedTargets[0];
                List<DGWCharacter> targets = new List<DGWCharacter>();

                int originTargetNum = originalTarget.Idx;
                int rightIndex = originTargetNum + 1;
                int leftIndex = originTargetNum - 1;

                // Deck slots 0 to 5 form two rows of three, so integer division gives the row;
                // slot 4 is in row 1.
                int targetRow = (originTargetNum / 3);

                MELNERIOTeam team = originalTarget.CurrentTeam;

                // The same-row test blocks wrap-around between rows: slot 2's right index 3 is in
                // row 1, so it is skipped.
                if (rightIndex / 3 == targetRow && 0 <= rightIndex && rightIndex < 6)
                {
                    if (team.Deck[rightIndex] != null && !team.Deck[rightIndex].IsDead)
                    {
                        targets.Add(team.Deck[rightIndex]);
                    }
                }
                // For slot 0 the left index is -1, and -1 / 3 truncates to 0, which passes the row
                // test. The 0 <= leftIndex check is what excludes it.
                if (leftIndex / 3 == targetRow && 0 <= leftIndex && leftIndex < 6)
                {
                    if (team.Deck[leftIndex] != null && !team.Deck[leftIndex].IsDead)
                    {
                        targets.Add(team.Deck[leftIndex]);
                    }
                }
                
                for (int i = 0; i < targets.Count; i++)
                {                   
                    DGWAffectData buffAffect = new DGWAffectData();
                    buffAffect.Shooter = this.Owner;
                    buffAffect.Victim = targets[i];
                    buffAffect.Action = DGWAffectData.Type.BuffActive;
                    List<BuffData> buffList = new List<BuffData>();
                    BuffData buff = new BuffData();

                    buff.name = "FireAttack";

                    buff.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
                    buff.lastingCondition.value = 2;

                    BuffData.Factor buffFactor = new BuffData.Factor();

                    buffFactor.type = BuffData.Factor.Type.FireAttack;
                    buffFactor.value = 0.5f; // 양방향 스킬이면 0.5 아니면 1
                    buff.factors.Add(buffFactor);

                    targets[i].BuffSystem.Add(buff);
                    // The DOT fires on the neighbour's active turn and lasts the effect table's
                    // TotalDuration, separately from the buff's two-turn lasting condition.
                    targets[i].AddDOT(DGWCharacter.DOTType.FireAttack, DGWCharacter.DOTMethod.OnCharActiveTurn, firDamage, totalDuration,"Buff_Dam_Fi", false);
                    buffAffect.BuffName = BuffVisual.Invalid.ToString();
                    skillAffectData.AddAffect(buffAffect);
                }
            }
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();
        }
    }
}
