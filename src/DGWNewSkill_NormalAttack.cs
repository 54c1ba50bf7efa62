/*
 * Performs a character's basic attack against the enemy stored under the "Enemy" key of etcInfo. A
 * missing enemy produces a CannotAttack affect. Otherwise the attack is added to an Action-type
 * record, followed by a counterattack when the result flags one. The record is published after the
 * owner's buff durations tick down.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWNewSkill_NormalAttack : DGWNewSkill
    {
        public DGWNewSkill_NormalAttack()
            : base()
        {

        }
        public override void Initialize(BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
        {
            base.Initialize(skillData, owner, idx, skillID);
        }
        public override void StartSkillSequence()
        {
            DGWCharacter attacker = Owner;
            // The cast requires the stored value to be a DGWCharacter or null, and null means
            // there is no target.
            DGWCharacter Victim = (DGWCharacter)etcInfo["Enemy"];
            DGWSkillAffectData skillAffectData = new DGWSkillAffectData();
            skillAffectData.ActionVisual = Owner.BaseDataCharacter.AttackAction;
            skillAffectData.TypeValue = DGWSkillAffectData.Type.Action;
            
            if (Victim == null)
            {
                DGWAffectData attack = new DGWAffectData();
                attack.Action = DGWAffectData.Type.Damaging;
                attack.Shooter = attacker;
                attack.CannotAttack = true;
                attacker.BuffSystem.DecreaseTurnLasting();
                skillAffectData.AddAffect(attack);
                DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
            }
            else
            {
                DoNormalAttackCalculation(skillAffectData, attacker, Victim);

                attacker.BuffSystem.DecreaseTurnLasting();
                DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
            }
            
        }
        /// <summary>
        /// Builds a NormalAttack etcInfo and appends a hit at factor 1. If the hit reports a
        /// counterattack, the affect's RealVictim strikes the shooter back using the same etcInfo,
        /// and that result is added after the first hit in the record.
        /// </summary>
        private void DoNormalAttackCalculation(DGWSkillAffectData skillAffectData,DGWCharacter caster, DGWCharacter target)
        {
            DGWEtcInfo etcInfo;

            etcInfo = DGWEtcInfo.GetInstance();
            etcInfo.type = DGWEtcInfo.Type.NormalAttack;
            etcInfo.Shooter = caster;
            etcInfo.Victim = target;
            
            DGWAffectData normalAttack = DGWEvent.NormalAttack(caster, target, etcInfo, 1f);
            skillAffectData.AddAffect(normalAttack);

            if(normalAttack.IsCounterAttack)
            {
                DGWAffectData counterAttack = DGWEvent.NormalAttack(normalAttack.RealVictim, normalAttack.Shooter, etcInfo, 1f, false, true);
                skillAffectData.AddAffect(counterAttack);
            }
        }
    }
}
