/*
 * Strips good buffs from each living pre-collected target and records an Invalid-type affect for
 * each one. It then runs ApplySkill on the same record before publishing it and ticking down the
 * owner's buff durations.
 */
using UnityEngine;

namespace MELNERIO
{
    public class DGWNewSkill_RemoveGoodEffect : DGWNewSkill
    {
        public DGWNewSkill_RemoveGoodEffect()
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

            for (int i = 0; i < this.preCollectedTargets.Count; i++)
            {
                DGWCharacter target = this.preCollectedTargets[i];
                // Null or dead targets are skipped and get no affect entry, but ApplySkill still
                // runs afterwards.
                if (target == null || target.IsDead)
                {
                    continue;
                }
                target.BuffSystem.RemoveAllGoodBuff();
                DGWAffectData affectData = new DGWAffectData(Owner, this.preCollectedTargets[i], DGWAffectData.Type.Invalid);
                skillAffectData.AddAffect(affectData);
            }
            // ApplySkill runs after the removal loop, so anything it adds is not removed by that
            // loop in the same cast.
            ApplySkill(skillAffectData);
            DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();
        }
    }
}
