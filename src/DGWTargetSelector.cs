/*
 * Picks who acts next and whom they hit in a battle simulation of two teams with six slots each.
 * GetCaster chooses the living character with the highest current speed, then shifts current
 * speeds so the others catch up. GetVictim picks a single target slot for a caster, while
 * GetAvailableVictims fills the pre-simulation victim list with every legal target instead. Null
 * and dead slots are skipped throughout, and draws through DGWGameSimulation.Range and
 * Util.Rand100 break ties and choose targets.
 */
using System.Collections.Generic;
namespace MELNERIO
{
public class DGWTargetSelector
{
	/// <summary>
	/// Returns -1 for both indexes when no living character is found, and then changes no speeds.
	/// </summary>
	public static void GetCaster( DGWGameSimulation simulator, out int currTurnTeamIdx, out int currTurnSlotIdx )
	{
		currTurnTeamIdx = -1;
		currTurnSlotIdx = -1;

		int maxSpeed		= -211124;
		int totalSpeed		= 0;

		for( int teamIdx = 0; teamIdx < 2; ++teamIdx )
		{
			for( int slotIdx = 0; slotIdx < 6; ++slotIdx )
			{
				DGWCharacter chrInfo = simulator.GetCharByIdx( teamIdx, slotIdx );
				if( chrInfo == null )
					continue;

				if( chrInfo.IsDead )
					continue;
				// The total sums base Speed, not current speed, over every living character
				// including the caster.
				totalSpeed += chrInfo.Speed;

				int curSpeed = chrInfo.CurrentSpeed;
				// A strictly lower current speed never wins; an equal one replaces the current
				// pick only when DGWGameSimulation.Range(0, 2) returns something other than 0.
				if( maxSpeed > curSpeed )
					continue;
				
				if( maxSpeed == curSpeed && DGWGameSimulation.Range( 0, 2 ) == 0 )
					continue;

				maxSpeed = curSpeed;
				currTurnTeamIdx = teamIdx;
				currTurnSlotIdx = slotIdx;
			}
		}

		if( currTurnTeamIdx == -1 || currTurnSlotIdx == -1 )
			return;

		DGWCharacter caster = simulator.GetCharByIdx( currTurnTeamIdx, currTurnSlotIdx );
		// Only a caster on side 0 updates the in-game UI's corner index.
		if( caster.CurrentTeam.Side == 0 )
		{
			DGWInGameUI.Instance.SetLeftCornerCharIdx( currTurnSlotIdx );
		}

		// Speed bookkeeping after the pick. With living Speeds 10, 20 and 30, totalSpeed is 60:
		// the caster loses 60 and the others that can act gain their own Speed.
		for( int teamIdx = 0; teamIdx < 2; ++teamIdx )
		{			
			for( int slotIdx = 0; slotIdx < 6; ++slotIdx )
			{
				DGWCharacter chrInfo = simulator.GetCharByIdx( teamIdx, slotIdx );
				if( chrInfo == null )
					continue;			
				
				if( chrInfo.IsDead )
					continue;

				if( currTurnTeamIdx == teamIdx && currTurnSlotIdx == slotIdx )
				{
					chrInfo.AdjustCurrentSpeed( -totalSpeed );
				}
				else if( !chrInfo.BuffSystem.HasBuff( BuffData.Factor.Type.CantNormalAtk )
					  && !chrInfo.BuffSystem.HasBuff( BuffData.Factor.Type.MorphIntoAnimal )
					  && !chrInfo.BuffSystem.HasBuff( BuffData.Factor.Type.Stun )
					  && !chrInfo.BuffSystem.HasBuff( BuffData.Factor.Type.Frozen ) )
				{
					// Characters under any of the four blocking buffs gain nothing this turn, so
					// they fall behind in the next pick.
					chrInfo.AdjustCurrentSpeed( chrInfo.Speed );
				}
			}
		}
	}


	/// <summary>
	/// Leaves targetIdx at -1 when the target team has no living character. Priority runs agro
	/// first, then a sniped target on the target team, then the random row draw.
	/// </summary>
	public static void GetVictim( DGWGameSimulation simulator, int currTurnTeamIdx, int currTurnSlotIdx, out int targetTeamIdx, out int targetIdx )
	{
		targetTeamIdx = -1;
		targetIdx     = -1;

		DGWCharacter characterInfo = simulator.GetCharByIdx( currTurnTeamIdx, currTurnSlotIdx );
		// Confusion flips the target team between 0 and 1.
		targetTeamIdx = characterInfo.NSide;
		if( characterInfo.BuffSystem.HasBuff( BuffData.Factor.Type.Confusion ) )
		{
			if( targetTeamIdx == 1 )
				targetTeamIdx = 0;
			else
				targetTeamIdx = 1;
		}

		List<int> frontCharacterIndexList = new List<int>();
		List<int> backCharacterIndexList  = new List<int>();

		int     minDefense            = int.MaxValue;
		int     minDefenseSlotIndex   = -1;
		int     minCurrentHP          = int.MaxValue;
		int     minCurrentHPSlotIndex = -1;
		int     agroCharSlotIdx       = -1;
		
		for( int i = 0; i < 6; i++ )
		{
			characterInfo = simulator.GetCharByIdx( targetTeamIdx, i );
			if( characterInfo == null )
				continue;

			if( characterInfo.IsDead )
				continue;


			// Every living character with agro gets its own roll, so when several pass, the last
			// one scanned wins.
			float agroPoint = characterInfo.GetFactor( BuffData.Factor.Type.Agro, null );
			if( agroPoint > 0f
			    && DGWGameSimulation.Range( 0f, 1f ) < agroPoint )
			{
				agroCharSlotIdx = characterInfo.Idx;
			}
			
			
			if( MELNERIOTeam.IsFrontRow( characterInfo.Idx ) )
				frontCharacterIndexList.Add( i );
			else
				backCharacterIndexList.Add( i );

			if( minDefense > characterInfo.Defense )
			{
				minDefense          = characterInfo.Defense;
				minDefenseSlotIndex = i;
			}

			if( characterInfo.MaxHP > characterInfo.CurrentHP )
			{
				if( minCurrentHP > characterInfo.CurrentHP )
				{
					minCurrentHP = characterInfo.CurrentHP;
					minCurrentHPSlotIndex = i;
				}
			}
		}

		if( agroCharSlotIdx != -1 )
		{
			targetIdx = agroCharSlotIdx;
			return;
		}
	

		int snipedTargetIdx = simulator.ActiveTeam[ targetTeamIdx ].GetSnipedTargetIdx();
		if( snipedTargetIdx != -1 )
		{
			targetIdx = snipedTargetIdx;
			return;
		}

		// The first branch favours the front row and falls back to the back row when the front is
		// empty; the else branch does the reverse.
		if( Util.Rand100() < 80 )
		{
			if( 0 < frontCharacterIndexList.Count )
			{
				// (!)index 뽑기
				int randomIdx = DGWGameSimulation.Range( 0, frontCharacterIndexList.Count );
				targetIdx = frontCharacterIndexList[randomIdx];
			}
			else
			{
				if( 0 < backCharacterIndexList.Count )
				{
					int randomIdx = DGWGameSimulation.Range( 0, backCharacterIndexList.Count );
					targetIdx = backCharacterIndexList[randomIdx];
				}
			}
		}
		else
		{
			if( 0 < backCharacterIndexList.Count )
			{
				int randomIdx = DGWGameSimulation.Range( 0, backCharacterIndexList.Count );
				targetIdx = backCharacterIndexList[randomIdx];
			}
			else
			{
				if( 0 < frontCharacterIndexList.Count )
				{
					int randomIdx = DGWGameSimulation.Range( 0, frontCharacterIndexList.Count );
					targetIdx = frontCharacterIndexList[randomIdx];
				}
			}
		}
	}


	/// <summary>
	/// Appends legal targets to preSimulData.VictimList without clearing it; a caster under any
	/// blocking buff adds nothing.
	/// </summary>
	public static void GetAvailableVictims( DGWGameSimulation simulator,
	                                 DGWCharacter caster,
	                                 DGWGameSimulation.PreSimulateData preSimulData )
	{
		// 행동막힘 체크
		if( caster.BuffSystem.HasBuff( BuffData.Factor.Type.CantNormalAtk )
		 || caster.BuffSystem.HasBuff( BuffData.Factor.Type.MorphIntoAnimal )
		 || caster.BuffSystem.HasBuff( BuffData.Factor.Type.Stun )
		 || caster.BuffSystem.HasBuff( BuffData.Factor.Type.Frozen ) )
		{
			return;
		}


		// 혼란 상태!
		if( caster.BuffSystem.HasBuff( BuffData.Factor.Type.Confusion ) )
		{
			preSimulData.IsConfusion = true;
			// Confusion targets the caster's own living, visible allies, skipping the one whose
			// Idx matches preSimulData.Caster, and returns before the agro and healer steps.
			for( int i = 0; i < simulator.ActiveTeam[ caster.Side ].Deck.Length; ++i )
			{
				DGWCharacter dataCharacter = simulator.ActiveTeam[ caster.Side ].Deck[i];
				if( dataCharacter == null ) continue;
				if( dataCharacter.IsDead ) continue;
				if( dataCharacter.Idx == preSimulData.Caster.Idx ) continue;
				if( dataCharacter.BuffSystem.HasBuff( BuffData.Factor.Type.Invisible ) 
				 && !dataCharacter.BuffSystem.HasBuff( BuffData.Factor.Type.CanSeeInvisible ) )
				{
					continue;
				}
				preSimulData.VictimList.Add( dataCharacter );
			}
			return;
		}
		

		// 일단 가능한 상대방을 추린다.
		if( caster.BaseDataCharacter.AttackType2 == BaseData.AtkType2.SELF )
		{
			// For the SELF attack type, a back slot (index 3 to 5) is reachable only if it has
			// TargetFocused or the front slot three below is null or dead; for example, slot 4 is
			// hidden behind a living slot 1.
			for( int i = 0; i < 6; ++i )
			{
				DGWCharacter dataCharacter = simulator.ActiveTeam[ caster.NSide ].Deck[ i ];
				if( dataCharacter == null ) continue;
				if( dataCharacter.IsDead ) continue;
				
				if( dataCharacter.BuffSystem.HasBuff( BuffData.Factor.Type.Invisible ) 
				 && !dataCharacter.BuffSystem.HasBuff( BuffData.Factor.Type.CanSeeInvisible ) )
				{
					continue;
				}


				if( i >= 3 )
				{
					if( dataCharacter.BuffSystem.HasBuff( BuffData.Factor.Type.TargetFocused ) )
					{
						preSimulData.VictimList.Add( dataCharacter );
					}
					else
					{
						DGWCharacter frontDataCharacter = simulator.ActiveTeam[caster.NSide].Deck[ i - 3 ];
						if( frontDataCharacter == null ) preSimulData.VictimList.Add( dataCharacter );
						else if( frontDataCharacter.IsDead ) preSimulData.VictimList.Add( dataCharacter );
					}
				}
				else
				{
					preSimulData.VictimList.Add( dataCharacter );
				}
			}
		}
		else
		{
			for( int i = 0; i < 6; ++i )
			{
				DGWCharacter dataCharacter = simulator.ActiveTeam[ caster.NSide ].Deck[ i ];
				if( dataCharacter == null ) continue;
				if( dataCharacter.IsDead ) continue;

				if( dataCharacter.BuffSystem.HasBuff( BuffData.Factor.Type.Invisible ) 
				 && !dataCharacter.BuffSystem.HasBuff( BuffData.Factor.Type.CanSeeInvisible ) )
				{
					continue;
				}
				
				preSimulData.VictimList.Add( dataCharacter );
			}
		}

		
		/// 어그로 체크
		List<DGWCharacter> agroCharList = new List<DGWCharacter>();
		
		// Agro rolls use <= here; if any pass, the list is replaced by only those characters,
		// otherwise all candidates stay.
		for( int i = 0; i < preSimulData.VictimList.Count; ++i )
		{
			DGWCharacter character = preSimulData.VictimList[i];
			float agroPoint = character.GetFactor( BuffData.Factor.Type.Agro, null );
			if( agroPoint > 0f
			    && DGWGameSimulation.Range( 0f, 1f ) <= agroPoint )
			{
				agroCharList.Add( character );
			}
		}
		
		if( agroCharList.Count > 0 )
		{
			preSimulData.VictimList = agroCharList;
		}
		
		
		// 전체회복은 아군일때만
		if( caster.BaseDataCharacter.Class == BaseData.Character.ECLASS.HEALER 
        && preSimulData.Type == DGWGameSimulation.PreSimulateData.TurnType.Skill )
		{
			// A healer using a skill also gets its own side's wounded living allies, other than
			// itself, appended after the agro filter, so agro cannot remove them.
			for( int i = 0; i < 6; ++i )
			{
				DGWCharacter dataCharacter = simulator.ActiveTeam[ caster.Side ].Deck[ i ];
				if( dataCharacter == null ) continue;
				if( dataCharacter.IsDead ) continue;
				if( dataCharacter == caster ) continue;
				if( dataCharacter.CurrentHP >= dataCharacter.MaxHP ) continue;
				preSimulData.VictimList.Add( dataCharacter );
			}
		}
	}
}
}
