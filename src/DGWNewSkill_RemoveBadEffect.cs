/*
 * Cleanses every pre-collected target. For each one it strips bad buffs and all damage-over-time
 * effects and adds an Invalid-type affect naming the owner and the target. It then publishes the
 * record and ticks down the owner's buff durations.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWNewSkill_RemoveBadEffect : DGWNewSkill
    {
        public DGWNewSkill_RemoveBadEffect()
            : base()
        {

        }
        public override void Initialize(BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
        {
            base.Initialize(skillData, owner, idx, skillID);
        }
        public override void StartSkillSequence()
        {
            base.StartSkillSequence();

            DGWSkillAffectData skillAffectData = new DGWSkillAffectData();

            skillAffectData.TypeValue = DGWSkillAffectData.Type.Skill;
            skillAffectData.skillObj = this;

            // Entries are used without a null check, so preCollectedTargets must hold no nulls.
            for (int i = 0; i < this.preCollectedTargets.Count; i++)
            {
                DGWCharacter target = this.preCollectedTargets[i];
                target.BuffSystem.RemoveAllBadBuff();
                target.RemoveDotAll();
                DGWAffectData affectData = new DGWAffectData(Owner, this.preCollectedTargets[i], DGWAffectData.Type.Invalid);
                skillAffectData.AddAffect(affectData);
            }
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();
        }
    }
}
