/*
 * Runs a one-round boss dungeon with the guild battle deck, where boss HP is kept at maximum and
 * the damage it takes is summed instead. Enemy rounds are loaded from the sandbag boss table the
 * same way as in the honor rule. Each boss gets BossCharacterChangeHP as its HP change handler, so
 * TotalBossDamage grows with every positive change. Each turn decrease replaces every living
 * enemy's buffs with one long buff taken from a table keyed by dungeon and remaining turns. It
 * then runs the optional callback set through SetBossTurnBuffAction.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWGameRule_SandbagBoss : DGWGameRule
	{
		private BuffData _adminBuff;
		private bool _buffCalculated;

		private int _loadTableDataRound;

		private Dictionary<int, SelfInfo.Character> _loadTableDataCharacters = new Dictionary<int, SelfInfo.Character>();
		private Dictionary<int, float> _loadTableDataCharacterSizes = new Dictionary<int, float>();
		private Dictionary<int, bool> _loadTableDataIsBoss = new Dictionary<int, bool>();

		public Dictionary<int, List<int>> _bossData = new Dictionary<int, List<int>>();


		/// <summary>
		/// Sum of the positive HP deltas reported for bosses, exposed through TotalBossDamage;
		/// nothing here resets it.
		/// </summary>
		private int _totalBossDamage = 0;


		/// <summary>
		/// Optional; it runs at the end of each DecreaseTurnAction that finds table data and is
		/// skipped while null.
		/// </summary>
		private System.Action _bossTurnBuffAction;

		public DGWGameRule_SandbagBoss()
		{
		}
		
		public int TotalBossDamage
		{
			get{return _totalBossDamage;}
		}
		
		public void InitGame()
		{
			// Called ahead of Init so the deck name is already set when Init and CreatePlayer run.
			SetUsedDeckName(SelfInfo.DeckName.GuildBattle);

			Init();
			
			_maxRound = 1;
			_gameType = GameType.SandbagBoss;
			
			_totalRound = Singleton<BaseData>.Instance.GetPvERoundCount(SelectedDungeonKey.ActID, SelectedDungeonKey.DungeonID, SelectedDungeonKey.Difficulty);
			
			CreateMonsters();
			CreatePlayer();
			
			PauseTime();
			
			ResetRound();
			ResumeTime();
		}

		protected void CreateMonsters()
		{
			_loadTableDataRound = 0;
			while( _loadTableDataRound < _totalRound )
			{
				LoadTableData();
				CreateEnemyTeam(_loadTableDataCharacters);
				_loadTableDataRound++;
			}
		}
		
		private void LoadTableData()
		{
			BaseData.SandbagBossRound tableRoundData = Singleton<BaseData>.Instance.GetSandbagBossRound(SelectedDungeonKey, _loadTableDataRound);
			
			_loadTableDataCharacters.Clear();
			_loadTableDataCharacterSizes.Clear();
			_loadTableDataIsBoss.Clear();
			
			for( int i = 0; i < 6; i++ )
			{
				SelfInfo.Character characterInfo = tableRoundData.Character[i];
				
				if( characterInfo.ID == -1 )
					continue;
				
				_loadTableDataCharacters[i] = characterInfo;
				_loadTableDataCharacterSizes[i] = tableRoundData.CharacterSize[i];
				_loadTableDataIsBoss[i] = tableRoundData.BossCharacter[i] == 1 ? true : false;
				
			}
		}

		protected override void EnemyTeamCustomSetting (MELNERIOTeam enemyTeam)
		{
			enemyTeam.enemyTeamRound = _loadTableDataRound;
			
			DGWCharacter enemyCharacter = null;
			int loadTableDataIdx = 0;
			foreach( KeyValuePair<int, SelfInfo.Character> charInfo in _loadTableDataCharacters )
			{
				loadTableDataIdx = (int)charInfo.Key;
				
				enemyCharacter = enemyTeam.Deck[loadTableDataIdx];
				enemyCharacter.SetBoss(_loadTableDataIsBoss[loadTableDataIdx]);
				enemyCharacter.SetCharacterSizeMultiplier(_loadTableDataCharacterSizes[loadTableDataIdx]);

				if( enemyCharacter.IsBoss )
				{
					if(_bossData.ContainsKey(_loadTableDataRound) == false)
					{
						_bossData.Add(_loadTableDataRound, new List<int>());
					}
					_bossData[_loadTableDataRound].Add(enemyCharacter.Idx);
					
					// Only bosses are hooked, so damage to other enemies is not added to the
					// total.
					enemyCharacter.SetChangeHPEvent(BossCharacterChangeHP);
				}
			}
		}

		public override void OnUnitDeath (DGWAffectData affectData)
		{
		}
		
		public override float GetAdminFactor (BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			if( _buffCalculated == false )
			{
				_buffCalculated = true;
				
				// 공식 : 해당하는 스텟의 Burf Type을 기억해놔서 생성한다.
				string strAdminleEvent = "FV=";// att : 0 def : 1 mhp : 2 ca : 3 ct : 4 et : 5 
				Dictionary<int, int> buffStat_Battle = SelfInfo.Instance.AdminEvents.GetBattleBuffStat(SelectedDungeonKey);
				
				if( buffStat_Battle.Count <= 0 )
				{
					return 0f;
				}
				
				int value;
				int count = 0;
				foreach(KeyValuePair<int, int> e in buffStat_Battle)
				{
					value = System.Convert.ToInt32(e.Value);
					switch((int)e.Key)
					{
					case 0 :
						strAdminleEvent += "ATT:" + (float)value/100;break;
					case 1 :
						strAdminleEvent += "DEF:" + (float)value/100;break;
					case 2 :
						strAdminleEvent += "MHP:" + (float)value/100;break;
					case 3 :
						strAdminleEvent += "CA:" + (float)value/100;break;
					case 4 :
						strAdminleEvent += "CT:" + (float)value/100;break;
					case 5 :
						strAdminleEvent += "ET:" + (float)value/100;break;
					case 6 :
						strAdminleEvent += "ACC:" + (float)value/100;break;
					case 7 :
						strAdminleEvent += "CR:" + (float)value/100;break;
						
					}
					
					count++;
					if(count < buffStat_Battle.Count)
					{
						strAdminleEvent += "&";
					}
				}
				
				_adminBuff = BuffData.CreatedBuffNuffBasedOnString(strAdminleEvent);
			}
			
			if(_adminBuff == null)
			{
				return 0f;
			}
			else
			{
				return Util.GetSingleBuffFactor(_adminBuff, type, etcInfo);
			}
		}

		public override void CalculateRoundRewardGold()
		{
		}
		
		public override void CalculateAllRoundItemToGold()
		{
		}
		
		private void BossCharacterChangeHP(int deltaHP)
		{
			// Zero or negative deltas are ignored: deltas of 300, -50 and 120 give a total of 420.
			if( deltaHP > 0 )
			{
				_totalBossDamage += deltaHP;
			}
		}
		
		protected override void SetHP (DGWCharacter character, DGWCharacter attacker, int hp)
		{
			// The base call runs first with the requested HP; a boss is then immediately set back
			// to its MaxHP.
			base.SetHP (character, attacker, hp);
			
			// 보스는 무조건 최대
			if( character.IsBoss )
			{
				base.SetHP(character, attacker, character.MaxHP);
			}
		}
		
		protected override void DecreaseTurnAction()
		{
			BaseData.SandbagBossDungeonStatIncreaseTableData bossDungeonStatData = Singleton<BaseData>.Instance.GetSandbagBossDungeonStatIncraseData(SelectedDungeonKey.ToString(), RemainingTurns);
			
			// With no table row for this dungeon and turn count, no buff changes and the callback
			// does not run.
			if( bossDungeonStatData == null )
				return;
			
			BuffData buff = new BuffData();
			buff.lastingCondition.type = BuffData.LastingCondition.Type.TURN;
			// A 999-turn duration; the next turn that finds a table row removes it anyway through
			// RemoveAllBuff.
			buff.lastingCondition.value = 999;
			
			BuffData[] decreasingBuffs = null;
			decreasingBuffs = bossDungeonStatData.LastingData;
			
			for( int i = 0; i < decreasingBuffs.Length; ++i )
			{
				// All factors of the row's LastingData buffs are merged into this one buff, and
				// the same instance is given to every living enemy.
				buff.AddFactors(decreasingBuffs[i]);
			}
			
			DGWCharacter[] eTeam = EnemyTeam.Deck;
			DGWCharacter deck = null;
			for(int i = 0; i < eTeam.Length; i++)
			{
				deck = eTeam[i];
				if(deck == null)
					continue;
				if(deck.IsDead)
					continue;
				
				// Removing all buffs first, including any others the enemy had, means only the
				// newest row's buff remains and rows do not stack.
				deck.BaseBuffSystem.RemoveAllBuff();
				deck.BaseBuffSystem.Add(buff);
				
				DGWGameRule_Visual.Instance.GetVisualChar( deck ).VBuffManager.AddVisibleBuff( buff.vbType );
			}
			
			if( _bossTurnBuffAction != null )
			{
				_bossTurnBuffAction();
			}
		}
		
		public void SetBossTurnBuffAction(System.Action action)
		{
			// Replaces any earlier action; passing null stops the callback.
			_bossTurnBuffAction = action;
		}
	}
}
