/*
 * Turns a skill's target type into the list of living characters it hits, working on each team's
 * Deck array. Slots below 3 are treated as the front row and 3 to 5 as the back row, and a slot's
 * remainder by 3 is its column. GetTarget picks the caster's own team (Side) or the other one
 * (NSide) and hands off to one helper per targeting family: all, random count, row, column, front
 * of column and class. In heal mode most helpers keep only characters at or below
 * HEAL_TARGET_HP_RATE and choose by a remaining-HP sort instead of at random. The constructor
 * registers the instance as the static Instance, which Destroy clears.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using static MELNERIO.BaseData;

namespace MELNERIO
{
	public class DGWNewSkillTargetSelector
	{
	    /// <summary>
	    /// Heal targeting skips anyone whose CurrentHPRate is above this fraction; a character at
	    /// exactly 0.6 still qualifies, because the checks skip only on &gt; or keep on &lt;=.
	    /// </summary>
	    private const float HEAL_TARGET_HP_RATE = 0.6f;

	    /// <summary>
	    /// Values from MYSELF through FRONT_COLUMN_ENEMY_SINGLE are numbered consecutively from 0,
	    /// so inserting or reordering a member shifts every later number. WEALL and NONETARGET have
	    /// fixed values, and GetTarget has no case for them, so they yield null.
	    /// </summary>
	    public enum TARGET_TYPE
	    {
            INVALID = -1,													// 명시되지 않은 타입은 모두 이넘으로 들어온다

            MYSELF = 0,														// 자신
            ALLIES_ALL,														// 아군 전체

            RANDOM_ALLIES_1,												// 랜덤으로 1명 타겟팅
            RANDOM_ALLIES_2,												// 랜덤으로 2명 타겟팅
            RANDOM_ALLIES_3,												// 랜덤으로 3명 타겟팅
            RANDOM_ALLIES_4,												// 랜덤으로 4명 타겟팅
            RANDOM_ALLIES_5,												// 랜덤으로 5명 타겟팅
            RANDOM_ALLIES_6,												// 랜덤으로 6명 타겟팅
            RANDOM_ALLIES_7,												// 랜덤으로 7명 타겟팅
            RANDOM_ALLIES_8,												// 랜덤으로 8명 타겟팅
            RANDOM_ALLIES_9,												// 랜덤으로 9명 타겟팅
            RANDOM_ALLIES_10,												// 아군이 10명이 될 수 있다!

            ENEMY_ALL,														// 적군 전체
            // 적군 랜덤 N명
            RANDOM_ENEMY_1,													// 적군 중 랜덤으로 1명
            RANDOM_ENEMY_2,													// 적군 중 랜덤으로 2명
            RANDOM_ENEMY_3,													// 적군 중 랜덤으로 3명
            RANDOM_ENEMY_4,													// 적군 중 랜덤으로 4명 (사실상 상대편 모두다 =_=)
            RANDOM_ENEMY_5,													// 적군 중 랜덤으로 5명 (사실상 절대 발생하지 않지...)
            RANDOM_ENEMY_6,													// 적군 중 랜덤으로 6명 (절대 발동하지 않는건 동일하지만...)
            RANDOM_ENEMY_7,													// 적군 중 랜덤으로 7명 (...)
            RANDOM_ENEMY_8,													// 적군 중 랜덤으로 8명 (......)
            RANDOM_ENEMY_9,													// 적군 중 랜덤으로 9명 (................)
            RANDOM_ENEMY_10,												// 적군 중 랜덤으로 10명 (지독한 종족차별...ㅠ)

            ALLIES_RANDOM_COLUMN,											// 아군 중 프론트 컬럼 랜덤 = 전열
            ALLIES_TOP_COLUMN,												// 아군 중 프론트 컬럼 윗줄 = 전열
            ALLIES_CENTER_COLUMN,											// 아군 중 프론트 컬럼 가운데 = 전열
            ALLIES_BOTTOM_COLUMN,											// 아군 중 프론트 컬럼 아랫줄 = 전열

            ALLIES_RANDOM_ROW,												// 아군 랜덤 로우
            ALLIES_FRONT_ROW,												// 아군 프론트 로우
            ALLIES_BACK_ROW,												// 아군 베크 로우

            ENEMY_RANDOM_COLUMN,											// 적군 랜덤 컬럼
            ENEMY_TOP_COLUMN,												// 적군 프론트 컬럼 윗줄 = 전열
            ENEMY_CENTER_COLUMN,											// 적군 프론트 컬럼 가운데 = 전열
            ENEMY_BOTTOM_COLUMN,											// 적군 프론트 컬럼 아랫줄 = 전열

            ENEMY_RANDOM_ROW,												// 적군 랜덤 로우
            ENEMY_FRONT_ROW,												// 적군 프론트 로우
            ENEMY_BACK_ROW,													// 적군 베크 로우

            ENEMY_TANKER_TARGET,											// 적군 탱커 타겟팅
            ENEMY_HEALER_TARGET,											// 적군 힐러 타겟팅
            ENEMY_DMGDEALER_TARGET,											// 적군 딜러 타겟팅
            ENEMY_MESMERIST_TARGET,											// 적군 메지 타겟팅

            ALLIES_TANKER_TARGET,											// 아군 탱커 타겟팅
            ALLIES_HEALER_TARGET,											// 아군 힐러 타겟팅
            ALLIES_DMGDEALER_TARGET,										// 아군 딜러 타겟팅
            ALLIES_MESMERIST_TARGET,										// 아군 메지 타겟팅
            
            FRONT_COLUMN_ALLIES_ALL,                                        // 모두!!
            FRONT_COLUMN_ALLIES_SINGLE,                                     // 1명
            FRONT_COLUMN_ENEMY_ALL,                                         // 모두!!
            FRONT_COLUMN_ENEMY_SINGLE,                                      // 1명

            WEALL = 998,													// 모두
            NONETARGET = 999												// 없음
	    }

	    public enum FIRSTTARGET_CONDITION
	    {
	        NONE = 0,
            DEFENCEPOINT,
            ATTACKPOINT,
            HITPOINT,
            HITPOINT_SPEND_HIGH,
            HITPOINT_SPEND_LOW,
            HITPOINT_REMAING_MUCH,
            HITPOINT_REMAING_FEW,
            BELONG_CASTER
	    }

	    /// <summary>
	    /// Used only for row targeting. RANDOM is turned into FRONT or BACK from a chosen
	    /// character's slot, and COUNT falls to the default branch, which returns null.
	    /// </summary>
	    enum ROW_SELECT_TYPE
	    {
	        RANDOM = 0,
            FRONT,
            BACK,
            COUNT,
	    }

	    /// <summary>
	    /// Only TOP, CENTER and BOTTOM map to a column in HitSelectColumnTargetList; RANDOM and
	    /// COUNT fall to its default and yield null. Random columns go through
	    /// HitRandomColumnTargetList instead.
	    /// </summary>
	    enum COLUMN_SELECT_TYPE
	    {
            RANDOM = 0,
            TOP,
            CENTER,
            BOTTOM,
            COUNT,
	    }

		/// <summary>
		/// GetTarget checks only this field for null; the helpers reach the teams through
		/// DGWGameSimulation.Instance.
		/// </summary>
		DGWGameSimulation simulator;
		
		/// <summary>
		/// Each construction replaces the static singleton, so Instance returns the most recently
		/// created selector until Destroy clears it.
		/// </summary>
		public DGWNewSkillTargetSelector( DGWGameSimulation simulator)
		{
			this.simulator = simulator;
			singleton = this;
		}

        static DGWNewSkillTargetSelector singleton = null;
		
		public static DGWNewSkillTargetSelector Instance
		{
			get { return singleton; }
		}
		
		/// <summary>
		/// Clears only the static reference. The simulator field is kept, so GetTarget still works
		/// on an object that is already held.
		/// </summary>
		public void Destroy()
		{
			singleton = null;
		}

        /// <summary>
        /// Both team indices come from caster.CurrentTeam: Side is the caster's own team and NSide
        /// the other one. isHeal is passed to most helpers but not to the fixed column or class
        /// cases, which ignore HP. Any null or empty helper result becomes null, so callers see
        /// null both when no target is valid and when a type such as WEALL has no case.
        /// </summary>
        public List<DGWCharacter> GetTarget(TARGET_TYPE value, DGWCharacter caster, FIRSTTARGET_CONDITION condition = FIRSTTARGET_CONDITION.NONE, bool isHeal = false)
		{
            List<DGWCharacter> targetList = null;

			if (TARGET_TYPE.INVALID == value)
			{
				return null;
			}
			
			if (null == simulator)
			{
				return null;
			}
			
			switch ( value )
			{
			case TARGET_TYPE.MYSELF: // 자신
					targetList = HitMySelfTarget(caster, isHeal);
				break;
			case TARGET_TYPE.ALLIES_ALL:		// 아군 전체
					targetList = HitAllTargetList(caster.CurrentTeam.Side, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_1:	// 아군 중 랜덤으로 1명
					targetList = HitRandomCountTargetList(caster.CurrentTeam.Side, 1, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ALLIES_2:	// 아군 중 랜덤으로 2명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 2, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_3:	// 아군 중 랜덤으로 3명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 3, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_4:	// 아군 중 랜덤으로 4명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 4, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_5:	// 아군 중 랜덤으로 5명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 5, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_6:	// 아군 중 랜덤으로 6명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 6, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_7:	// 아군 중 랜덤으로 7명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 7, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_8:	// 아군 중 랜덤으로 8명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 8, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_9:	// 아군 중 랜덤으로 9명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 9, isHeal );
				break;
			case TARGET_TYPE.RANDOM_ALLIES_10:	// 아군 중 랜덤으로 10명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.Side, 10, isHeal );
				break;
				
			case TARGET_TYPE.ENEMY_ALL:			// 적군 전체
					targetList = HitAllTargetList( caster.CurrentTeam.NSide, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_1:	// 적군 중 랜덤으로 1명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 1, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_2:	// 적군 중 랜덤으로 2명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 2, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_3:	// 적군 중 랜덤으로 3명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 3, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_4:	// 적군 중 랜덤으로 4명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 4, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_5:	// 적군 중 랜덤으로 5명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 5, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_6:	// 적군 중 랜덤으로 6명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 6, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_7:	// 적군 중 랜덤으로 7명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 7, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_8:	// 적군 중 랜덤으로 8명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 8, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_9:	// 적군 중 랜덤으로 9명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 9, isHeal);
				break;
			case TARGET_TYPE.RANDOM_ENEMY_10:	// 적군 중 랜덤으로 10명
					targetList = HitRandomCountTargetList( caster.CurrentTeam.NSide, 10, isHeal);
				break;
				
			case TARGET_TYPE.ALLIES_RANDOM_COLUMN:      // 아군 중 프론트 컬럼 랜덤 = 전열
					targetList = HitRandomColumnTargetList(caster.CurrentTeam.Side, isHeal);
				break;
            // Fixed columns ignore isHeal and return every living character in that column.
            case TARGET_TYPE.ALLIES_TOP_COLUMN:   		// 아군 중 프론트 컬럼 윗줄 = 전열
					targetList = HitSelectColumnTargetList(caster.CurrentTeam.Side, COLUMN_SELECT_TYPE.TOP);
				break;
            case TARGET_TYPE.ALLIES_CENTER_COLUMN:		// 아군 중 프론트 컬럼 가운데 = 전열
					targetList = HitSelectColumnTargetList(caster.CurrentTeam.Side, COLUMN_SELECT_TYPE.CENTER);
				break;
            case TARGET_TYPE.ALLIES_BOTTOM_COLUMN:		// 아군 중 프론트 컬럼 아랫줄 = 전열
					targetList = HitSelectColumnTargetList(caster.CurrentTeam.Side, COLUMN_SELECT_TYPE.BOTTOM);
				break;
				
			case TARGET_TYPE.ALLIES_RANDOM_ROW:	// 아군 랜덤 로우
					targetList = HitRowTargetList(caster.CurrentTeam.Side, ROW_SELECT_TYPE.RANDOM, isHeal);
				break;
			case TARGET_TYPE.ALLIES_FRONT_ROW:	// 아군 프론트 로우
					targetList = HitRowTargetList(caster.CurrentTeam.Side, ROW_SELECT_TYPE.FRONT, isHeal);
				break;
			case TARGET_TYPE.ALLIES_BACK_ROW:	// 아군 베크 로우
					targetList = HitRowTargetList(caster.CurrentTeam.Side, ROW_SELECT_TYPE.BACK, isHeal);
				break;
				
			case TARGET_TYPE.ENEMY_RANDOM_COLUMN:	// 적군 랜덤 컬럼
					targetList = HitRandomColumnTargetList(caster.CurrentTeam.NSide, isHeal);
				break;
			case TARGET_TYPE.ENEMY_TOP_COLUMN:		// 적군 프론트 컬럼 윗줄 = 전열
					targetList = HitSelectColumnTargetList(caster.CurrentTeam.NSide, COLUMN_SELECT_TYPE.TOP);
				break;
			case TARGET_TYPE.ENEMY_CENTER_COLUMN:	// 적군 프론트 컬럼 가운데 = 전열
					targetList = HitSelectColumnTargetList(caster.CurrentTeam.NSide, COLUMN_SELECT_TYPE.CENTER);
				break;
			case TARGET_TYPE.ENEMY_BOTTOM_COLUMN:	// 적군 프론트 컬럼 아랫줄 = 전열
					targetList = HitSelectColumnTargetList(caster.CurrentTeam.NSide, COLUMN_SELECT_TYPE.BOTTOM);
				break;

			case TARGET_TYPE.ENEMY_RANDOM_ROW:	// 적군 랜덤 로우
					targetList = HitRowTargetList(caster.CurrentTeam.NSide, ROW_SELECT_TYPE.RANDOM, isHeal);
				break;
			case TARGET_TYPE.ENEMY_FRONT_ROW:	// 적군 프론트 로우
					targetList = HitRowTargetList(caster.CurrentTeam.NSide, ROW_SELECT_TYPE.FRONT, isHeal);	
				break;
			case TARGET_TYPE.ENEMY_BACK_ROW:	// 적군 베크 로우
					targetList = HitRowTargetList(caster.CurrentTeam.NSide, ROW_SELECT_TYPE.BACK, isHeal);	
				break;
				
			// Each class case returns at most one living member of that class, picked at random
			// without any heal filtering.
			case TARGET_TYPE.ALLIES_TANKER_TARGET:		// 아군 탱커 타겟팅
					targetList = HitClassTargetList(caster.CurrentTeam.Side, Character.ECLASS.TANKER);
				break;
			case TARGET_TYPE.ALLIES_DMGDEALER_TARGET:	// 아군 딜러 타겟팅
					targetList = HitClassTargetList(caster.CurrentTeam.Side, Character.ECLASS.DEALER);
				break;
            case TARGET_TYPE.ALLIES_MESMERIST_TARGET:	// 아군 메지 타겟팅
					targetList = HitClassTargetList(caster.CurrentTeam.Side, Character.ECLASS.MEZER);
				break;
			case TARGET_TYPE.ALLIES_HEALER_TARGET:		// 아군 힐러 타겟팅
					targetList = HitClassTargetList(caster.CurrentTeam.Side, Character.ECLASS.HEALER);
				break;
				
			case TARGET_TYPE.ENEMY_TANKER_TARGET:		// 적군 탱커 타겟팅
					targetList = HitClassTargetList(caster.CurrentTeam.NSide, Character.ECLASS.TANKER);
				break;
			case TARGET_TYPE.ENEMY_DMGDEALER_TARGET:	// 적군 딜러 타겟팅
					targetList = HitClassTargetList(caster.CurrentTeam.NSide, Character.ECLASS.DEALER);
				break;
            case TARGET_TYPE.ENEMY_MESMERIST_TARGET:	// 적군 메지 타겟팅
					targetList = HitClassTargetList(caster.CurrentTeam.NSide, Character.ECLASS.MEZER);
				break;
			case TARGET_TYPE.ENEMY_HEALER_TARGET:		// 적군 힐러 타겟팅
                    targetList = HitClassTargetList(caster.CurrentTeam.NSide, Character.ECLASS.HEALER);
				break;

            // The FRONT_COLUMN cases take the first living character of each column, with the
            // front slot checked before the back slot.
            case TARGET_TYPE.FRONT_COLUMN_ALLIES_ALL:
                    targetList = GetFrontColumnCharacterAll(caster.CurrentTeam.Side, isHeal);
                break;
            case TARGET_TYPE.FRONT_COLUMN_ALLIES_SINGLE:
                    targetList = GetFrontColumnCharacterSingle(caster.CurrentTeam.Side, isHeal);
                break;
            case TARGET_TYPE.FRONT_COLUMN_ENEMY_ALL:
                    targetList = GetFrontColumnCharacterAll(caster.CurrentTeam.NSide, isHeal);
                break;
            case TARGET_TYPE.FRONT_COLUMN_ENEMY_SINGLE:
                    targetList = GetFrontColumnCharacterSingle(caster.CurrentTeam.NSide, isHeal);
                break;
			}
			
			// Empty lists are turned into null here. For example, a self-heal on a caster above
			// the threshold produces an empty list, and the caller receives null.
			if (null == targetList)
			{
				return null;
			}

			if (targetList.Count <= 0)
			{
				return null;
			}

			return targetList;
		}

	    /// <summary>
	    /// The caster is added without an IsDead check. With isHeal set, a caster at 0.7 of max HP
	    /// gives an empty list, which GetTarget turns into null.
	    /// </summary>
	    List<DGWCharacter> HitMySelfTarget(DGWCharacter myself, bool isHeal = false)
	    {
            List<DGWCharacter> targetList = new List<DGWCharacter>();

            if (isHeal)
            {
                if (myself.CurrentHPRate <= HEAL_TARGET_HP_RATE)
                {
                    targetList.Add(myself);
                }
            }
            else
            {
                targetList.Add(myself);
            }

            return targetList;
		}


		/// <summary>
		/// Collects every non-null, living Deck member. In heal mode the whole list is kept if even
		/// one member is at or below the threshold, so members above it are included too; if none
		/// qualify, the result is null.
		/// </summary>
		List<DGWCharacter> HitAllTargetList(int teamIndex,bool isHeal = false)
		{
			List<DGWCharacter>	targetList = new List<DGWCharacter>();
			
			MELNERIOTeam target = DGWGameSimulation.Instance.ActiveTeam[teamIndex];
			for(int i = 0; i < target.Deck.Length; ++i)
			{
				if(null == target.Deck[i])continue;
				if(target.Deck[i].IsDead)continue;
				targetList.Add(target.Deck[i]);
			}

		    if (isHeal)
		    {
                for (int i = 0; i < targetList.Count; ++i)
                {
                    if (targetList[i].CurrentHPRate <= HEAL_TARGET_HP_RATE)
                    {
                        return targetList;
                    }
                }

		        return null;
		    }

			return targetList;
		}

        /// <summary>
        /// Picks one column, then returns every living character in it. Candidates are living
        /// members, narrowed in heal mode to those at or below the threshold. Heal mode uses the
        /// Idx that the HITPOINT_REMAING sort puts first; otherwise a candidate is drawn uniformly
        /// at random.
        /// </summary>
        List<DGWCharacter> HitRandomColumnTargetList(int teamIndex, bool isHeal = false)
        {
            List<DGWCharacter> returnValue = new List<DGWCharacter>();
            List<DGWCharacter> selectTargetList = null;

            MELNERIOTeam targetTeam = DGWGameSimulation.Instance.ActiveTeam[teamIndex];
            for(int i = 0; i < targetTeam.Deck.Length; ++i)
            {
                if (null == targetTeam.Deck[i]) continue;
                if (targetTeam.Deck[i].IsDead) continue;
                if (isHeal && targetTeam.Deck[i].CurrentHPRate > HEAL_TARGET_HP_RATE) continue;

                returnValue.Add(targetTeam.Deck[i]);
            }
            // With no candidate there is no column to derive, so null is returned before any sort
            // or draw.
            if (returnValue.Count < 1) return null;
            
            int randomIndex = 0;
            if (isHeal)
            {
                List<HeroSortInfo> listTargetInfo = new List<HeroSortInfo>();
                for (int i = 0; i < returnValue.Count; i++)
                {
                    HeroSortInfo info = new HeroSortInfo(returnValue[i]);
                    listTargetInfo.Add(info);
                }

                listTargetInfo.Sort(new DGWSortHeroList(HeroTargetSortingType.HITPOINT_REMAING, false));
                // Index is the character's Idx, captured when HeroSortInfo was built.
                randomIndex = listTargetInfo[0].Index;
            }
            else
            {
                randomIndex = returnValue[UnityEngine.Random.Range(0, returnValue.Count)].Idx;
            }
            
            // Idx is treated as the Deck slot, so its remainder by 3 is the column. For example,
            // Idx 4 gives column 1, which covers slots 1 and 4. The column that is returned can
            // include characters that did not pass the heal filter.
            var randomColumn = randomIndex % 3;

            selectTargetList = SelectSameColumnCharacter(randomColumn, targetTeam);

            return selectTargetList;
        }

        /// <summary>
        /// The integer value of the mapped COLUMN is used directly as the slot offset by
        /// SelectSameColumnCharacter.
        /// </summary>
        List<DGWCharacter> HitSelectColumnTargetList(int teamIndex, COLUMN_SELECT_TYPE columnSelectType)
        {
            List<DGWCharacter> selectTargetList = null;

            MELNERIOTeam targetTeam = DGWGameSimulation.Instance.ActiveTeam[teamIndex];

            MELNERIOTeam.COLUMN column;
            switch (columnSelectType)
            {
                case COLUMN_SELECT_TYPE.TOP:
                    column = MELNERIOTeam.COLUMN.FIRST;
                    break;
                case COLUMN_SELECT_TYPE.CENTER:
                    column = MELNERIOTeam.COLUMN.SECOND;
                    break;
                case COLUMN_SELECT_TYPE.BOTTOM:
                    column = MELNERIOTeam.COLUMN.THIRD;
                    break;
                default:
                    return null;
            }

            selectTargetList = SelectSameColumnCharacter((int)column, targetTeam);

            return selectTargetList;
        }

        /// <summary>
        /// FRONT and BACK go straight to the row mapping. RANDOM first chooses a candidate, turns
        /// its slot into FRONT or BACK, and then follows the same path.
        /// </summary>
        List<DGWCharacter> HitRowTargetList(int teamIndex, ROW_SELECT_TYPE selectRow, bool isHeal = false)
        {
            List<DGWCharacter> selectTargetList = null;
            MELNERIOTeam targetTeam = DGWGameSimulation.Instance.ActiveTeam[teamIndex];
            var rowIndex = 0;

            if (ROW_SELECT_TYPE.RANDOM == selectRow)
            {
                var validTargetList = new List<DGWCharacter>();

                for (int i = 0; i < targetTeam.Deck.Length; ++i)
                {
                    if (null == targetTeam.Deck[i]) continue;
                    if (targetTeam.Deck[i].IsDead) continue;
                    if (isHeal && targetTeam.Deck[i].CurrentHPRate > HEAL_TARGET_HP_RATE) continue;
                    validTargetList.Add(targetTeam.Deck[i]);
                }

                // With no candidates there is no row to choose, so RANDOM returns null before
                // drawing.
                if (validTargetList.Count <= 0) return null;

                if (isHeal)
                {
                    List<HeroSortInfo> listTargetInfo = new List<HeroSortInfo>();
                    for (int i = 0; i < validTargetList.Count; i++)
                    {
                        HeroSortInfo info = new HeroSortInfo(validTargetList[i]);
                        listTargetInfo.Add(info);
                    }

                    listTargetInfo.Sort(new DGWSortHeroList(HeroTargetSortingType.HITPOINT_REMAING, false));
                    rowIndex = listTargetInfo[0].Index;
                }
                else
                {
                    // A new System.Random is created for this draw, while the other helpers use
                    // UnityEngine.Random.
                    System.Random rand = new System.Random();
                    var randomRowIndex = rand.Next(0, validTargetList.Count);

                    rowIndex = validTargetList[randomRowIndex].Idx;
                }
                
                // Slots below 3 count as the front row. A chosen Idx of 4 selects BACK, and an Idx
                // of 1 selects FRONT.
                if (rowIndex < 3)
                {
                    selectRow = ROW_SELECT_TYPE.FRONT;
                }
                else
                {
                    selectRow = ROW_SELECT_TYPE.BACK;
                }
            }
           

            MELNERIOTeam.ROW row;
            // The whole row is returned with only null and dead slots dropped, so the heal filter
            // affects only which row is chosen, not who is in it.
            switch (selectRow)
            {
                case ROW_SELECT_TYPE.FRONT:
                    row = MELNERIOTeam.ROW.FIRST;
                    break;
                case ROW_SELECT_TYPE.BACK:
                    row = MELNERIOTeam.ROW.SECOND;
                    break;
                default:
                    return null;
            }

            selectTargetList = SelectSameRowCharacter((int)row, targetTeam);

            return selectTargetList;
        }


        /// <summary>
        /// Candidate Idx values are used to index target.Deck directly, which relies on each
        /// character's Idx matching its Deck slot.
        /// </summary>
        List<DGWCharacter> HitRandomCountTargetList(int teamIndex, int Count, bool isHeal = false)
		{
			List<DGWCharacter>	returnValue = new List<DGWCharacter>();
			List<DGWCharacter>	temp = new List<DGWCharacter>();
			List<int> characterIdxList = new List<int>();
			
			MELNERIOTeam target = DGWGameSimulation.Instance.ActiveTeam[teamIndex];
			
			for(int i = 0; i < target.Deck.Length; ++i)
			{
				if(null == target.Deck[i])continue;
				if(target.Deck[i].IsDead)continue;
				if (isHeal && target.Deck[i].CurrentHPRate > HEAL_TARGET_HP_RATE) continue;

				characterIdxList.Add(target.Deck[i].Idx);
				returnValue.Add(target.Deck[i]);
			}

		    if (returnValue.Count <= 0)
		    {
                return null;
		    }

            // Heal mode ignores Count and returns only the single character that the
            // HITPOINT_REMAING sort puts first.
            if (isHeal)
            {
                List<HeroSortInfo> listTargetInfo = new List<HeroSortInfo>();
                for (int i = 0; i < returnValue.Count; i++)
                {
                    HeroSortInfo info = new HeroSortInfo(returnValue[i]);
                    listTargetInfo.Add(info);
                }

                listTargetInfo.Sort(new DGWSortHeroList(HeroTargetSortingType.HITPOINT_REMAING, false));
                temp.Add(target.Deck[listTargetInfo[0].Index]);
            }
            else if (characterIdxList.Count == Count)
            {
                for (int i = 0; i < characterIdxList.Count; ++i)
                {
                    temp.Add(target.Deck[characterIdxList[i]]);
                }
            }
            else
            {
                // Otherwise Count draws are made with replacement, so the same character can
                // appear more than once. With fewer candidates than Count, the list still has
                // Count entries: 2 candidates and a Count of 3 give 3 entries.
                List<int> randomIndexList = RandomOverlapIndexList(Count, characterIdxList);

                for (int i = 0; i < randomIndexList.Count; ++i)
                {
                    temp.Add(target.Deck[randomIndexList[i]]);
                }
            }

			return temp;
		}

        // 전열에 있는 캐릭터 얻기 모두 얻기
        List<DGWCharacter> GetFrontColumnCharacterAll(int teamIndex, bool isHeal)
        {
            // Scans columns 0 to 2 and adds the first living character of each. The result
            // therefore holds up to three characters, and it is empty when no column has anyone
            // alive.
            List<DGWCharacter> getFrontCharactersList = new List<DGWCharacter>();
            DGWCharacter getFrontCharacter = null;

            for (int i = 0; i < 3; ++i)
            {
               getFrontCharacter = FrontColumnCharacter(teamIndex, i, isHeal);
                if (null == getFrontCharacter)
                {
                    continue;
                }
                getFrontCharactersList.Add(getFrontCharacter);
            }

            return getFrontCharactersList;
        }

        // 전열에 있는 캐릭터 얻기 하나만 얻기
        List<DGWCharacter> GetFrontColumnCharacterSingle(int teamIndex, bool isHeal)
        {
            // Candidates are all living characters, with no HP threshold even in heal mode. One is
            // chosen by the HITPOINT_REMAING sort or at random, and only its column is used.
            List<DGWCharacter> getFrontCharacterList = new List<DGWCharacter>();
            DGWCharacter getFrontCharacter = null;
            var selectFrontColumn = -1;
            var validTargetList = new List<DGWCharacter>();
            MELNERIOTeam targetTeam = DGWGameSimulation.Instance.ActiveTeam[teamIndex];

            for (var index = 0; index < targetTeam.Deck.Length; index ++)
            {
                getFrontCharacter = targetTeam.Deck[index];

                if (null == getFrontCharacter)
                {
                    continue;
                }

                if (getFrontCharacter.IsDead)
                {
                    continue;
                }

                validTargetList.Add(getFrontCharacter);
            }

            if (validTargetList.Count <= 0)
            {
                return null;
            }

            // 타겟팅 방식 수정으로 isHeal 인자가 추가됨.
            var randomIndex = 0;
            if (isHeal)
            {
                var listTargetInfo = new List<HeroSortInfo>();
                for (int i = 0; i < validTargetList.Count; i++)
                {
                    var info = new HeroSortInfo(validTargetList[i]);
                    listTargetInfo.Add(info);
                }

                listTargetInfo.Sort(new DGWSortHeroList(HeroTargetSortingType.HITPOINT_REMAING, false));
                randomIndex = listTargetInfo[0].Index;
            }
            else
            {
                randomIndex = validTargetList[UnityEngine.Random.Range(0, validTargetList.Count)].Idx;
            }

            // The returned character is the front of the chosen column, not necessarily the chosen
            // candidate. For example, if Idx 5 is chosen, column 2 is scanned and slot 2 is
            // returned whenever it is alive.
            selectFrontColumn = randomIndex % 3;
            getFrontCharacter = FrontColumnCharacter(teamIndex, selectFrontColumn, isHeal);
            getFrontCharacterList.Add(getFrontCharacter);
            return getFrontCharacterList;
        }

        /// <summary>
        /// 클래스상(TANKER, DEALER, MEZER, HEALER)에 해당하는 캐릭터 선택
        /// </summary>
        /// <returns>선택된 캐릭터들의 List</returns>
        List<DGWCharacter> HitClassTargetList(int teamIndex, Character.ECLASS classtype)
        {
            List<DGWCharacter>	targetList = new List<DGWCharacter>();
            // Stores Deck positions i rather than Idx values, so the pick indexes Deck without
            // relying on Idx.
            List<int> classLikeIndexList = new List<int>();

            MELNERIOTeam team = DGWGameSimulation.Instance.ActiveTeam[teamIndex];
            for (int i = 0; i < team.Deck.Length; ++i)
            {
                if (null == team.Deck[i]) continue;
                if (team.Deck[i].IsDead) continue;

                if (team.Deck[i].BaseDataCharacter.Class == classtype)
                {
                    classLikeIndexList.Add(i);
                }
            }
            // Returning before the draw keeps RandomUniqueIndexList away from an empty list; the
            // empty result makes GetTarget return null.
            if (classLikeIndexList.Count <= 0)
            {
                return targetList;
            }

            // Asking for one unique value amounts to a uniform pick among the matching slots.
            List<int> destinyChoice = RandomUniqueIndexList(1, classLikeIndexList);

            targetList.Add(team.Deck[destinyChoice[0]]);
            return targetList;
        }


		/// <summary>
		/// Draws random entries until count distinct values are collected, or until it holds as
		/// many values as list.Count. The list must not be empty. The early exit fires only when
		/// the list's values are distinct, so count must not exceed the number of distinct values.
		/// For list {2, 5} and count 3, the loop stops once both values are taken.
		/// </summary>
		public static List<int> RandomUniqueIndexList( int count, List<int> list)
		{
			List<int> returnValue = new List<int>();
			
			if(count <= 0)
			{
				return returnValue;
			}
			
			int randomIndex = 0;
			int tempValue = 0;
			
			while(returnValue.Count < count)
			{
				// UnityEngine.Random.Range with int bounds excludes the upper bound, so every
				// position from 0 to list.Count - 1 can be drawn.
				randomIndex = UnityEngine.Random.Range(0, list.Count);
				tempValue = list[randomIndex];
				
				if(false == returnValue.Contains(tempValue))
				{
					returnValue.Add(tempValue);
				}
				
				// 무한루프 방지를 위해 이 함수를 쓴곳에서 잘 체크 할것
				if(returnValue.Count >= list.Count)
				{
					break;
				}
			}
			
			return returnValue;
		}
		
		/// <summary>
		/// Draws count entries independently with replacement, so repeats are allowed, and the
		/// result has exactly count items whenever count is positive. In that case the list must
		/// not be empty.
		/// </summary>
		public static List<int> RandomOverlapIndexList( int count, List<int> list)
		{
			List<int> returnValue = new List<int>();
			
			if(count <= 0)
			{
				return returnValue;
			}
			
			int randomIndex = 0;
			while(returnValue.Count < count)
			{
				randomIndex = UnityEngine.Random.Range(0, list.Count);
				returnValue.Add(list[randomIndex]);
			}
			
			return returnValue;
		}
		

		/// <summary>
		/// Walks slot columnIndex and then slot columnIndex + 3; for example, column 2 checks slots
		/// 2 and 5. Empty and dead slots are skipped.
		/// </summary>
		List<DGWCharacter> SelectSameColumnCharacter(int columnIndex, MELNERIOTeam targetTeam)
		{
			List<DGWCharacter> targets = new List<DGWCharacter>();

			int characterIndex = 0;
			DGWCharacter character = null;
			
			for(int count = 0; count < 2; ++count)
			{
				characterIndex = columnIndex + (count * 3);
				
				// This length check lets a Deck shorter than the slot being checked end the walk
				// early instead of throwing.
				if(characterIndex >= targetTeam.Deck.Length)
				{
					break;
				}
				
				if(null != targetTeam.Deck[characterIndex])
				{
					character = targetTeam.Deck[characterIndex];
					
					if(false == character.IsDead )
					{
						targets.Add( character );
					}
				}
			}
			
			return targets;
		}
		
		/// <summary>
		/// Covers slots rowIndex * 3 through rowIndex * 3 + 2, so a row index of 1 checks slots 3,
		/// 4 and 5.
		/// </summary>
		List<DGWCharacter> SelectSameRowCharacter(int rowIndex, MELNERIOTeam targetTeam)
		{
			List<DGWCharacter> targets = new List<DGWCharacter>();
			
			int characterIndex = 0;
			DGWCharacter character = null;

			for(int count = 0; count < 3; ++count)
			{
				characterIndex = (rowIndex * 3) + count;
				
				if(characterIndex >= targetTeam.Deck.Length)
				{
					break;
				}
				
				if(null != targetTeam.Deck[characterIndex])
				{
					character = targetTeam.Deck[characterIndex];

					if(false == character.IsDead )
					{
						targets.Add( character );
					}
				}
			}
			
			return targets;
		}

		// 전열에서 살아있는 오른쪽 열부터 찾음
		DGWCharacter FrontColumnCharacter(int teamIndex, int column, bool isHeal)
		{ 
			MELNERIOTeam selectTeam = DGWGameSimulation.Instance.ActiveTeam[teamIndex];

			DGWCharacter getCharacter = null;
			DGWCharacter checkCharacter = null;
			// Checks slot column and then column + 3, returning the first non-null living
			// character, so the front slot takes priority over the back. Returns null when both
			// slots are empty or dead.
			for (int i = column; i < 6; i += 3)
			{
				checkCharacter = selectTeam.Deck[i];
				if (null == checkCharacter)
				{
					continue;
				}
				if (checkCharacter.IsDead)
				{
					continue;
				}
				getCharacter = checkCharacter;
				break;
			}

			return getCharacter;
		}
	}
}
