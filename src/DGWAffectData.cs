/*
 * Holds the outcome of one combat effect: who acted, who was hit, the action kind, and the flags
 * and numbers the effect produced. Numeric results start at -1 and the death states start at
 * NotDead until filled in. RealVictim picks the tanker over Victim when IsSacrifice is set.
 * PrintInfo builds a text summary for three action kinds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWAffectData
	{
		public enum DeathMethod
		{
			NotDead = 0,
			WithNormalAttackDamage,
			WithDOT,
			WithReflectDamage,
		}
		/// <summary>
		/// Invalid is 0, so a record made with the parameterless constructor keeps Action as
		/// Invalid until it is assigned.
		/// </summary>
		public enum Type
		{
			Invalid = 0,
			Damaging,
			Healing,
			BuffActive,
			BuffInActive,
			PositionChange,
			PositionScarecrow,
			ApplyZoneCondition,
			DisposeZoneCondition,
			AddGoldCount,
			SetGoldCount,
			SetItemCount,
			ResChar,
			SyncHP,
			RemoveFairy,
			TurnFinishedHealing,
			TurnFinishedDamaging,

		}

		public DGWSkillAffectData Parent;
		public DGWCharacter Shooter; 	//	行動した側
		public DGWCharacter Victim;		//	影響受けた側
		public Type Action;
		public bool IsConfusion; 		//	混乱のバフ効果内容
		public bool CannotAttack;		//	攻撃できないバフ効果内容
		public bool IsSkillResistant;	//	妖精技に対する抵抗発動フラグ
		public int IntVal;
		public float FloatVal;
		public bool IsSacrifice = false;
		/// <summary>
		/// tanker is read only through RealVictim, and only while IsSacrifice is true.
		/// </summary>
		public DGWCharacter tanker;
		public bool IsCritical = false;
		public bool IsEvasion = false;
		public bool IsPerfectEvade = false;
		public bool IsPerfectGuard = false;
		public bool IsShooterPerfectGuard = false;
		
		public bool IsReflect = false;
		public bool IsElemental = false;
		public bool IsAbsorb = false;
		public bool IsCounterAttack = false;
		public bool IsDot = false;
		
		/// <summary>
		/// Unlike 0, the -1 start value can be told apart from a real zero result.
		/// </summary>
		public int DamageValue = -1;
		
		public int ReflectValue = -1;
		
		public int AbsorbValue = -1;
		
		public int AutoHealValue = -1;
		
		public int PassiveHealValue = -1;		//	リジェネの回復量
		
		public int CounterAttackDamage = -1;
		
		public int DOTDamageValue = -1;
		/// <summary>
		/// DOTTypeList starts null, unlike DropList, which starts as an empty list, so readers must
		/// check DOTTypeList for null.
		/// </summary>
		public List<DGWCharacter.DOTType> DOTTypeList = null;

		/// <summary>
		/// These are set explicitly, but NotDead is 0, which is also the enum default.
		/// </summary>
		public DeathMethod ShooterDeath = DeathMethod.NotDead;
		public DeathMethod VictimDeath = DeathMethod.NotDead;

		public bool IsShooter;
		
		public int ShooterMaxHPValueByReflect = -1;
		
		public int ShooterCurrentHPValueByReflect = -1;
		
		public int ShooterMaxHPValueByAbsorb = -1;
		
		public int ShooterCurrentHPValueByAbsorb = -1;
		
		public int ShooterMaxHPValueByAutoHeal = -1;
		
		public int ShooterCurrentHPValueByAutoHeal = -1;
		
		public int ShooterMaxHPValueByDOT = -1;
		
		public int ShooterCurrentHPValueByDOT = -1;

		public int VictimMaxHPValueByDOT = -1;
		
		public int VictimCurrentHPValueByDOT = -1;
		
		public int VictimMaxHPValueByDamage = -1;
		
		public int VictimCurrentHPValueByDamage = -1;
		
		public int GoldAmount = -1;
		public int ItemAmount = -1;
		public int FairyCharID = -1;
		public List<DGWGameRewardManager.Item> DropList = new List<DGWGameRewardManager.Item>();
		public int FairyPieceDropCount = -1;

		public int HealValue = -1;
		
		public bool IsBuffFailed;
		
		public string BuffName = string.Empty;

		public int goingPosition = -1;
		
		public string ZoneConditionName;
		
		public int startedTime = -1;

		/// <summary>
		/// Leaves Shooter and Victim null and Action Invalid.
		/// </summary>
		public DGWAffectData() {}

		public DGWAffectData(DGWCharacter shooter, DGWCharacter victim, Type action)
		{
			this.Shooter = shooter;
			this.Victim = victim;
			this.Action = action;
		}

		/// <summary>
		/// For example, with IsSacrifice true this returns tanker even if Victim is set; with it
		/// false it returns Victim.
		/// </summary>
		public DGWCharacter RealVictim
		{
			get { return this.IsSacrifice?this.tanker:this.Victim; }
		}

		public void PrintInfo()
		{
			string strPrint = string.Empty;
			// Action kinds other than these three leave the string empty. Damaging and Healing
			// read Side from both Shooter and Victim, so both must be non-null; PositionChange
			// reads only Shooter.
			switch(Action)
			{
			case Type.Damaging:
				// Any side value other than ENEMY_SIDE is labelled Ally.
				if(Shooter.Side == MELNERIOTeamBase.ENEMY_SIDE)
				{
					strPrint += "Enemy";
				}
				else
				{
					strPrint += "Ally";
				}
				strPrint += " attacks ";

				if(Victim.Side == MELNERIOTeamBase.ENEMY_SIDE)
				{
					strPrint += "Enemy";
				}
				else
				{
					strPrint += "Ally";
				}

				strPrint += " Damage=";
				// This prints -1 if no damage value was assigned.
				strPrint += DamageValue.ToString();

				if(ShooterDeath != DeathMethod.NotDead)
				{
					strPrint += " Shooter Dead";
				}
				if(VictimDeath != DeathMethod.NotDead)
				{
					strPrint += " Target Dead";
				}
				break;
			case Type.Healing:
				if(Shooter.Side == MELNERIOTeamBase.ENEMY_SIDE)
				{
					strPrint += "Enemy";
				}
				else
				{
					strPrint += "Ally";
				}
				strPrint += " heals ";
				
				if(Victim.Side == MELNERIOTeamBase.ENEMY_SIDE)
				{
					strPrint += "Enemy";
				}
				else
				{
					strPrint += "Ally";
				}
				
				strPrint += " HealVal=";
				strPrint += HealValue.ToString();
				break;
			case Type.PositionChange:
				if(Shooter.Side == MELNERIOTeamBase.ENEMY_SIDE)
				{
					strPrint += "Enemy";
				}
				else
				{
					strPrint += "Ally";
				}
				strPrint += " changePosition ";
				// The two appended pieces together give two spaces before "to idx=".
				strPrint += " to idx=";
				strPrint += goingPosition.ToString();
				break;
			}
		}

		/// <summary>
		/// Groups an HP change with the resulting maximum and current HP.
		/// </summary>
		public class PassiveResultInfo
		{
			public int deltaHP;
			public int MaxHP;
			public int CurrHP;
		}
	}
}
