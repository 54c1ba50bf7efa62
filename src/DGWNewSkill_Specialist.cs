/*
 * A passive with no effect logic of its own beyond initialization; it counts as active whenever
 * its owner is alive.
 */
using UnityEngine;
namespace MELNERIO
{
	public class DGWNewSkill_Specialist : DGWNewSkill
	{
	
		public DGWNewSkill_Specialist(){}

		public override void Initialize (BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
		{
			base.Initialize (skillData, owner, idx, skillID);
		}

		public override void ResetPassiveActive ()
		{
			if (Owner.IsDead)
			{
				isPassiveActive = false;
			}
			else
			{
				isPassiveActive = true;
			}
		}
	}
}
