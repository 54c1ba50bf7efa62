/*
 * A support passive whose buff is rebuilt each time a factor is queried rather than stored.
 * ResetPassiveActive marks the skill active when the owner is alive and the target selector
 * returns anyone for the target type read from the skill table. GetPassiveFactor rebuilds a buff
 * from the effect rows and returns its factor for the requested type only when the querying
 * character is among those targets.
 */
using System;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWNewSkill_NormalBuff : DGWNewSkill
	{
		DGWNewSkillTargetSelector.TARGET_TYPE target = DGWNewSkillTargetSelector.TARGET_TYPE.NONETARGET;

		public DGWNewSkill_NormalBuff(){}
	
		public override void Initialize (BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
		{
			base.Initialize (skillData, owner, idx, skillID);

			target = (DGWNewSkillTargetSelector.TARGET_TYPE)skillData.TargetInfoType;
		}

		public override void ResetPassiveActive ()
		{
			if(!Owner.IsDead)
			{
				List<DGWCharacter> targetList = DGWNewSkillTargetSelector.Instance.GetTarget(target, Owner);
				if(targetList != null && targetList.Count > 0)
				{
					isPassiveActive = true;
				}
				else
				{
					isPassiveActive = false;
				}
			}
			else
			{
				isPassiveActive = false;
			}
			
		}

		/// <summary>
		/// 보조스킬은 고정 버프이기에 해당 턴의 시작마다 버프팩터가 갱신된다.
		/// </summary>
		public override float GetPassiveFactor (BuffData.Factor.Type type, DGWEtcInfo etcInfo, DGWCharacter owner)
		{
			if(Owner.IsDead)
			{
				return 0f;
			}

			List<DGWCharacter> targetList = DGWNewSkillTargetSelector.Instance.GetTarget(target, Owner);
			if(targetList == null) 
			{
				return 0f;
			}

			List<BaseData.skill_effect_table> statuInfo = new List<BaseData.skill_effect_table>();
			statuInfo = GetSkillStatusInfo(BaseSkill);
			
			// The check uses the owner parameter, the character asking for the factor, not the
			// skill's Owner, so any targeted character that asks receives the value.
			if(targetList.Contains(owner))
			{
				List<BuffData> data = new List<BuffData>();
				BuffData tempData = new BuffData();
				tempData.name = statuInfo[0].key.ToString();
				tempData.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
				tempData.lastingCondition.value = statuInfo[0].TotalDuration;
				if(statuInfo[0].ActionType != string.Empty && statuInfo[0].ActionType == "Debuff")
				{
					tempData.gob = BuffData.GoodOrBad.BAD;
				}

				for(int i = 0 ; i < statuInfo.Count ; ++i)
				{
					BuffData.Factor tempFactor = new BuffData.Factor();
					tempFactor.type = (BuffData.Factor.Type)Enum.Parse(typeof(BuffData.Factor.Type), statuInfo[i].SkillFunction);
					// Same level scaling as the other passives: base value plus the per-level
					// increase times the skill level.
					tempFactor.value = Convert.ToSingle(statuInfo[i].BasicRateValue + (statuInfo[i].IncreaseValuePerLv * BaseSkill.SkillLevel));

					tempData.factors.Add(tempFactor);
				}
				
				tempData.iconName = statuInfo[0].BuffIcon;
				if(!String.IsNullOrEmpty(statuInfo[0].BuffEffect))
				{
					tempData.vbType = (BuffVisual)Enum.Parse(typeof(BuffVisual), statuInfo[0].BuffEffect);
				}

				data.Add(tempData);

				float factor = Util.GetFactor(data.ToArray(), type, etcInfo);

				// Only a positive factor marks the skill active; a zero or negative result falls
				// through and returns 0.
				if(factor > 0f)
				{
					SetPassiveActive(true);
					return factor;
				}
			}

			return 0f;
		}
	}
}
