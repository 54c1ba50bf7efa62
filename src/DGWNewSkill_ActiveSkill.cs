/*
 * Runs a generic active skill: after the base start step it builds a Skill-type affect record,
 * passes it to SkillStatusInfo to fill in the skill's effects, then ticks down the owner's
 * turn-based buff durations.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWNewSkill_ActiveSkill : DGWNewSkill
    {
        public DGWNewSkill_ActiveSkill()
            : base()
        {

        }
        public override void Initialize(BaseData.skill_table skillData,DGWCharacter owner, int idx, int skillID)
        {
            base.Initialize(skillData, owner, idx, skillID);
        }
        public override void StartSkillSequence()
        {
            base.StartSkillSequence();

            DGWSkillAffectData skillAffectData = new DGWSkillAffectData();
            
            skillAffectData.TypeValue = DGWSkillAffectData.Type.Skill;
            skillAffectData.skillObj = this;
            this.SkillStatusInfo(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();
        }

    }
}
