/*
 * A passive skill that, when its owner lands a normal attack on a living target, may apply one
 * prebuilt debuff to that target. Initialize builds the debuff once from the skill's effect rows,
 * with one factor per row. OnMessage reuses that same instance on each successful roll, adding it
 * to the victim's buff system and to its visual buff manager.
 */
using System;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWNewSkill_NormalAttackDebuff : DGWNewSkill
	{
		List<BuffData> buffData;
		BuffData tempData;
		List<BaseData.skill_effect_table> BaseSkillInfoList;

		public DGWNewSkill_NormalAttackDebuff(){}

		public override void Initialize (BaseData.skill_table skillData, DGWCharacter owner, int idx, int skillID)
		{
			base.Initialize (skillData, owner, idx, skillID);

			BaseSkillInfoList = GetSkillStatusInfo(BaseSkill);
			buffData = new List<BuffData>();
			tempData = new BuffData();
			// Name, duration, icon and visual come from the first effect row only, so the row list
			// must not be empty.
			tempData.name = BaseSkillInfoList[0].key.ToString();
			tempData.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
			tempData.lastingCondition.value = BaseSkillInfoList[0].TotalDuration;
			tempData.gob = BuffData.GoodOrBad.BAD;		
			
			for(int i = 0 ; i < BaseSkillInfoList.Count ; ++i)
			{
				BuffData.Factor factor = new BuffData.Factor();
				factor.type = (BuffData.Factor.Type)Enum.Parse(typeof(BuffData.Factor.Type), BaseSkillInfoList[i].SkillFunction);
				// Factor value grows linearly with level: for example base 0.1, increase 0.02 and
				// level 5 give 0.1 + 0.1 = 0.2.
				factor.value = Convert.ToSingle(BaseSkillInfoList[i].BasicRateValue + (BaseSkillInfoList[i].IncreaseValuePerLv * BaseSkill.SkillLevel));

				tempData.factors.Add(factor);
			}
			
			tempData.iconName = BaseSkillInfoList[0].BuffIcon;
			if (!String.IsNullOrEmpty(BaseSkillInfoList[0].BuffEffect))
			{
				tempData.vbType = (BuffVisual)Enum.Parse(typeof(BuffVisual), BaseSkillInfoList[0].BuffEffect);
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
				case DGWMessage.MsgType.NormalAttack:
					if((temp.Shooter == Owner) && (temp.Victim != null) && (!temp.Victim.IsDead))
					{
						// 보스에게는 CannotNormalAtk, CannotSkill, MorphIntoAnimal, Stun, Frozen, Confusion, CannotMove 스킬 효과가 걸리지 않는다.
						if(temp.Victim.IsBoss)
						{
							// Matched by substring on the first row's function name only; the
							// other rows are not checked.
							if(BaseSkillInfoList[0].SkillFunction.Contains("CantNormalAtk") || BaseSkillInfoList[0].SkillFunction.Contains("CantSkill") || 
							   BaseSkillInfoList[0].SkillFunction.Contains("MorphIntoAnimal") || BaseSkillInfoList[0].SkillFunction.Contains("Stun") ||
							   BaseSkillInfoList[0].SkillFunction.Contains("Frozen") || BaseSkillInfoList[0].SkillFunction.Contains("Confusion") || BaseSkillInfoList[0].SkillFunction.Contains("CannotMove"))
							{
								return;
							}
						}

						// AccRate is compared against a roll in 0..1, so a rate of 0.3 applies the
						// debuff about three times in ten.
						if(DGWGameSimulation.Range(0f, 1f) < BaseSkillInfoList[0].AccRate)
						{
							SetPassiveActive(true);

							BuffData[] force = buffData.ToArray();

							if(force != null && force.Length > 0)
							{
								temp.Victim.BuffSystem.Add(force[0]);
                                DGWGameRule_Visual.Instance.GetVisualChar(temp.Victim).VBuffManager.AddVisibleBuff(force[0].vbType);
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
