/*
 * Holds a friend's deck and turns it into a team that a battle can call in once. SetFriendInfo
 * must run before Initialize, which otherwise logs a warning and builds nothing; Initialize builds
 * the team and checks the battle items for an extra friend turn. CallFriendDeck hands out the
 * friend's turn count on its first call only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	public class DGWFriendHandler
	{
		protected const int FRIEND_DECK_REMAINING_TURN = 2;
		
		private MELNERIOTeam		_friendTeam;
		
		private UserGameInfo _friendInfo = new UserGameInfo();
		
		private bool	_usedFriendDeck;
		private int		_remainingTurn;
		private int		_friendTurn;
		public	int		_extraFriendDeckTurn;
		
		private bool	_isSettingFriendInfo;
		
		public DGWFriendHandler(){}
		
		public MELNERIOTeam FriendTeam { get{return _friendTeam;} }
		
		public bool UsedFriendDeck
		{
			get
			{
				return _usedFriendDeck;
			}
		}
		
		public UserGameInfo FriendInfo
		{
			get{return _friendInfo;}
		}
		
		
		public void Initialize(SelfInfo.BattleItemList battleItem)
		{
			if( !_isSettingFriendInfo )
			{
				Debug.LogWarning( "DGWFriendHandler : Friend Setting is not complete" );
				return;
			}
			
			CreateFriendTeam();
			
			FriendTurnItemCheck(battleItem);
		}
		
		
		void FriendTurnItemCheck( SelfInfo.BattleItemList battleItem )
		{
			int id = battleItem.GetID( SelfInfo.BattleItemList.TYPE.FIXED_FRIENDTURN_ID );
			if( id == -1 )
				return;
			
			// Any item ID other than -1 grants one extra turn, so CallFriendDeck returns 3 instead
			// of 2.
			_extraFriendDeckTurn = 1;
		}
		
		void CreateFriendTeam()
		{
			// Without a deck no team is built and FriendTeam stays null.
			if( _friendInfo._charDeck == null )
				return;
			
			MELNERIOTeam yTeam = new MELNERIOTeam();
			yTeam.Side = 0;
			yTeam.TeamEffectID = _friendInfo._teamEffectID;
			// Empty slots stay empty; the DGWCharacter made for such a slot is simply dropped.
			for( int i = 0; i < 6; ++i )
			{		
				SelfInfo.Character hInfo = _friendInfo._charDeck.GetCharacter( i );
							
				DGWCharacter	dCharacter = new DGWCharacter();
				if(hInfo != null)
				{
					dCharacter.Initialize(hInfo, false, 0);
					yTeam.AddCharacterToTeam(dCharacter, i);
				}
			}
			
			_friendTeam = yTeam;
			
			_friendTeam.SaveOriginalDeckInfo();			
			_friendTeam.InitializeFirstCoolTime();
		}
		
		
		public int CallFriendDeck( int remainingTurn )
		{
			// Second and later calls return 0 and leave the stored turn counts unchanged.
			if( _usedFriendDeck )
				return 0;
			
			_usedFriendDeck = true;
			
			_friendTurn = FRIEND_DECK_REMAINING_TURN + _extraFriendDeckTurn;
			
			_remainingTurn = remainingTurn;
			
			return _friendTurn;
		}
		
		public int GetRemainingTurn()
		{
			return _remainingTurn;
		}


		public void SetFriendInfo( SelfInfo.CharDeck deck, int faceCharID, string nick, int lv, List<int> teamEffectID )
		{
			_friendInfo.SetUserInfo( deck, null, faceCharID, nick, lv, teamEffectID );
			
			_isSettingFriendInfo = true;
		}
	}
}
