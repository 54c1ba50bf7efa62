/*
 * Runs a table-driven active skill: after the base start step, ApplySkill fills a Skill-type
 * affect record, the record is published to the simulation's listeners, and the owner's turn-based
 * buff durations tick down.
 */
using UnityEngine;

namespace MELNERIO
{
	public class DGWNewSkill_NewActive : DGWNewSkill
	{
		public DGWNewSkill_NewActive()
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
			this.ApplySkill(skillAffectData);
			DGWGameSimulation.Instance.PublishSkillAffectDataToDelegate(skillAffectData);
			Owner.BuffSystem.DecreaseTurnLasting();
		}
	}
}
