/*
 * Runs a five-round dungeon built from the honor round table, where each enemy slot also carries a
 * size multiplier and a boss flag. InitGame reads the dungeon's round count, and CreateMonsters
 * walks the rounds. Before each CreateEnemyTeam call, LoadTableData fills three parallel
 * dictionaries keyed by slot. EnemyTeamCustomSetting reads those dictionaries and the current
 * round to flag bosses, set sizes and record boss indices per round in _bossData. Unit deaths and
 * gold rewards do nothing here, and the admin battle buff is built the same way as in the Hades
 * rule.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWGameRule_Honor : DGWGameRule
	{
		private BuffData _adminBuff;
		private bool _buffCalculated;
		
		private int _loadTableDataRound;
		
		private Dictionary<int, SelfInfo.Character> _loadTableDataCharacters = new Dictionary<int, SelfInfo.Character>();
		private Dictionary<int, float> _loadTableDataCharacterSizes = new Dictionary<int, float>();
		private Dictionary<int, bool> _loadTableDataIsBoss = new Dictionary<int, bool>();
		
		/// <summary>
		/// Maps a round number to the Idx values of that round's boss characters; rounds without a
		/// boss have no key.
		/// </summary>
		public Dictionary<int, List<int>> _bossData = new Dictionary<int, List<int>>();
		
		public DGWGameRule_Honor()
		{
		}
		
		public void InitGame()
		{
			Init();
			
			_maxRound = 5;
			_gameType = GameType.Honor;
			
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
			BaseData.HonorRound tableRoundData = Singleton<BaseData>.Instance.GetHonorRound(SelectedDungeonKey, _loadTableDataRound);
			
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
				// Only a table value of exactly 1 marks a boss; any other value, including 2,
				// counts as not a boss.
				_loadTableDataIsBoss[i] = tableRoundData.BossCharacter[i] == 1 ? true : false;
				
			}
		}

		protected override void EnemyTeamCustomSetting (MELNERIOTeam enemyTeam)
		{
			// Gives correct results only while the load fields still describe the round being
			// built. It uses _loadTableDataRound and indexes enemyTeam.Deck by each loaded slot
			// key, and that slot must hold a character.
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
					// The round's list is created on its first boss, so two bosses in round 2 put
					// both of their Idx values into _bossData[2].
					if(_bossData.ContainsKey(_loadTableDataRound) == false)
					{
						_bossData.Add(_loadTableDataRound, new List<int>());
					}
					_bossData[_loadTableDataRound].Add(enemyCharacter.Idx);
				}
			}
		}

		public override void OnUnitDeath (DGWAffectData affectData)
		{
		}

		public override float GetAdminFactor (BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{

			// Same lazy build as in the Hades rule: the admin stats are parsed once, after which
			// an empty result keeps returning 0.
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

		public override void CalculateRoundRewardGold ()
		{
		}

		public override void CalculateAllRoundItemToGold ()
		{
		}
	}
}
