/*
 * Resolves single combat actions for the battle simulation: normal attacks, heals, damage over
 * time, the front-row attack roll and the skill resistance roll. The attack and heal methods first
 * check the caster's buffs for disabling effects and a null victim, marking CannotAttack and
 * returning early, and otherwise hand the prepared DGWAffectData to DGWGameRule to fill in.
 * IsResistSkill_New combines grade coefficients, accuracy, resistance and buff factors into a
 * landing chance, after asking IgnoreSkillUsed whether the target's immunity factors cancel the
 * skill outright.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MELNERIO;

namespace MELNERIO
{
	public static class DGWEvent
{
	
		/// <summary>
		/// 일반공격 함
		/// </summary>
		/// <param name="caster"></param>
		/// <param name="victim"></param>
		/// <param name="dmgFactor"></param>
		/// <param name="ignoreDefence"></param>
		/// <param name="isCountering"></param>
		/// <returns></returns>
	public static DGWAffectData NormalAttack (DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo, float dmgFactor = 1f, bool ignoreDefence = false, bool isCountering = false)
	{
		DGWAffectData result = new DGWAffectData();
			result.Shooter = caster;
			result.Victim = victim;
			result.Action = DGWAffectData.Type.Damaging;
			
			bool isSkillUsingAttack = false; //스킬을 사용하여 발동되는 공격인지 여부
			
			if (etcInfo.type == DGWEtcInfo.Type.UsingSkill) {
				isSkillUsingAttack = true;
			}
			
			// Attacks triggered by a skill skip this disable check, so a stunned, frozen or
			// morphed caster's skill still goes on to deal its normal-attack damage.
			bool cannotNormalAtkside = false; //일반공격이 불가능한 상태인가?
		
			if (caster.BuffSystem.HasBuff (BuffData.Factor.Type.CantNormalAtk) ||
				caster.BuffSystem.HasBuff (BuffData.Factor.Type.MorphIntoAnimal) || //짐승화여부
				caster.BuffSystem.HasBuff (BuffData.Factor.Type.Stun) || //기절
				caster.BuffSystem.HasBuff (BuffData.Factor.Type.Frozen) //빙결
			) {
			cannotNormalAtkside = true;
		}

		
			//자신이 일반공격이 불가능한 상태인 경우
		if (cannotNormalAtkside && !isSkillUsingAttack) {
				result.CannotAttack = true;
			return result;
		}
		
		if (victim == null) {
				result.CannotAttack = true;
			return result;
		}

			DGWGameRule.Instance.AttackAction (result, caster, victim, etcInfo, dmgFactor, ignoreDefence, isCountering);

			// 스킬사용으로 인한 일반 공격, 타골 유닛 여부 체크
			DGWCharacter target = result.tanker == null ? victim : result.tanker;
			if (!isSkillUsingAttack) {
				DGWMsgSender.SendNormalAttack (caster, target, result.IsCritical, result.DamageValue);
			}
		 
		return result;
	}

		/// <summary>
		/// 일반 회복 함
		/// </summary>
		/// <param name="caster"></param>
		/// <param name="victim"></param>
		/// <param name="multiplierHealFactor"></param>
		/// <returns></returns>
	public static DGWAffectData NormalHeal (DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo, float multiplierHealFactor = 1f)
	{
			DGWAffectData result = new DGWAffectData();
			result.Shooter = caster;
			result.Victim = victim;
			result.Action = DGWAffectData.Type.Healing;
			
			// etcInfo is written to, so when it is the shared object from DGWEtcInfo.GetInstance
			// the caller sees these Shooter and Victim values afterwards.
			etcInfo.Shooter = caster;
			etcInfo.Victim = victim;
			
			// Healing is blocked by CantSkill rather than CantNormalAtk, and unlike NormalAttack
			// there is no exemption for skill use.
			if (
				caster.BuffSystem.HasBuff (BuffData.Factor.Type.CantSkill) ||
				caster.BuffSystem.HasBuff (BuffData.Factor.Type.MorphIntoAnimal) || //짐승화여부		
				caster.BuffSystem.HasBuff (BuffData.Factor.Type.Stun) || //기절
			 caster.BuffSystem.HasBuff (BuffData.Factor.Type.Frozen) //빙결
			) 
			{
				result.CannotAttack = true;
			return result;
		}
		
		if (victim == null) {
				result.CannotAttack = true;
			return result;
		}
		
			DGWGameRule.Instance.HealAction (result, caster, victim, etcInfo, multiplierHealFactor);

		return result;
	}

		/// <summary>
		/// 도트 뎀 처리
		/// </summary>
		/// <param name="caster"></param>
		/// <param name="victim"></param>
		/// <param name="multiplierDotDamageFactor"></param>
		/// <returns></returns>
		public static int DotDamage (DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo, float multiplierDotDamageFactor = 1f)
	{
			// Delegates wholly to DGWGameRule; unlike the attack and heal paths it checks no
			// caster buffs and no null victim here.
			int result = DGWGameRule.Instance.CalcDotDamageValue (caster, victim, etcInfo, multiplierDotDamageFactor);
		return result;
	}

		public static bool IsAttackFront(DGWCharacter caster) {
			int[] data = Singleton<BaseData>.Instance.GetRowSelectionProbDataByAttackType(caster.BaseDataCharacter.AttackType2);

			// The first entry of the row table for the caster's attack type is scaled by ten into
			// a percentage: a value of 7 gives 70, and rolls below 70 mean a front attack.
			int frontProb = data[0] * 10;
			int random = DGWGameSimulation.Range(0, 100); 
		
			if (random < frontProb) return true;
			
			return false;
		}

		/// <summary>
		/// 저항 여부
		/// </summary>
		/// <param name="sourceChar"></param>
		/// <param name="destChar"></param>
		/// <param name="skill"></param>
		/// <returns></returns>
		public static bool IsResistSkill_New(DGWCharacter sourceChar, DGWCharacter destChar, BaseData.skill_table skill)
		{
			bool outCome = false;
			
			bool needValidate = false;
			
			List<BaseData.skill_effect_table> skillInfo = null;
			
			int rand = DGWGameSimulation.Range(0, 100);
			
			float coeffofCharacter = (float)Singleton<BaseData>.Instance.GetHeroGradeCoefficient(sourceChar.BaseDataCharacter.Grade) / (float)Singleton<BaseData>.Instance.GetHeroGradeCoefficient(destChar.BaseDataCharacter.Grade);

			float sourceSkillAccuracy = sourceChar.SkillAccuracy;
			float destSkillResistance = destChar.SkillResist;	
			float skillResistBuff = 0f;
			
			// GetInstance resets and returns one shared DGWEtcInfo, so any earlier holder of that
			// object sees its fields overwritten here.
			DGWEtcInfo info2 = DGWEtcInfo.GetInstance();
			info2.type = DGWEtcInfo.Type.UsingSkill;
			info2.Shooter = sourceChar;
			info2.Victim = destChar;
			
			//skillResist
			info2.SkillID = skill.key;
			// The SKILL_RESIST factor is scaled by 100 into percentage points subtracted from the
			// landing chance.
			skillResistBuff = destChar.GetFactor(BuffData.Factor.Type.SKILL_RESIST, info2) * 100;
			//skillResist
			
			int resistanceProp = System.Math.Min(Util.RoundToInt(100f * (coeffofCharacter * (sourceSkillAccuracy / destSkillResistance))), 100);
			resistanceProp -= (int)(skillResistBuff);
			resistanceProp = Mathf.Clamp (resistanceProp, 0, 100);

			if (skill != null)
			{
				skillInfo = new List<BaseData.skill_effect_table>();
				
				// Only non-zero effect indexes are looked up, so skillInfo holds from zero to five
				// entries in skill order.
				if (0 != skill.SkillIndex_1)
					skillInfo.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(skill.SkillIndex_1));
				
				if (0 != skill.SkillIndex_2)
					skillInfo.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(skill.SkillIndex_2));
				
				if (0 != skill.SkillIndex_3)
					skillInfo.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(skill.SkillIndex_3));

				if (0 != skill.SkillIndex_4)
					skillInfo.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(skill.SkillIndex_4));

				if (0 != skill.SkillIndex_5)
					skillInfo.Add(Singleton<BaseData>.Instance.GetSkill_Effect_table(skill.SkillIndex_5));
			}
			
			// An immunity on the target counts as a resist and returns true before any roll.
			if (IgnoreSkillUsed(info2, destChar, skill, skillInfo)) {
				return true;
			}
			
			// Only the first effect decides whether the roll applies: buff or no-action effects,
			// and fire attacks, are never resisted.
			if (skillInfo[0].ActionType.Contains("Buff") || skillInfo[0].ActionType.Contains("None"))
				needValidate = false;
			else if (skillInfo[0].SkillFunction.Contains("FireAttack")) //만약 불덩이 발사 같은 스킬이라면
				needValidate = false;
			else needValidate = true;
			
			if (needValidate)
			{
				// A roll below the landing chance means the skill lands (false); with 70, rolls of
				// 70 and above are resisted.
				if (rand < resistanceProp) {
					outCome = false;

				} else {
					outCome = true;

				}
				
			}
			else
				outCome = false;

			return outCome;
		}

		/// <summary>
		/// 스킬이 저항력을 무시하는지 여부
		/// </summary>
		/// <param name="info"></param>
		/// <param name="Char"></param>
		/// <param name="baseskill"></param>
		/// <param name="skillInfolist"></param>
		/// <returns></returns>
	private static bool IgnoreSkillUsed (DGWEtcInfo info, DGWCharacter Char, BaseData.skill_table baseskill,  List<BaseData.skill_effect_table> skillInfolist)
	{
		bool isIgnore = false;

		// Each block compares the target's immunity factors against substrings of every effect's
		// SkillFunction; once any match sets isIgnore, later blocks cannot clear it. Boss aura and
		// IgnoreBadAffect cover all the listed control effects, while the Ignore factors below
		// each cover one group, e.g. IgnoreStun covers Stun and Frozen.
		if (Char.GetFactor (BuffData.Factor.Type.BossAura, info) > 0 || Char.GetFactor (BuffData.Factor.Type.IgnoreBadAffect, info) > 0) {
			for(int i=0; i<skillInfolist.Count; i++) {
				if (skillInfolist[i].SkillFunction.Contains ("CantNormalAtk") ||
					skillInfolist[i].SkillFunction.Contains ("CantSkill") ||
					skillInfolist[i].SkillFunction.Contains ("MorphIntoAnimal") ||
					skillInfolist[i].SkillFunction.Contains ("Stun") ||
					skillInfolist[i].SkillFunction.Contains ("Frozen") ||
					skillInfolist[i].SkillFunction.Contains ("Confusion") ||
					skillInfolist[i].SkillFunction.Contains ("CannotMove")) {
					
					isIgnore = true;
                    break;
				}
			}
		}

		if (Char.GetFactor (BuffData.Factor.Type.Ignoreconfusion, info) > 0) {
			for(int i=0; i<skillInfolist.Count; i++) {
				if (skillInfolist[i].SkillFunction.Contains ("Confusion")) {
					isIgnore = true;
					break;
				}
			}
		}
		
		if (Char.GetFactor (BuffData.Factor.Type.Ignoretransition, info) > 0) {
			for(int i=0; i<skillInfolist.Count; i++) {
				if (skillInfolist[i].SkillFunction.Contains ("MorphIntoAnimal")) {
					isIgnore = true;
					break;
				}
			}
		}
		
		if (Char.GetFactor (BuffData.Factor.Type.IgnoreStun, info) > 0) {
			for(int i=0; i<skillInfolist.Count; i++) {
				if (skillInfolist[i].SkillFunction.Contains ("Stun") ||
					skillInfolist[i].SkillFunction.Contains ("Frozen")) {
					isIgnore = true;
					break;
				}
			}
		}
		
		if (Char.GetFactor (BuffData.Factor.Type.IgnoreSilence, info) > 0) {
			for(int i=0; i<skillInfolist.Count; i++) {
				if (skillInfolist[i].SkillFunction.Contains ("CantSkill")) {
					isIgnore = true;
					break;
				}
			}
		}
		
		if (Char.GetFactor (BuffData.Factor.Type.Ignoreimmune, info) > 0) {
			for(int i=0; i<skillInfolist.Count; i++) {
				if (skillInfolist[i].SkillFunction.Contains ("CantNormalAtk") ||
					skillInfolist[i].SkillFunction.Contains ("CantSkill") ||
					skillInfolist[i].SkillFunction.Contains ("MorphIntoAnimal") ||
					skillInfolist[i].SkillFunction.Contains ("Stun") ||
					skillInfolist[i].SkillFunction.Contains ("Frozen") ||
					skillInfolist[i].SkillFunction.Contains ("Confusion") ||
					skillInfolist[i].SkillFunction.Contains ("CannotMove")) {
					
					isIgnore = true;
					break;
				}
			}
		}
		
		if (isIgnore) return true;
		return false;
	}

}

}
