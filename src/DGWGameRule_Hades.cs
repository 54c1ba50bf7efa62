/*
 * Runs a three-round dungeon whose enemy rounds come from the Hades dungeon table. InitGame reads
 * the round count for the selected dungeon. CreateMonsters then loads each round's six table slots
 * into a shared dictionary and builds an enemy team from it, one round at a time. During battle,
 * each enemy death adds gold and counts dropped items, and GetAdminFactor turns the account's
 * admin battle buff stats into one buff built on first use. The gold methods total round rewards
 * and apply a final percentage bonus, each publishing the new gold count.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWGameRule_Hades : DGWGameRule
	{
		private BuffData _adminBuff;
		private bool _buffCalculated;
		
		private int _loadTableDataRound;
		/// <summary>
		/// Reused for every round: LoadTableData clears and refills it, so it only holds the round
		/// named by _loadTableDataRound.
		/// </summary>
		private Dictionary<int, SelfInfo.Character> _loadTableDataCharacters = new Dictionary<int, SelfInfo.Character>();
		
		public DGWGameRule_Hades()
		{
		}
		
		public void InitGame()
		{
			Init();
			
			_maxRound = 3;
			_gameType = GameType.Hades;
			
			// Enemy teams for all of these rounds are built next, before the player team and
			// before ResetRound.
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
			BaseData.HadesDungeon tableRoundData = Singleton<BaseData>.Instance.GetHadesDungeon(SelectedDungeonKey, _loadTableDataRound);
			
			_loadTableDataCharacters.Clear();
			
			for( int i = 0; i < 6; i++ )
			{
				SelfInfo.Character characterInfo = tableRoundData.Character[i];
				
				if( characterInfo.ID == -1 )
					continue;
				
				_loadTableDataCharacters[i] = characterInfo;
			}
		}

		protected override void EnemyTeamCustomSetting (MELNERIOTeam enemyTeam)
		{
		}

		public override void OnUnitDeath(DGWAffectData affectData)
		{
			DGWCharacter deathUnit = null;
			bool isShooter = false;
			// 적군이 죽을때만 드랍처리 한다.
			if(affectData.Shooter.Side == MELNERIOTeamBase.ENEMY_SIDE && affectData.ShooterDeath != DGWAffectData.DeathMethod.NotDead && affectData.Shooter.IsResurrectionCharacter == false)
			{
				deathUnit = affectData.Shooter;
				isShooter = true;
			}
			// The victim is checked after the shooter, so if both are dying enemies the victim is
			// the one rewarded and IsShooter ends up false.
			if(affectData.Victim.Side == MELNERIOTeamBase.ENEMY_SIDE && affectData.VictimDeath != DGWAffectData.DeathMethod.NotDead && affectData.Victim.IsResurrectionCharacter == false)
			{
				deathUnit = affectData.Victim;
				isShooter = false;
			}
			
			if(deathUnit != null)
			{
				affectData.IsShooter = isShooter;
				BaseData.BaseRound currentRoundData =  Singleton<BaseData>.Instance.GetBasePvERound(SelectedDungeonKey, CurrentRound);
				
				// A unit with OrigIdx -1 gets no reward; otherwise OrigIdx indexes the round's
				// character slots.
				if(deathUnit.OrigIdx != -1)
				{
					// 몬스터 루트를 찾는다.
					SelfInfo.Character deathMonsterInfo = currentRoundData.Character[deathUnit.OrigIdx];
					if(deathMonsterInfo.ID != -1 )
					{
						int goldVal = Singleton<BaseData>.Instance.GetRewardGoldPerOppChar(deathMonsterInfo.ID, deathMonsterInfo.Lv, currentRoundData.GoldRewardMultiplier);
						// 몬스터가 떨군 골드
						GoldCount += (int)goldVal;
						// GoldAmount receives the running total for the battle, not the gold from
						// this one kill.
						affectData.GoldAmount = GoldCount;
					}
					// 몬스터가 떨군 아이템
					affectData.DropList = DGWGameRule.Instance.RewardManager.GetItemDropByRoundAndMobIdx(CurrentRound, deathUnit.OrigIdx);
					// ItemCount rises by one per drop entry, so three drops raise it by three.
					for(int i = 0; i < affectData.DropList.Count; ++i)
					{
						ItemCount++;
					}
					
					affectData.ItemAmount = ItemCount;
				}
			}
		}

		public override float GetAdminFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			// The buff is built once. The flag is set first, so when there are no buff stats, this
			// call and every later one return 0 through the null _adminBuff.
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
					// Each value is a percentage: key 0 with value 15 and key 2 with value 5 build
					// FV=ATT:0.15&MHP:0.05, with entries joined by & in the dictionary's
					// enumeration order.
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
			List< DGWGameRewardManager.Item > rewardGold = RewardManager.GetDesignatedTypeOfItemsOnRound(CurrentRound, BaseData.PvEDungeon.EREWARD.GOLD);
			
			float goldFromReward = 0;
			foreach(DGWGameRewardManager.Item goldItem in rewardGold)
			{
				// Amounts are summed as a float and truncated once: 120.5 and 30 add 150 gold.
				goldFromReward += goldItem.Amount;
			}
			
			GoldCount += (int)goldFromReward;
			
			// 메세지 유아이 갱신용
			DGWAffectData affectData = new DGWAffectData();
			affectData.Action = DGWAffectData.Type.SetGoldCount;
			affectData.IntVal = GoldCount;
			
			DGWGameSimulation.Instance.PublishSingleAffectDataToDelegate(affectData);
		}
		
		public override void CalculateAllRoundItemToGold()
		{
			int totalBonusItemToGoldCount = GoldCount;
			int goldConst = 0;
			float goldPercent = 0f;
			RewardManager.GetGoldConstantAndPercent(out goldConst, out goldPercent);
			
			// Only the percentage is applied to the gold already earned: 1000 gold at 0.25 becomes
			// 1000 + 250 = 1250, with the bonus part truncated.
			int calcualtedGold = totalBonusItemToGoldCount + (int)(totalBonusItemToGoldCount * goldPercent);
			
			GoldCount = calcualtedGold;
			
			// 메세지 유아이 갱신용
			DGWAffectData affectData = new DGWAffectData();
			affectData.Action = DGWAffectData.Type.SetGoldCount;
			affectData.IntVal = GoldCount;
			
			DGWGameSimulation.Instance.PublishSingleAffectDataToDelegate(affectData);
		}
	}
}
