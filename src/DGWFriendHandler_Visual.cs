/*
 * Plays the on-screen half of swapping the player's deck for a friend's deck mid-battle, and of
 * swapping back. Init stores the rule objects, decides whether the friend button shows and builds
 * the friend team's visuals. ChangeToFriendDeckVisual and RecallPlayersDeckVisual are coroutines
 * that clear skill presets, warp the outgoing deck away, move both teams to stage slots and warp
 * the incoming living characters in one at a time. They then call ChangeDeckEnd with a
 * ChangeDeckFlag so the rule visual makes the logical swap. Init must run before either coroutine,
 * since both read the fields it sets.
 */
using UnityEngine;
using System.Collections;

namespace MELNERIO
{
	public class DGWFriendHandler_Visual{

		/// <summary>
		/// Passed to ChangeDeckEnd as an int and cast back there to choose between switching to the
		/// friend deck and recalling the player's deck; kNone makes ChangeDeckEnd do nothing.
		/// </summary>
		public enum ChangeDeckFlag{
			kNone = 0,
			kChangeDeckToFriend = 1,
			kRecallPlayerDeck = 2,
		}

		private DGWVisualTeam _friendTeamVisual;
		private DGWGameRule _gameRule;
		private DGWGameRule_Visual _gameRuleVisual;
		private DGWFriendHandler _friendHandler;
		private int _maxRound;

		/// <summary>
		/// Thirty frames converted to seconds by Util.FrameToTime; this one instance is reused for
		/// every pause between swap steps.
		/// </summary>
		protected WaitForSeconds WaitForSeconds_30 = new WaitForSeconds(Util.FrameToTime(30));

		protected MELNERIOTeam FriendDeckTeam
		{
			get{ return _friendHandler.FriendTeam; }
		}
		protected int FriendFaceCharacterID
		{
			get{ return _friendHandler.FriendInfo._faceCharID; }
		}


		public void Init(DGWGameRule gameRule, DGWGameRule_Visual gameRuleVisual, DGWFriendHandler friendHandler, int maxRound)
		{
			_gameRule = gameRule;
			_gameRuleVisual = gameRuleVisual;
			_friendHandler = friendHandler;
			_maxRound = maxRound;

			// The button shows only when act 0, dungeon 0 on easy is cleared and a friend team
			// exists.
			if(Util.DidClearDungeon(0,0,BaseData.PvEDungeon.EDIFFICULTY.EASY) && _friendHandler.FriendTeam != null){
				_gameRuleVisual.InGameUI.SetFriendBtnVisual(true);
			}else{
				_gameRuleVisual.InGameUI.SetFriendBtnVisual(false);
			}

			// If there is no friend team, this call hides the button again and builds nothing.
			CreateFriendTeamVisual();
		}

		private void CreateFriendTeamVisual()
		{
			if(FriendDeckTeam == null){
				_gameRuleVisual.InGameUI.SetFriendBtnVisual(false);
				return;
			}

			_friendTeamVisual = new DGWVisualTeam();
			_friendTeamVisual.Init(FriendDeckTeam, _gameRuleVisual);
			// Clearing the friend team's preset skills now notifies the rule visual's
			// OnPreselectSkillClear.
			FriendDeckTeam.ClearPresettedSkillDelegate = new OnPreselectSkillClear(_gameRuleVisual.OnPreselectSkillClear);

			_gameRuleVisual.InGameUI.SetFriendBtnFace( FriendFaceCharacterID );

			// The friend team waits at slot 10 until called, and a recall sends it back to the
			// same slot.
			PosCalculator.Instance.SetAllyPos( _friendTeamVisual, 10 );
		}

		private void InitForChangeDeck(DGWVisualChar[] visualCharacterArray)
		{
			// Presets on the right team are cleared before the decks change; IsGameEnd compares
			// RightTeam with the friend team, so this is the ally side.
			_gameRule.RightTeam.ClearPresettedSkill();

			_gameRuleVisual.InGameUI.SetCharacterSkillPresetUIVisible				( false );
			_gameRuleVisual.InGameUI.OnCharDeselect									(  );
			_gameRuleVisual.InGameUI.SetCharacterVisual								( visualCharacterArray, true );
		}

		/// <summary>
		/// Warps every non-null character of the first array back, then fully deactivates every
		/// non-null character of the second array, so the incoming deck stays hidden until its
		/// warp-in.
		/// </summary>
		private void DeckSwapDirection(DGWVisualChar[] warpBackCharacterArray, DGWVisualChar[] totalActiveFalseCharacterArray)
		{
			DGWVisualChar visualCharacterValue = null;
			for( int i = 0; i < warpBackCharacterArray.Length; i ++ )
			{
				visualCharacterValue = warpBackCharacterArray[i];
				if( visualCharacterValue != null )
				{
					visualCharacterValue.WarpBack();
				}
			}

			visualCharacterValue = null;
			for( int i = 0; i < totalActiveFalseCharacterArray.Length; i ++ )
			{
				visualCharacterValue = totalActiveFalseCharacterArray[i];
				if( visualCharacterValue != null )
				{
					visualCharacterValue.SetTotalActive( false );
				}
			}
		}
		
		public IEnumerator ChangeToFriendDeckVisual()
		{
			InitForChangeDeck( _friendTeamVisual.Deck );

			Util.PlayAudio( "Audio_Global", "FriendAppearingSnd", 1f );
			Util.PlayAudio( "Audio_Global", "FriendCallingHorn", 1f );

			yield return WaitForSeconds_30;

			DeckSwapDirection( _gameRuleVisual.PlayerTeamVisual.Deck, _friendTeamVisual.Deck );
			PosCalculator.Instance.SetAllyPos( _gameRuleVisual.PlayerTeamVisual, 10 );

			// Slot is CurrentRound + maxRound - TotalRound; with maxRound 5, TotalRound 3 and
			// CurrentRound 1 that gives 3. This matches the MaxRound - TotalRound offset the
			// camera starts at.
			PosCalculator.Instance.SetAllyPos( _friendTeamVisual, ( _gameRule.CurrentRound + _maxRound - _gameRule.TotalRound ) );

			yield return WaitForSeconds_30;

			// Yielding the started coroutine waits until the last character has warped in.
			yield return PanelBattle.Instance.StartCoroutine( PlaySequencedTeamWarpIn( _friendTeamVisual ) );

			yield return WaitForSeconds_30;

			_gameRuleVisual.ChangeDeckEnd( (int)ChangeDeckFlag.kChangeDeckToFriend );
		}

		public IEnumerator RecallPlayersDeckVisual()
		{
			InitForChangeDeck( _gameRuleVisual.PlayerTeamVisual.Deck );
			// The reverse of the friend swap: the friend deck warps back and the player's deck is
			// hidden, ready to warp in.
			DeckSwapDirection( _friendTeamVisual.Deck, _gameRuleVisual.PlayerTeamVisual.Deck );
			
			PosCalculator.Instance.SetAllyPos( _gameRuleVisual.PlayerTeamVisual,( _gameRule.CurrentRound + _maxRound - _gameRule.TotalRound ) );

			yield return WaitForSeconds_30;

			// The friend team moves back to slot 10 only after its warp-back has had 30 frames.
			PosCalculator.Instance.SetAllyPos( _friendTeamVisual, 10 );
			yield return PanelBattle.Instance.StartCoroutine( PlaySequencedTeamWarpIn( _gameRuleVisual.PlayerTeamVisual ) );

			yield return WaitForSeconds_30;

			_gameRuleVisual.ChangeDeckEnd( (int)ChangeDeckFlag.kRecallPlayerDeck );
		}

		/// <summary>
		/// Non-null, living characters are collected first, then each is activated and warped in
		/// 0.1 s apart, so four living characters take about 0.4 s. Dead ones stay inactive.
		/// </summary>
		public IEnumerator PlaySequencedTeamWarpIn(DGWVisualTeam teamValue)
		{
			System.Collections.Generic.List<DGWVisualChar> charToWarpIn = new System.Collections.Generic.List<DGWVisualChar>();
			for(int i = 0; i < teamValue.Deck.Length; i ++)
			{
				if(teamValue.Deck[i] == null)
					continue;

				if(teamValue.Deck[i].orig.IsDead)
					continue;

				charToWarpIn.Add( teamValue.Deck[i] );
				
			}

			for(int i = 0; i < charToWarpIn.Count; i ++)
			{
				charToWarpIn[i].SetTotalActive( true );
				charToWarpIn[i].WarpIn();
				yield return new WaitForSeconds( 0.1f );
			}
		}
	}
}
