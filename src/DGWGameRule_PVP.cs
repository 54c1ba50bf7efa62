/*
 * Runs a single arena battle against another player's deck. SetEnemyInfo must be called before
 * InitPVP, since CreateEnemy and EnemyTeamCustomSetting both read _enemyInfo. InitPVP then builds
 * the enemy and player teams, resets the round and sets the turn limit. PrepareForFirstBattle
 * resets cooldowns, places the teams and sends the start. Enemy deaths count item drops, and the
 * final gold step adds a constant and a percentage bonus.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class DGWGameRule_PVP : DGWGameRule
	{
		protected const int PVP_ROUND = 0;

		public const int ARENA_TURN = 30;
		
		private UserGameInfo _enemyInfo;
		
		public UserGameInfo EnemyInfo
		{
			get { return _enemyInfo; }
		}
		
		public void SetEnemyInfo( OtherUserInfo.BriefInfo otherPlayerBriefInfo, OtherUserInfo.Base otherPlayerBaseInfo )
		{
			_enemyInfo = new UserGameInfo();
			_enemyInfo._charDeck = otherPlayerBriefInfo.CharDeck;
			_enemyInfo._faceCharID = otherPlayerBaseInfo.FaceCharID;
			_enemyInfo._nick = otherPlayerBaseInfo.Nick;
			_enemyInfo._lv = otherPlayerBaseInfo.Lv;
			_enemyInfo._teamEffectID = otherPlayerBriefInfo.TeamEffectID;
		}
		
		public DGWGameRule_PVP()
		{
		}
		
		public void InitPVP()
		{
			Init();
			
			_gameType = GameType.PVP;
			
			CreateEnemy();
			CreatePlayer();
			
			PauseTime();
			
			ResetRound();
			
			// Assigned after ResetRound, so whatever ResetRound leaves in RemainingTurns is
			// replaced by the 30-turn limit.
			RemainingTurns = ARENA_TURN;
			
			ResumeTime();
		}
		
		public void PrepareForFirstBattle()
		{
			PlayerTeam.ResetToGlobalCoolTime();
			EnemyTeam.ResetToGlobalCoolTime();
			
			SetLeftAndRightTeam(EnemyTeam, _playerTeam);
			
			SendBattleStart();
		}

		protected void CreateEnemy()
		{
			Dictionary<int, SelfInfo.Character> enemyCharacters = new Dictionary<int, SelfInfo.Character>();
			
			for( int i = 0; i < 6; i++ )
			{
				// Empty (null) slots are left out, so enemy characters keep their deck slot
				// positions 0 to 5.
				SelfInfo.Character character =_enemyInfo._charDeck.GetCharacter(i);
				
				if(character != null)
				{
					enemyCharacters[i] = character;
				}
			}
			CreateEnemyTeam(enemyCharacters);
		}

		protected override void EnemyTeamCustomSetting (MELNERIOTeam enemyTeam)
		{
			enemyTeam.TeamEffectID = _enemyInfo._teamEffectID;
		}
		
		public override void OnUnitDeath(DGWAffectData affectData)
		{
			// Only a dying, non-resurrected enemy whose base character region is not INVALID
			// counts; if both shooter and victim qualify, the victim is used.
			DGWCharacter deathUnit = null;
			bool isShooter = false;
			// 적군이 죽을때만 드랍처리 한다.
			if(affectData.Shooter.Side == MELNERIOTeamBase.ENEMY_SIDE
			   && affectData.ShooterDeath != DGWAffectData.DeathMethod.NotDead 
			   && affectData.Shooter.BaseDataCharacter.Region != BaseData.Character.EREGION.INVALID
			   && affectData.Shooter.IsResurrectionCharacter == false)
			{
				deathUnit = affectData.Shooter;
				isShooter = true;
			}
			if(affectData.Victim.Side == MELNERIOTeamBase.ENEMY_SIDE
			   && affectData.VictimDeath != DGWAffectData.DeathMethod.NotDead 
			   && affectData.Victim.BaseDataCharacter.Region != BaseData.Character.EREGION.INVALID
			   && affectData.Victim.IsResurrectionCharacter == false)
			{

				deathUnit = affectData.Victim;
				isShooter = false;
			}
			
			if(deathUnit != null)
			{
				// 적처치 시 드랍
				affectData.IsShooter = isShooter;

				if( deathUnit.OrigIdx != -1 ) // 적 유닛이면..
				{
 
					// 몬스터가 떨군 아이템
					affectData.DropList = DGWGameRule.Instance.RewardManager.GetItemDropByRoundAndMobIdx(0, deathUnit.OrigIdx);
					
					for(int i = 0; i < affectData.DropList.Count; ++i)
					{
						ItemCount++; // 아이템갯수(룰)로 갱신
					}
					
					affectData.ItemAmount = ItemCount;
				}
			}
		}
		
		public override void CalculateAllRoundItemToGold()
		{
			int totalBonusItemToGoldCount = GoldCount;
			int goldConst = 0;
			float goldPercent = 0f;
			RewardManager.GetGoldConstantAndPercent(out goldConst, out goldPercent);

			totalBonusItemToGoldCount += goldConst; // 추가 골드 (render 쪽에서 쓰임)
			// The constant is added before the percentage, so the bonus also applies to it: 1000
			// gold, a constant of 200 and 0.1 give 1200 + 120 = 1320.
			int calcualtedGold = totalBonusItemToGoldCount + (int)(totalBonusItemToGoldCount * goldPercent);
			
			GoldCount = calcualtedGold;
			
			// 메세지 유아이 갱신용
			DGWAffectData affectData = new DGWAffectData();
			affectData.Action = DGWAffectData.Type.SetGoldCount;
			affectData.IntVal = GoldCount;
			
			DGWGameSimulation.Instance.PublishSingleAffectDataToDelegate(affectData);
		}
		
		public override float GetAdminFactor (BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			return 0f;
		}

	}
}
