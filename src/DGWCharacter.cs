/*
 * Builds one battle character from player data and base tables, then tracks its HP, death,
 * damage-over-time effects, skills and buff factors during a fight. Initialize must run first: it
 * assigns the unique ID, creates both buff systems and all skills, and sums equipment stats.
 * Joining a team then sets the team and slot that stat scaling, tactics and team buffs read. Stat
 * properties are recomputed on every read from the base tables, genii and reinforcement factors,
 * equipment sums and the GetFactor buff total. Battle messages reach OnMessage, which forwards
 * them to the skills and ticks round- or action-timed DOTs, while per-turn DOTs are drained by
 * CalculateOnCharActiveDOT.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MELNERIO
{
	public class DGWCharacter : DGWMsgListener
	{
		/// <summary>
		/// Shared by every character and only ever incremented here, so each Initialize call takes
		/// the next value.
		/// </summary>
		public static int uniqueIDCounter = 0;
		public int ID;
		/// <summary>
		/// One damage or heal-over-time entry. RemainingTurn starts at TotalTurn, drops by one each
		/// time the entry is applied, and the entry is removed when it reaches 0.
		/// </summary>
		public class DOT 
		{
			public bool IsHeal = false;
			public int  DotAmount = 0;
			public int TotalTurn = 0;
			public int RemainingTurn = 0;
			public DGWCharacter.DOTType Type 	 = DOTType.Invalid;
			public DGWCharacter.DOTMethod Method = DOTMethod.OnCharActiveTurn;
			public string IconName = string.Empty;
		}
		 
		public enum DOTType
		{
			Invalid = -1,
			None		 = 0,
				
			Mezer_FIRE		= 1,
			Mezer_WATER		= 2,
			Mezer_TREE		= 3,
			Mezer_LIGHT		= 4,
			Mezer_DARKNESS	= 5,
			Max_Mezer		= 6,
				
			FireAttack		= 7,
			Poison			= 8,
			Bleed			= 9,
			Heal			= 10,
			Fire			= 11,
			DeathAura		= 12,
			Poison_1400		= 13,
			
			MAX
		}
 
		public enum DOTMethod
		{
			Invalid,
			OnCharActiveTurn,  // 해당 캐릭터가 행동할때,
			OnGlobalTurn,	   // 전체가 하나의 라운드일때,
			OnActionTurn,	   // 모두가 한턴씩 행동할때 (행동 라운드),
		}
		
		
		public enum KillMethod 
		{
			NormalDmg,
			SkillDmg,
			DotDmg,
		}

		private SelfInfo.Character _selfInfoCharacter;
		private BaseData.Character _baseDataCharacter;
		private MELNERIOTeam _currentTeam = null;
		public int Idx = 0;
		private int _masterAbilityValue = 0;
		private bool _isBoss = false;
		
		private float _characterSizeMultiplier = 1.0f;

		private Action<int> _changeHPEvent = null;
		private int _currentHP = 0;
		private bool _isResurrectionCharacter = false;
		/// <summary>
		/// Starts true and is cleared only by Initialize or Ressurection, so an uninitialized
		/// character ignores messages and DOT ticks.
		/// </summary>
		private bool _isDead = true;

		private int _currentSpeed = 0;
		private DGWNewSkill _normalSkill;
		private DGWNewSkill[] _activeSkill;
		private DGWNewSkill[] _passiveSkill;

		/// <summary>
		/// Holds DOTs of every method together; each processing path filters by Method and removes
		/// its own expired entries.
		/// </summary>
		private List<DOT> _totalDotList = new List<DOT>();
		private DGWBuffSystem _buffSystem;
		private DGWBuffSystem _baseBuffSystem;

		#region 장비에서 오는 수치 합산 변수
		/// <summary>
		/// These sums stay zero until CalcEquipInfo runs at the end of Initialize.
		/// </summary>
		private int _equipmentAttackStat 			= 0;
		private int _equipmentDefenseStat 			= 0;
		private int _equipmentHpStat 				= 0;
		private int _equipmentCounterAttackStat 	= 0;
		private int _equipmentCriticalTriggerStat 	= 0;
		private int _equipmentEvasionTriggerStat 	= 0;
		private int _equipmentAccuracyStat 			= 0;
		private int _equipmentCriticalRangeStat 	= 0;
		private int _equipmentSkillAccuracyStat 	= 0;
		private int _equipmentSkillResistStat 		= 0;
		#endregion

		public SelfInfo.Character SelfInfoCharacter { get { return _selfInfoCharacter; } }
		public BaseData.Character BaseDataCharacter { get { return _baseDataCharacter; } }
		
		public MELNERIOTeam CurrentTeam { get { return _currentTeam; } }
		
		/// <summary>
		/// 팀 배열상에서의 순서
		/// </summary>
		public int OrigIdx
		{
			// Finds this character in the team's copiedDeck by reference and returns -1 when it is
			// absent. A team must already be assigned.
			get
			{
				for(int i = 0; i < _currentTeam.copiedDeck.Length; i++)
				{
					if(_currentTeam.copiedDeck[i]==this)
						return i;
				}
				return -1;
			}
		}
		
		/// <summary>
		/// 현재 팀의 타입. 몬스터는 짝수, 캐릭터는 홀수이다.
		/// </summary>
		public int Side 		{ get { return _currentTeam.Side; } }
		public int NSide 		{ get { return _currentTeam.NSide; } }
		
		public int MasterAbilityValue {get {return _masterAbilityValue;} }
		public bool IsBoss { get { return _isBoss; } }
		
		public float CharacterSizeMultiplier { get { return _characterSizeMultiplier; } }
		/// <summary>
		/// For example, an ImageSize of 2.0 with a multiplier of 1.5 gives 3.0.
		/// </summary>
		public float CharacterSize { get { return _baseDataCharacter.ImageSize * CharacterSizeMultiplier; } }
		
		public void SetChangeHPEvent(Action<int> action) { _changeHPEvent = action; }
		public int CurrentHP { get { return _currentHP; } }
		public bool IsResurrectionCharacter { get { return _isResurrectionCharacter; } }
		public bool IsDead { get { return _isDead; } }
			
		public int CurrentSpeed { get { return _currentSpeed; } }
		public DGWNewSkill NormalSkill { get { return _normalSkill; } }
		public DGWNewSkill[] ActiveSkill { get { return _activeSkill; } }
		public DGWNewSkill[] PassiveSkill { get { return _passiveSkill; } }
		
		public DGWBuffSystem BuffSystem { get { return _buffSystem; } }
		public DGWBuffSystem BaseBuffSystem	 { get { return _baseBuffSystem; } }
		public int[] SkillTurnRestrict { get; private set; }
		
		/// <summary>
		/// ATT, DEF and HP start from 1.0 because their getters multiply by the result; every other
		/// stat starts from 0 because its getter adds the result. With no team, or on side 0, that
		/// base is returned unchanged. Otherwise the listed game types add a table value keyed by
		/// the enemy team's round and this character's deck position: with a table value of 0.25,
		/// ATT becomes 1.25 and CA becomes 0.25.
		/// </summary>
		private float GetStatControl(BaseData.Character.ESTAT statType)
		{
			float controlPoint = 0.0f;
			// 공격력, 방어력, 체력만 포인트 넣어준다.
			if(statType == BaseData.Character.ESTAT.ATT ||
				statType == BaseData.Character.ESTAT.DEF ||
				statType == BaseData.Character.ESTAT.HP)
			{
				controlPoint = 1.0f;
			}
			
			if(_currentTeam == null)
				return controlPoint;

			if(_currentTeam.Side == 0)
				return controlPoint;
			
			switch(DGWGameRule.Instance.gameType)
			{
			case DGWGameRule.GameType.Adventure:
			case DGWGameRule.GameType.Daily:
			case DGWGameRule.GameType.Honor:
			case DGWGameRule.GameType.Hades:
			case DGWGameRule.GameType.Equip:
				controlPoint +=
					Singleton<BaseData>.Instance.GetStatControl(statType,
					_currentTeam.enemyTeamRound, OrigIdx);
				break;
			}
			
			return controlPoint;
		}
	
		void CalcEquipInfo() 
		{
			// The three lists are shared by all ten calls, so anything one call records in them is
			// visible to the calls after it, and reordering the calls may change the sums.
			List<int> uniqueEquipOptionList = new List<int>();
			List<float> optionControlValueList = new List<float>();
			List<BaseData.Character.ESTAT> statTypeList= new List<BaseData.Character.ESTAT>();
			
			_equipmentAttackStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.ATT, 		uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentDefenseStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.DEF, 		uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentHpStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.HP, 			uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentCounterAttackStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.CA, 	uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentCriticalTriggerStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.CT, uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentEvasionTriggerStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.ET, 	uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentAccuracyStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.ACC, 	uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentCriticalRangeStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.CR, uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentSkillAccuracyStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.BASE_NUM, uniqueEquipOptionList, statTypeList, optionControlValueList);
			_equipmentSkillResistStat = SelfInfoCharacter.GetEquipStatInGame(BaseData.Character.ESTAT.SKILL_RESIST, uniqueEquipOptionList, statTypeList, optionControlValueList);
		}
		
		public int Speed 
		{ 
			get
			{
				// The float factor is cast to int, which truncates toward zero before it is added.
				return SelfInfoCharacter.Speed + (int)GetFactor(BuffData.Factor.Type.SPD);
			}
		}
		
		public int Attack
		{
			get
			{
				// 공식: 공격력 * 진화스킬 보정값 * (1 + 각성 스킬 보정값) + 공격력
				int result = SelfInfoCharacter.CalculateCharAttr(_baseDataCharacter.Attack);
				float revolutionResult					= (result * Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.ATT));
				float reinforceValue					= Singleton<BaseData>.Instance.GetReinforceStat(SelfInfoCharacter.ReinforceLv, BaseData.Reinforcement.ESTAT.ATTACK);
				// 이제야 계산이 필요한 공격력 합산 (기본공격력 * (1 + 보정값))
				result = Util.RoundToInt(revolutionResult * (1.0f + reinforceValue)) + _equipmentAttackStat;				

				return Util.RoundToInt(result * GetStatControl(BaseData.Character.ESTAT.ATT));
			}
		}
	
		public int Defense
		{
			get
			{
				int result = SelfInfoCharacter.CalculateCharDef(_baseDataCharacter.Defense);
				float revolutionResult					= (result * Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.DEF));
				float reinforceValue					= Singleton<BaseData>.Instance.GetReinforceStat(SelfInfoCharacter.ReinforceLv, BaseData.Reinforcement.ESTAT.DEFENSE);
				result = Util.RoundToInt(revolutionResult * (1.0f + reinforceValue)) + _equipmentDefenseStat;				

				// The static constaValue is added after the stat-control scaling, so it is not
				// multiplied.
				return Util.RoundToInt((result * GetStatControl(BaseData.Character.ESTAT.DEF)) + EnterPrototypeSimulation.constaValue);
			}
		}
	
		public int MaxHP
		{
			get
			{
				int result = SelfInfoCharacter.CalculateCharHp(_baseDataCharacter.MaxHP);
				float revolutionResult					= (result * Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.HP));
				float reinforceValue					= Singleton<BaseData>.Instance.GetReinforceStat(SelfInfoCharacter.ReinforceLv, BaseData.Reinforcement.ESTAT.HP);
				result = Util.RoundToInt(revolutionResult * (1.0f + reinforceValue)) + _equipmentHpStat;				

				int baseOriginalHP = Util.RoundToInt(result * GetStatControl(BaseData.Character.ESTAT.HP));
				
				// The MHP factor scales the already controlled HP, and the product is added on
				// top: a base of 1000 with a factor of 0.2 gives 1000 + 200.
				int	result2 = Util.RoundToInt(baseOriginalHP * GetFactor(BuffData.Factor.Type.MHP));

				return baseOriginalHP + result2;
			}
		}
		
		// 확삭한 체력 비율을 구한다.
		public float CurrentHPRate { get{ return ((float)CurrentHP / (float)MaxHP); } }
	
		public int CounterAttack
		{
			get
			{
				// The base value plus the genii factor is floored at 0 before rounding. Equipment
				// is added after that floor, and the stat control is added, not multiplied. For
				// example, 5 + 2 = 7, plus 3 from equipment is 10, plus a control of 0 on side 0
				// stays 10.
				float result = Singleton<BaseData>.Instance.GetCharacter(SelfInfoCharacter.ID).CounterAttack + Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.CA);
				int origStat =  Util.RoundToInt(Mathf.Max(0, result)) + _equipmentCounterAttackStat;
				
				return Util.RoundToInt(origStat + GetStatControl(BaseData.Character.ESTAT.CA));
			}
		}
		
		public int CriticalTrigger 
		{ 
			get 
			{
				float result = Singleton<BaseData>.Instance.GetCharacter(SelfInfoCharacter.ID).CriticalTrigger + Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.CT);
				int origStat =  Util.RoundToInt(Mathf.Max(0, result)) + _equipmentCriticalTriggerStat;			
				
				return Util.RoundToInt(origStat +  GetStatControl(BaseData.Character.ESTAT.CT));
			} 
		}

		public int EvasionTrigger 
		{ 
			get
			{
				float result = Singleton<BaseData>.Instance.GetCharacter(SelfInfoCharacter.ID).EvasionTrigger + Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.ET);
				int origStat =  Util.RoundToInt(Mathf.Max(0, result)) + _equipmentEvasionTriggerStat;			
				
				return Util.RoundToInt(origStat + GetStatControl(BaseData.Character.ESTAT.ET));
			}
		}
	
		public int Accuracy 
		{ 
			get
			{
				float result = Singleton<BaseData>.Instance.GetCharacter(SelfInfoCharacter.ID).Accuracy + Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.ACC);
				int origStat =  Util.RoundToInt(Mathf.Max(0, result)) + _equipmentAccuracyStat;			
				
				return Util.RoundToInt(origStat + GetStatControl(BaseData.Character.ESTAT.ACC));
			}
		}
	
		public int CriticalRange
		{
			get
			{
				float result = Singleton<BaseData>.Instance.GetCharacter(SelfInfoCharacter.ID).CriticalRange + Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.CR);
				int origStat =  Util.RoundToInt(Mathf.Max(0, result)) + _equipmentCriticalRangeStat;			
				
				return Util.RoundToInt(origStat + GetStatControl(BaseData.Character.ESTAT.CR));
			}
		}
	
		public int SkillAccuracy
		{
			get
			{
				float result = Singleton<BaseData>.Instance.GetCharacter(SelfInfoCharacter.ID).SkillAccuracy + Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.BASE_NUM);
				int origStat =  Util.RoundToInt(Mathf.Max(0, result)) + _equipmentSkillAccuracyStat;			
				
				return Util.RoundToInt(origStat + GetStatControl(BaseData.Character.ESTAT.BASE_NUM));
			}
		}
	
		public int SkillResist
		{
			get
			{
				float result = Singleton<BaseData>.Instance.GetCharacter(SelfInfoCharacter.ID).SkillResist + Singleton<BaseData>.Instance.GetGeniiFactor(SelfInfoCharacter.GeniiID, BaseData.Character.ESTAT.SKILL_RESIST);
				int origStat =  Util.RoundToInt(Mathf.Max(0, result)) + _equipmentSkillResistStat;			
				
				return Util.RoundToInt(origStat + GetStatControl(BaseData.Character.ESTAT.SKILL_RESIST));
			}
		}
		
		public void FillSkillTurnRestrictSet(int[] skillArr)
		{
			// Copies the values into a new array, so later changes to the caller's array do not
			// affect the stored restrictions.
			SkillTurnRestrict = new int[skillArr.Length];
			for(int i=0; i<skillArr.Length; i++)
			{
				SkillTurnRestrict[i] = skillArr[i];
			}	
		}
		
		/// <summary>
		/// DOT: 지속적으로 생기는 피해량에 대해 이야기한다. <br/>
		/// </summary>
		/// <param name="SomeDOTType">DOT 종류</param>
		/// <param name="Method">DOT 발동 시점</param>
		/// <param name="AmountDOTDmg">DOT 피해량</param>
		/// <param name="TotalTurn">총 DOT 지속 턴수</param>
		/// <param name="IsHeal">체력 회복 DOT 여부</param>
		public void AddDOT(DOTType SomeDOTType, DOTMethod Method, int AmountDOTDmg, int TotalTurn, string iconName, bool IsHeal = false)
		{
			// Duplicates are not merged: each call adds a separate entry that is applied on its
			// own. A TotalTurn of 0 or less still applies the amount once, because the entry is
			// removed only after its first decrement.
			DOT SomeDOT = new DOT();
			SomeDOT.Type = SomeDOTType;
			SomeDOT.Method = Method;
			SomeDOT.DotAmount = AmountDOTDmg;
			SomeDOT.TotalTurn = TotalTurn;
			SomeDOT.IsHeal = IsHeal;
			SomeDOT.RemainingTurn = TotalTurn;
			SomeDOT.IconName = iconName;
			
			_totalDotList.Add(SomeDOT);
		}
		
		/// <summary>
		/// 캐릭터가 현재 턴을 소비할때 발생하는 DOT만 처리한다.
		/// </summary>
		public List<DOTType> CalculateOnCharActiveDOT(out int Dmg)
		{
			Dmg = 0;
			if(_totalDotList.Count <= 0)
				return null;
			
			List<DOTType> HealDOTList = new List<DOTType>();
			
			int AllDOT_CalcDamage = 0;
			int i = 0;
			while(i < _totalDotList.Count)
			{
				DOT SomeDOT = _totalDotList[i];
				
				if(SomeDOT.Method != DOTMethod.OnCharActiveTurn || SomeDOT.IsHeal == true)
				{
					i++;
					continue;
				}
				
				AllDOT_CalcDamage += SomeDOT.DotAmount;
				// Despite the list's name, it collects the types of the damage entries applied in
				// this pass.
				HealDOTList.Add(SomeDOT.Type);
				
				SomeDOT.RemainingTurn--;
				
				if(SomeDOT.RemainingTurn <= 0)
				{
					// The index is not advanced after RemoveAt, because the next entry shifts into
					// slot i. For [A with 1 turn, B with 2 turns], A is applied and removed, then
					// B is applied at index 0 and kept with 1 turn.
					_totalDotList.RemoveAt(i);
				}
				else i++;
			}
			
			Dmg = AllDOT_CalcDamage;
			return HealDOTList;
		}
		
		/// <summary>
		/// OnGlobalTurn, OnActionTurn 타입에 대해서만 작동한다.
		/// </summary>
		public void CalculateOnDOT(DGWMessage msg, DOTMethod method)
		{
			if(IsDead)	return;
			if(_totalDotList.Count <= 0)
				return;
			
			// Matching entries are copied into separate sets before any removal, so removing
			// expired entries from _totalDotList cannot disturb the scan.
			List<DOT> HealDOTSet = new List<DOT>();
			List<DOT> DamageDOTSet = new List<DOT>();
			
			for(int i = 0; i < _totalDotList.Count; i++)
			{
				if(_totalDotList[i].Method != method) continue;
				
				if(_totalDotList[i].IsHeal == true) HealDOTSet.Add(_totalDotList[i]);
				else DamageDOTSet.Add(_totalDotList[i]);
			}
			
			#region 힐업트 DOT 처리.
			// Heals are applied before damage, so a heal and a DOT that land together cancel
			// against the HP held before this call. Turns still count down when the heal sum is 0,
			// but then no message is added.
			int AllHealCalc = 0;
			for(int i=0; i < HealDOTSet.Count; i++)
			{
				AllHealCalc += HealDOTSet[i].DotAmount;
				HealDOTSet[i].RemainingTurn--;
				
				if(HealDOTSet[i].RemainingTurn <= 0)
				{
					_totalDotList.Remove(HealDOTSet[i]);
				}
			}
			
			if(AllHealCalc > 0)
			{
				#region GUI의 Animation을 위한 부분
				DGWAffectData DGWData = new DGWAffectData();
				DGWData.Action = DGWAffectData.Type.TurnFinishedHealing;
				DGWData.Victim = this;
				
				int newHP = Mathf.Min(_currentHP + AllHealCalc, MaxHP);
				// The single-argument SetHP does not clamp, so the healed value is capped at
				// MaxHP here.
				SetHP(newHP);
				
				DGWData.HealValue = AllHealCalc;
				DGWData.VictimCurrentHPValueByDamage = _currentHP;
				DGWData.VictimMaxHPValueByDamage = MaxHP;
				msg.turnFinishedAffectData.Add(DGWData);
				#endregion
			}
			#endregion
			
			#region DOT 데미지 처리.
			List<DOTType> TypeList = new List<DOTType>();
			
			int AllDOTCalc = 0;
			for(int i=0; i < DamageDOTSet.Count; i++)
			{
				AllDOTCalc += DamageDOTSet[i].DotAmount;
				DamageDOTSet[i].RemainingTurn--;
				
				TypeList.Add(DamageDOTSet[i].Type);
				
				if(DamageDOTSet[i].RemainingTurn <= 0)
				{
					_totalDotList.Remove(DamageDOTSet[i]);
				}
			}
			
			if(AllDOTCalc > 0)
			{
				DGWAffectData DGWData = new DGWAffectData();
				DGWData.Action = DGWAffectData.Type.TurnFinishedDamaging;
				DGWData.Victim = this;
				DGWData.IsDot = true;
				DGWData.DOTTypeList = TypeList;
				
				// The single-argument SetHP neither clamps nor sets _isDead, so HP can go negative
				// here. The death is recorded only in the message data, and the reported current
				// HP may be below zero.
				int newHP = _currentHP - AllDOTCalc;
				SetHP(newHP);
				
				if(_currentHP <= 0) 
				{
					DGWData.VictimDeath = DGWAffectData.DeathMethod.WithDOT;
				}
				
				DGWData.DOTDamageValue = AllDOTCalc;
				DGWData.VictimCurrentHPValueByDOT = CurrentHP;
				DGWData.VictimMaxHPValueByDOT = MaxHP;
				msg.turnFinishedAffectData.Add(DGWData);
			}
			#endregion
		}
		
		public int TotalDOTCount()
		{
			return _totalDotList.Count;
		}
		
		public List<DOT> GetDOTList()
		{
			// Only the list is new: the DOT objects are shared, so editing an entry from the copy
			// changes this character's DOT.
			return new List<DOT>(_totalDotList);	
		}
		
		public void RemoveDotAll()
		{
			_totalDotList.Clear();
		}
		
		public void InitializeFirstSkillCoolTime()
		{
			for(int i = 0; i < _activeSkill.Length; i++)
			{
				if(_activeSkill[i] == null) continue;
				_activeSkill[i].InitializerFirstCoolTime();
			}
		}
		
		public void ResetToGlobalCoolTime()
		{
			for(int i = 0; i < _activeSkill.Length; i++)
			{
				if(_activeSkill[i] == null) continue;
				_activeSkill[i].ResetToGlobalTime();
			}
		}
		
		public void ResetCoolTime()
		{
			for(int i = 0; i < _activeSkill.Length; i++)
			{
				if(_activeSkill[i] == null) continue;
				_activeSkill[i].ResetCoolTime();
			}
		}
		
		
		public bool HasFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo = null)
		{
			// Multiplier factor types come back from GetFactor with 1.0 added, so for them this is
			// true unless the summed factor is -1 or lower. In AUTO mode it is always false.
			if(GetFactor(type, etcInfo) > 0)
				return true;
			return false;
		}
		
		public float GetFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo = null)
		{
			// In AUTO mode every type returns 0, and multiplier types do not receive the 1.0
			// offset.
			if(PanelBattle.initialGameMode == PanelBattle.GameMode.AUTO)
				return 0;

			if(etcInfo == null)
			{
				// With no context given, one is taken from DGWEtcInfo.GetInstance, marked Invalid
				// and given this character as its shooter.
				etcInfo = DGWEtcInfo.GetInstance();
				etcInfo.type = DGWEtcInfo.Type.Invalid;
				etcInfo.Shooter = this;
			}
			
			float factor = 0.0f;
			
			/// 영속버프
			factor += GetBaseBuffFactor(type, etcInfo);
			
			/// 플레이어 전술에 의한 영향
			factor += GetSEFactor(type, etcInfo);
			
			/// 전술 버프 효과
			factor += GetTEFactor(type, etcInfo);
			
			/// 캐릭터 입장에서의 장비 효과
			factor += SelfInfoCharacter.GetEEFactor(type, etcInfo);

			/// History Item -> Support Item
			factor += SelfInfoCharacter.GetESFactor(type, etcInfo);

			#region 캐릭터 입장에서의 팀의 효과 Factor Effect
			/// 팀버프 효과
			if(_currentTeam != null)
				factor += _currentTeam.GetTEFactor(type, etcInfo);
			
			/// 팀버프 효과
			if(_currentTeam != null)
				factor += _currentTeam.GetLEFactor(type, etcInfo);
			
			/// 카오스 시계탑 영향
			if(_currentTeam != null)
				factor += _currentTeam.GetBIFactor(type, etcInfo);
			#endregion
			
			float percentage = 0;
			
			// Passive factors come from the simulation's GetPassiveFactor with this character as
			// owner, not directly from this class's own GetPassiveFactor.
			percentage = DGWGameSimulation.Instance.GetPassiveFactor(type, etcInfo, this);
			
			factor += percentage;
			
			// The clamps apply only to the sum so far. The admin and zone factors are added
			// afterwards and can push the result past these bounds: an ATT sum of 6.0 is clamped
			// to 5.0 before they are added.
			switch(type)
			{
				case BuffData.Factor.Type.ATT:
					factor = Mathf.Clamp(factor, -0.8f, 5.0f);
					break;
				case BuffData.Factor.Type.DEF:
					factor = Mathf.Clamp(factor, -0.8f, 5.0f);
					break;
				case BuffData.Factor.Type.ACC:
					factor = Mathf.Clamp(factor, -0.7f, 1.0f);
					break;
				case BuffData.Factor.Type.HLSRC:
					factor = Mathf.Clamp(factor, 0.0f, 1.0f);
					break;
			}
			
			
			if(_currentTeam != null && _currentTeam.Side == 0)
				factor += DGWGameRule.Instance.GetAdminFactor(type, etcInfo);
			
			factor += DGWGameRule.Instance._zConditionManager.GetZCFactor(type, etcInfo);
			
			// Multiplier types get 1.0 added, so a summed factor of 0.3 becomes 1.3.
			if(BuffData.Factor.IsMultiplierFactorType(type)) 
			return factor + 1.0f;
			else return factor;
		}
		
		/// <summary>
		/// Sums only skill buffs and the team's BI factor, and skips the AUTO-mode check. A context
		/// created here keeps whatever type it already holds.
		/// </summary>
		public float GetFactorOnlyBuffType(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			if(etcInfo == null)
			{
				etcInfo = DGWEtcInfo.GetInstance();
				etcInfo.Shooter = this;
			}
			
			float factor = 0.0f;
		
			factor += GetSEFactor(type, etcInfo);

			#region 캐릭터 입장에서의 팀의 효과 Factor Effect
			/// 카오스 시계탑 영향
			if(_currentTeam != null)
				factor += _currentTeam.GetBIFactor(type, etcInfo);
			#endregion
			if(BuffData.Factor.IsMultiplierFactorType(type)) return factor + 1.0f;
			else return factor;
		}
		
		public float GetZCFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			float factor = 0.0f;

			if(PanelBattle.initialGameMode == PanelBattle.GameMode.AUTO)
				return 0;
			
			factor += DGWGameRule.Instance._zConditionManager.GetZCFactor(type, etcInfo);
			
			// Holding an IgnoreZoneFactor buff makes this return 0 for every type, with no 1.0
			// offset. This needs _buffSystem, which Initialize creates.
			if(_buffSystem.HasBuff(BuffData.Factor.Type.IgnoreZoneFactor) == true) 
				return 0.0f;
			
			if(BuffData.Factor.IsMultiplierFactorType(type)) return factor + 1.0f;
			else return factor;
		}
		
		/// <summary>
		/// 생성자에 등록돠* 있는 영속버프 효과를 받아낸다.
		/// </summary>
		/// <returns>The base buff factor.</returns>
		/// <param name="type">Type.</param>
		/// <param name="etcInfo">Etc info.</param>
		private float GetBaseBuffFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			// With no base buff system the contribution is 0, so this is safe to call before
			// Initialize.
			if(_baseBuffSystem == null) return 0;
			
			return Util.GetFactor(_baseBuffSystem.BuffList, type, etcInfo);
		}
		
		/// <summary>
		/// 플레이어가 스킬을 사용할때, 해당 스킬은 상테이상 정보를 포함할 수도 있고, 다수의 상태이상 정보를 가지고 있다(단어 헷갈림 ㅠㅠ).
		/// 예를들어, 예시로 스킬을 사용할때, 공격력과 방어력중,, 공격력을 올려주는 정보를 가지고 있는 상태이상으로 가정하자.
		/// 이런 상태이상 스킬을 시전한 경우, 캐릭터는 해당 정보를 가지고 있다.
		/// 해당 정보는 SE에 들어가며, 공격력을 올려주는 펙터값이 들어있다
		/// 몇턴뒤에 해당 스킬의 상태이상 효과는 없어진다.
		/// </summary>
		/// <returns>모든 BuffData의 실제 보정값의 합.</returns>
		private float GetSEFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo = null)
		{
			if(_buffSystem == null) return 0;
			
			return Util.GetFactor(_buffSystem.BuffList, type, etcInfo);
		}
		
		/// <summary>
		/// TacticsLevel: "TE 공격력 증가 UP"과 같은 문구를 자주 봤을것이다. 캐릭터의 Tactic Level은 여기에 의존적이며,
		/// 해당 캐릭터가 Magic Action을 가지고 있다면 결국 GetFactor(MAI를 GetFactor로 가져온다.)를 가지고 오며, Magic Action은
		/// BIFactor에 들어가게 될 것이다.
		/// <br/>
		/// *BIFactor 참조
		/// </summary>
		/// <returns>TE의 보정값.</returns>
		private float GetTEFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			if(_currentTeam == null) return 0;
			
			// TacticsLevel is used as a 1-based level, so level 1 reads Stat[0]. Idx then picks
			// this slot's entry from the tactics buff array.
			int TacticsLevel = _currentTeam.TacticsLevel - 1;
			
			float TEFactor = 0.0f;
			
			// A STANDBY tactic triggers a reset to NORMAL through SelfInfo, and the next check
			// re-reads the team's tactic to decide whether the bonus applies in this same call.
			if(_currentTeam.Tactic == BaseData.SkillTactics.ETYPE.STANDBY)
			{
				SelfInfo.Instance.SetSkillTactics(BaseData.SkillTactics.ETYPE.NORMAL);
			}
			
			if(_currentTeam.Tactic != BaseData.SkillTactics.ETYPE.STANDBY)
			{
				int id = Singleton<BaseData>.Instance.GetSkillTactics(_currentTeam.Tactic).Stat[TacticsLevel];
				
				BuffData[] BuffArr = Singleton<BaseData>.Instance.GetTacticsStat(id).BuffDataArr;
				if(BuffArr[Idx] != null)
					TEFactor += Util.GetSingleBuffFactor(BuffArr[Idx], type, etcInfo);
			}
			
			return TEFactor;
		}
		
		public float GetPassiveFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo, DGWCharacter owner)
		{
			// _passiveSkill has zero or one entry, as built by Initialize, and must not be null.
			float result = 0.0f;
			
			// 엑티브 스킬은 엑티브 스킬대로 해서.
			// 패시브는 패시브대로 추가한다.
			for( int i=0; i<_passiveSkill.Length; i++)
			{
				DGWNewSkill newSkill = _passiveSkill[i];
				result += newSkill.GetPassiveFactor(type, etcInfo, owner);
			}
			return result;
		}
		
		// 다음은 DGWCharacter가 DGWGameSimulation에 명령하듯이 작성하면 됩니다.
		
        public void OnAddedToTeamInGuildRaid(MELNERIOTeam teamObj, int idx)
        {
            _currentTeam = teamObj;
            Idx = idx;
            // The team is assigned first because MaxHP reads the team for stat control and team
            // factors; filling HP before that would use team-less values.
            SetHP(MaxHP);
        }
        
		public void OnAddedToTeam(MELNERIOTeam teamObj, int idx)
		{
			_currentTeam = teamObj;
			Idx = idx;
		}
		
		public void OnRemovedFromTeam()
		{
			
		}
		
		public void Initialize(SelfInfo.Character chr, bool isAlly = false, int masterAbilityValue = 0)
		{
			// Initialize does not set HP, which stays 0 until a later SetHP or
			// OnAddedToTeamInGuildRaid. Calling it again gives the character a new ID and fresh
			// skills and buffs.
			ID = uniqueIDCounter;
			uniqueIDCounter++;
			
			// Both buff systems exist before _currentSpeed = Speed runs, because Speed goes
			// through GetFactor, which reads them.
			this._buffSystem = new DGWBuffSystem();
			this._buffSystem.Init(this);
			
			_baseBuffSystem = new DGWBuffSystem();
			_baseBuffSystem.Init(this);
			
			_selfInfoCharacter = chr;
			_baseDataCharacter = Singleton<BaseData>.Instance.GetCharacter(SelfInfoCharacter.ID);
			
			// This array has the same length as the base skill list. Non-active IDs leave null
			// slots, which is why every loop over it skips nulls. Each skill's Idx is its slot here,
			// as the skill selection reads ActiveSkill[Idx].
			_activeSkill = new DGWNewSkill[_baseDataCharacter.Skill.Length];
			// baseDataCharacter에 기술 정보를 넣어주는 역할
			int ActiveCounter = 0;
			for(int i = 0; i < _baseDataCharacter.Skill.Length; ++i)
			{
				int skillID = _baseDataCharacter.Skill[i];
				if(DGWNewSkillFactory.IsActiveSkill(skillID))
				{
                    // 엑티브 스킬(일반 공격 제외) 만들기
                    _activeSkill[i] = DGWNewSkillFactory.CreateSkill(skillID, this, i);
				}
			}
			
			int PassiveCounter = 0;
			// A PassiveSkill of -1 means none, giving an empty array so the loops over passive
			// skills simply do nothing.
			if(_baseDataCharacter.PassiveSkill == -1)
			{
				_passiveSkill = new DGWNewSkill[0];
			}
			else
			{
				_passiveSkill = new DGWNewSkill[1];
				_passiveSkill[0] = DGWNewSkillFactory.CreatePassiveSkill(_baseDataCharacter.PassiveSkill, this, PassiveCounter++);
			}
			
			_isDead = false;
			// Passive skills are built before this line, so the simulation's passive factor lookup
			// through GetFactor can already see them.
			_currentSpeed = Speed;
			
			_normalSkill = DGWNewSkillFactory.CreateNormalSkill(DGWNewSkill.ActionType.NormalAttack, this);
			
			_masterAbilityValue = masterAbilityValue;
			
			CalcEquipInfo();
		}
		
		public void UpdateTime(float deltaTime)
		{
			// Active skills tick before buffs. _buffSystem must exist, so this cannot run before
			// Initialize.
			if(_activeSkill != null)
			{
				for(int i = 0; i < _activeSkill.Length; ++i)
				{
					if(_activeSkill[i] == null) continue;
					_activeSkill[i].UpdateTime(deltaTime);
				}
			}
			
			// 버프 시간은 DGWCharacter 캐릭터에서 받아낸다.
			_buffSystem.UpdateTime(deltaTime);
		}
		
		public void OnMessage(DGWMessage temp)
		{
			if(_isDead) 
			{
				return;
			}

			// Passive skills receive the message before active skills, and both run before any DOT
			// ticks.
			for(int i=0;i<PassiveSkill.Length;i++)
			{
				PassiveSkill[i].OnMessage(temp);
			}
			
			for(int i = 0; i < _activeSkill.Length; ++i)
			{
				if(_activeSkill[i] == null) continue;
				_activeSkill[i].OnMessage(temp);
			}

			// Only round-timed and action-timed DOTs are handled here; OnCharActiveTurn DOTs are
			// processed through CalculateOnCharActiveDOT.
			switch(temp.type)
			{
				case DGWMessage.MsgType.TurnDecrease:
					CalculateOnDOT(temp, DOTMethod.OnGlobalTurn);
					break;
				case DGWMessage.MsgType.ActionEnd:
					CalculateOnDOT(temp, DOTMethod.OnActionTurn);
					break;
			}
		}
		
		/// <summary>
		/// Overwrites the running speed, while AdjustCurrentSpeed shifts it. Neither changes the
		/// computed Speed property.
		/// </summary>
		public void SetSpeed(int speed)
		{
			_currentSpeed = speed;
		}
		
		public void SetBoss(bool isBoss)
		{
			_isBoss = isBoss;
		}
		
		public void SetCharacterSizeMultiplier(float size)
		{
			_characterSizeMultiplier = size;
		} 
		
		public void SetHP(int hp)
		{ 
			// 원래 이렇게 CurrentHP를 수정하면 버그가 발생하는데...
			_currentHP = hp;
		}
		
		// 딜을 체크하기 위해서
		public void SetHP(DGWCharacter shooter, int hp)
		{
			// The amount is taken from the requested HP before clamping, so positive means damage.
			// HP 50 set to -30 reports 80 while HP ends at 0.
			int amount = _currentHP - hp;			
 
		 	_currentHP = hp;
			_currentHP = Util.BoundIn(_currentHP, 0, MaxHP);
			
			// At 0 HP the character is marked dead, its skill buffs are cleared, and the death is
			// reported with the shooter. The HP event fires whether or not the character dies.
			if(_currentHP <= 0) 
			{
				_isDead = true;
				_buffSystem.RemoveAllBuff();
				
				DGWMsgSender.SendDeath(shooter, this, amount);
			}
			
			if(_changeHPEvent != null) _changeHPEvent(amount);
		}
		
		public void Ressurection(float recoverHPRate)
		{
			// The cast truncates: a MaxHP of 1000 at rate 0.5 gives 500. The unclamped SetHP is
			// used, so no death message is sent.
			SetHP((int)(MaxHP * recoverHPRate));
			this._isDead = false;
			this._isResurrectionCharacter = true; 
			
			// 부활할때 부활 캐릭터가 가진 것들을 초기화한다...
			// 버프 시스템
			_buffSystem.RemoveAllBuff();
			
			// 도트 허물기.
			RemoveDotAll();
			
			// 스킬 쿨타임 초기화
			ResetToGlobalCoolTime();
		}
		
		public void AdjustCurrentSpeed(int deltaSpeed)
		{
			_currentSpeed += deltaSpeed;
		}
	}
}
