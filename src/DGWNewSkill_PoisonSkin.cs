/*
 * A passive that poisons attackers: whenever the owner is hit by a normal attack from a living
 * shooter, it adds a poison damage-over-time effect to that shooter.
 */
using System;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWNewSkill_PoisonSkin : DGWNewSkill
	{
		float randomFactor;
		int turnCount;
		float dmgFactor;
	
		public DGWNewSkill_PoisonSkin(){}

		public override void Initialize (BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
		{
			base.Initialize (skillData, owner, idx, skillID);

			List<BaseData.skill_effect_table> effectData = new List<BaseData.skill_effect_table>();
			effectData = GetSkillStatusInfo(BaseSkill);

			randomFactor = 1f;
			turnCount = effectData[0].TotalDuration;
			// Level scaling as in the other passives, fixed once at initialization.
			dmgFactor = Convert.ToSingle(effectData[0].BasicRateValue + (effectData[0].IncreaseValuePerLv * BaseSkill.SkillLevel));
		}

		public override void ResetPassiveActive ()
		{
			isPassiveActive = false;
		}

		public override void OnMessage (DGWMessage temp)
		{
			switch(temp.type)
			{
				case DGWMessage.MsgType.NormalAttack:
					if(temp.Victim == Owner)
					{
						if(temp.Shooter != null && !temp.Shooter.IsDead)
						{
							if(DGWGameSimulation.Range(0f, 1f) < randomFactor)
							{
								SetPassiveActive(true);
								// Per-turn poison damage is the hit's damage scaled by dmgFactor
								// and truncated to int: a 120 damage hit with factor 0.25 gives 30
								// per turn for turnCount turns.
								temp.Shooter.AddDOT(DGWCharacter.DOTType.Poison, DGWCharacter.DOTMethod.OnCharActiveTurn, (int)((float)temp.Damage * dmgFactor), turnCount, "Buff_Dam_po");
							}
						}
					}
					break;
				case DGWMessage.MsgType.ActionEnd:
					break;
			}
		}
	}
}
