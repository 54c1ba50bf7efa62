/*
 * A passive that counts turns and fires once. After the duration from the first effect row has
 * passed, it may, with a fixed 50% chance, buff a target and reset the active skill cooldowns of
 * every selected ally. Initialize builds the buff, and OnMessage counts TurnDecrease messages
 * while the owner is alive.
 */
using System;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWNewSkill_ReadySkill : DGWNewSkill
	{
		DGWNewSkillTargetSelector.TARGET_TYPE coolTarget;
		DGWNewSkillTargetSelector.TARGET_TYPE buffTarget;
		int turnCount;
		float coolRate;

		int currentTurnCount;

		/// <summary>
		/// Set once the turn threshold is reached, whether or not the roll succeeds, which stops
		/// any further counting.
		/// </summary>
		bool isSkillUsed;

		List<BuffData> buffData;
		BuffData tempData;
	
		public DGWNewSkill_ReadySkill(){}

		public override void Initialize (BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
		{
			base.Initialize (skillData, owner, idx, skillID);

			List<BaseData.skill_effect_table> statusInfo = new List<BaseData.skill_effect_table>();
			statusInfo = GetSkillStatusInfo(BaseSkill);
		
			coolTarget = DGWNewSkillTargetSelector.TARGET_TYPE.ALLIES_ALL;
			buffTarget = DGWNewSkillTargetSelector.TARGET_TYPE.MYSELF;
			// turnCount serves as both the trigger delay and the buff's own duration.
			turnCount = statusInfo[0].TotalDuration;
			coolRate = 0.5f;

			buffData = new List<BuffData>();			
			tempData = new BuffData();
			tempData.name = statusInfo[0].key.ToString();
			tempData.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
			tempData.lastingCondition.value = statusInfo[0].TotalDuration;
			if(statusInfo[0].ActionType == "Debuff") tempData.gob = BuffData.GoodOrBad.BAD;

			for(int i = 0 ; i < statusInfo.Count ; ++i)
			{
				BuffData.Factor factor = new BuffData.Factor();
				factor.type = (BuffData.Factor.Type)Enum.Parse(typeof(BuffData.Factor.Type), statusInfo[i].SkillFunction);
				factor.value = Convert.ToSingle(statusInfo[i].BasicRateValue + (statusInfo[i].IncreaseValuePerLv * BaseSkill.SkillLevel));
				tempData.factors.Add(factor);
			}

			tempData.iconName = statusInfo[0].BuffIcon;
			if(statusInfo[0].BuffEffect != string.Empty)
			{
				tempData.vbType = (BuffVisual)Enum.Parse(typeof(BuffVisual), statusInfo[0].BuffEffect);
			}

			buffData.Add(tempData);
		}

		public override void ResetPassiveActive ()
		{
			isPassiveActive = false;
		}

		public override void OnMessage (DGWMessage temp)
		{
			switch(temp.type)
			{
				case DGWMessage.MsgType.TurnDecrease:
					if(!Owner.IsDead && !isSkillUsed)
					{
						currentTurnCount++;
						// With turnCount 3, the third TurnDecrease received while the owner is
						// alive triggers the check.
						if(currentTurnCount >= turnCount)
						{
							isSkillUsed = true;
							if(DGWGameSimulation.Range(0f, 1f) < coolRate)
							{
								BuffData[] force = buffData.ToArray();
								
								if(force != null && force.Length > 0)
								{
									List<DGWCharacter> tempTarget = DGWNewSkillTargetSelector.Instance.GetTarget(buffTarget, Owner);

									// buffData holds a single entry, so this adds force[0] once,
									// to the first character returned for buffTarget.
									for(int i = 0 ; i < force.Length ; ++i)
									{
										tempTarget[i].BuffSystem.Add(force[0]);
									}
								}
								List<DGWCharacter> targetList = DGWNewSkillTargetSelector.Instance.GetTarget(coolTarget, Owner);
								for(int i = 0 ; i < targetList.Count ; ++i)
								{
									for(int j = 0 ; j < targetList[i].ActiveSkill.Length ; ++j)
									{
										// Cooldowns are zeroed on every active skill of each
										// selected ally, including the owner if the selector
										// returns it.
										targetList[i].ActiveSkill[j].CurrentCoolTime = 0f;
									}
								}
							}
						}
					}
					break;
				default:
					break;
			}
		}
	}
}
