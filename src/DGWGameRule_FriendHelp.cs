/*
 * Sets up a fight between a player team and a monster team built from guard deck 2, with a friend
 * team built from guard deck 1 held back for later. InitFriendHelp builds the teams in a fixed
 * order because each step reads the previous one's result. The monster level is the highest player
 * character level plus 20, and the friend level is that monster level plus 170. The player and
 * monster teams become the active teams and time is paused. ChangeToFriendDeck later replaces only
 * the ally slot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// Friend-helper fight: the player deck opens on the right against a guard-deck monster team on
	/// the left. A friend team is built up front and is swapped in later by ChangeToFriendDeck.
	/// </summary>
	public class DGWGameRule_FriendHelp : DGWGameRule
	{
		private const int MONSTER_DECK=2;
		private const int FRIEND_DECK=1;

		public MELNERIOTeam playerDeckTeam;
		public MELNERIOTeam monsterDeckTeam;
		public MELNERIOTeam friendDeckTeam;

		/// <summary>
		/// CreatePlayer reads slots 0 to 5 from this deck, so it must be assigned before
		/// InitFriendHelp; a slot for which GetCharacter returns null stays empty.
		/// </summary>
		public SelfInfo.CharDeck playerCharDeck;
		public int playerFaceCharID = -1;
		public int playerLv;
		public string playerNick;
		public List<int> playerTeamEffectID = new List<int>();
		public SelfInfo.BattleItemList playerBattleItem;

		public SelfInfo.CharDeck friendCharDeck;
		public int friendFaceCharID = -1;
		public int friendLv;
		public string friendNick;
		public List<int> friendTeamEffectID = new List<int>();


		public int extraFriendDeckTurn;

		/// <summary>
		/// The level given to every monster, kept so CreateFriendTeam can derive the friend level
		/// from it; it is zero until CreateMonsterTeam runs.
		/// </summary>
		private int monsterTeamLev;

		public DGWGameRule_FriendHelp()
		{
		}

		public void InitFriendHelp()
		{
			Init();
			
			// Order matters: CreateMonsterTeam scans playerDeckTeam for its level and
			// CreateFriendTeam reads monsterTeamLev, so swapping these calls would use a null team
			// or a level of zero.
			CreatePlayer();
			CreateMonsterTeam();
			CreateFriendTeam();

			Simulator.ActiveTeam[MELNERIOTeamBase.ENEMY_SIDE] = monsterDeckTeam;
			Simulator.ActiveTeam[MELNERIOTeamBase.ALLY_SIDE] = playerDeckTeam;
			PauseTime();
		}

		public void ChangeToFriendDeck()
		{
			// Only the right side is replaced; the monster team on the left keeps its current
			// state.
			Simulator.ActiveTeam[MELNERIOTeamBase.ALLY_SIDE] = friendDeckTeam;
		}

		private void CreateMonsterTeam()
		{
			MELNERIOTeam monsterTeam = new MELNERIOTeam();  
			monsterTeam.Side = MELNERIOTeamBase.ENEMY_SIDE;

			Dictionary<int, SelfInfo.Character> charDeclrDic = new Dictionary<int, SelfInfo.Character>();
			Dictionary<int, float> charSizeDic = new Dictionary<int, float>();
			Dictionary<int, bool> charBossDic = new Dictionary<int, bool>();

			int maxLv = -1;
			// Finds the highest level among occupied player slots; with no players maxLv stays -1,
			// giving monsters level 19.
			for( int i = 0; i < playerDeckTeam.Deck.Length; i++ )
			{
				DGWCharacter player_character = playerDeckTeam.Deck[i];
				if( player_character != null && player_character.SelfInfoCharacter.Lv > maxLv )
				{
					maxLv = player_character.SelfInfoCharacter.Lv;
				}
			}

			// Example: a best player level of 35 gives monsters level 55, and the friend team
			// later gets 55 + 170 = 225.
			int lev = maxLv + 20; // 넉넉하게
			monsterTeamLev = lev;
			for( int i = 0; i < 6; i++ ) 
			{
				SelfInfo.Character character =Singleton<BaseData>.Instance.GetGuardDeck( MONSTER_DECK ).Character[i];
				// A fresh Character is built from the table entry so that raising Lv below changes
				// only this copy and not the guard deck data it came from.
				character = new SelfInfo.Character(character.ID,character.Lv,character.EXP,character.GeniiID,character.ReinforceLv);
				character.Lv = lev;
				
				// An ID of -1 marks an empty slot: no dictionary entry is made, so the team gets
				// no character at that index.
				if(character.ID == -1) // 몬스터 id가 -1이라면 
				{
					continue;
				}
				else
				{
					charDeclrDic[i] = character;
					charSizeDic[i] = 1f;
					charBossDic[i] = false;
				}
			}

			// Keys are slot indices 0 to 5, so each monster keeps the position it had in the guard
			// deck; every monster here is set as non-boss.
			foreach ( KeyValuePair<int,SelfInfo.Character> kvp in charDeclrDic )
			{
				DGWCharacter newCharacter = new DGWCharacter();
				newCharacter.SetBoss(charBossDic[kvp.Key]);
				newCharacter.Initialize(kvp.Value, false, 0);
				monsterTeam.AddCharacterToTeam(newCharacter, kvp.Key);
			}

			monsterTeam.SaveOriginalDeckInfo();

			monsterDeckTeam = monsterTeam;
		}

		protected void CreatePlayer()
		{
			MELNERIOTeam playerTeam = new MELNERIOTeam();  
			playerTeam.Side = MELNERIOTeamBase.ALLY_SIDE;
			playerTeam.TeamEffectID = playerTeamEffectID;
			
			Dictionary<int, SelfInfo.Character> charDeclrDic = new Dictionary<int, SelfInfo.Character>();
			
			for( int i = 0; i < 6; i++ )
			{
				SelfInfo.Character character =playerCharDeck.GetCharacter(i);
				
				if(character != null)
				{
					charDeclrDic[i] = character;
				}
			}

			foreach ( KeyValuePair<int,SelfInfo.Character> kvp in charDeclrDic )
			{
				DGWCharacter newCharacter = new DGWCharacter();
				newCharacter.Initialize(kvp.Value, false, 0);
				playerTeam.AddCharacterToTeam(newCharacter, kvp.Key);
			}
			
			playerDeckTeam = playerTeam;

			playerDeckTeam.SaveOriginalDeckInfo();
		}


		private void CreateFriendTeam()
		{
			MELNERIOTeam monsterTeam = null;
			monsterTeam = new MELNERIOTeam();
			
			// The friend team sits on the right because it takes the player deck's place there.
			monsterTeam.Side = MELNERIOTeamBase.ALLY_SIDE;

			Dictionary<int, SelfInfo.Character> charDeclrDic = new Dictionary<int, SelfInfo.Character>();
			Dictionary<int, float> charSizeDic = new Dictionary<int, float>();
			Dictionary<int, bool> charBossDic = new Dictionary<int, bool>();
			

			for( int i = 0; i < 6; i++ )
			{
				SelfInfo.Character character =Singleton<BaseData>.Instance.GetGuardDeck( FRIEND_DECK ).Character[i];
				character = new SelfInfo.Character(character.ID,character.Lv,character.EXP,character.GeniiID,character.ReinforceLv);
				character.Lv = monsterTeamLev+170;
				
				if(character.ID == -1) // 몬스터 id가 -1이라면 
				{
					continue;
				}
				else
				{
					charDeclrDic[i] = character;
					charSizeDic[i] = 1f;
					charBossDic[i] = false;
				}
			}

			friendDeckTeam = monsterTeam;

			foreach ( KeyValuePair<int,SelfInfo.Character> kvp in charDeclrDic )
			{
				DGWCharacter newCharacter = new DGWCharacter();
				newCharacter.SetBoss(charBossDic[kvp.Key]);
				newCharacter.Initialize(kvp.Value, false, 0);
				monsterTeam.AddCharacterToTeam(newCharacter, kvp.Key);
			}

			monsterTeam.SaveOriginalDeckInfo();
			
			friendDeckTeam.SaveOriginalDeckInfo();
		}

		public override void CalculateAllRoundItemToGold ()
		{
		}
		
		public override void OnUnitDeath (DGWAffectData affectData)
		{
		}
		
		public override float GetAdminFactor (BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			return 0f;
		}

		protected override void EnemyTeamCustomSetting (MELNERIOTeam enemyTeam)
		{
		}
	}

}
