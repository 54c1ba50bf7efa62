/*
 * Turns a targeting rule (ETYPE) and a casting character into the list of characters a skill
 * should affect, reading both decks from DGWGameSimulation.Instance. Deck slots 0 to 2 form the
 * front row and 3 to 5 the back row. Allies come from the caster's CurrentTeam.Side and opponents
 * from its NSide. Nearly every rule starts from FillAliveTargetIdx, which returns null rather than
 * an empty list, so null throughout means no valid target. Random picks use
 * DGWGameSimulation.Range and therefore need the simulator's singleton alive.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    /// <summary>
    /// Each construction replaces the static Instance, so the most recently created selector is the
    /// one reached through Instance.
    /// </summary>
    public class DGWSkillTargetSelector
    {
        /// <summary>
        /// Only checked for null in GetTarget; the lookups themselves read teams through
        /// DGWGameSimulation.Instance.
        /// </summary>
        private DGWGameSimulation simulator = null;

        public DGWSkillTargetSelector(DGWGameSimulation simulator)
        {
            this.simulator = simulator;
            DGWSkillTargetSelector.singleton = this;
        }

        private static DGWSkillTargetSelector singleton = null;
        public static DGWSkillTargetSelector Instance { get { return singleton; } }

        /// <summary>
        /// Clears only the static handle; this object keeps its simulator reference.
        /// </summary>
        public void Destroy()
        {
            DGWSkillTargetSelector.singleton = null;
        }

        /// <summary>
        /// Dispatches to one rule per ETYPE value and returns its result unchanged. Null comes back
        /// for Invalid, when no simulator was given, for values with no case such as NUM, and
        /// whenever the rule finds nothing. Some class, element and row filters can return an empty
        /// list instead of null, so callers should check both.
        /// </summary>
        public List<DGWCharacter> GetTarget(ETYPE value, DGWCharacter caster)
        {
            if (value == ETYPE.Invalid)
                return null;

            if (simulator == null)
                return null;

            switch (value)
            {
                case ETYPE.MYSELF:
                    return GetMyself(caster);
                case ETYPE.ALLY:
                    return GetAlly(caster);
                case ETYPE.FRONT_ALLIES:
                    return GetFrontAllies(caster);
                case ETYPE.BACK_ALLIES:
                    return GetBackAllies(caster);
                case ETYPE.FRONT_OR_BACK_ALLIES:
                    return GetFrontOrBackAllies(caster);
                case ETYPE.ALL_ALLIES:
                    return GetAllAllies(caster);
                case ETYPE.OPPONENT:
                    return GetOpponent(caster);
                case ETYPE.FRONT_OPPONENTS:
                    return GetFrontOpponents(caster);
                case ETYPE.BACK_OPPONENTS:
                    return GetBackOpponents(caster);
                case ETYPE.FRONT_OR_BACK_OPPONENTS:
                    return GetFrontOrBackOpponents(caster);
                case ETYPE.ALL_OPPONENTS:
                    return GetAllOpponents(caster);
                case ETYPE.NO_FULL_HP_OPPONENT:
                    return GetOpponentWithNoFullHP(caster);
                case ETYPE.LOWEST_HP_ALLY:
                    return GetAllyWithLowestHP(caster);
                case ETYPE.NEGATIVE_EFFECT_ALLY:
                    return GetAllyWithNegativeEffect(caster);
                case ETYPE.NO_HEALER_AND_MEZER_ALLY:
                    return GetAllyExceptHealerAndMezer(caster);
                case ETYPE.HEALER_OPPONENT:
                    return GetHealerOpponent(caster);
                case ETYPE.BESIDE_MYSELF_ALLIES:
                    return GetAlliesBesideMySelf(caster);
                case ETYPE.MEZER_OPPONENT:
                    return GetMezerOpponent(caster);
                case ETYPE.DEAD_ALLY:
                    return GetDeadAlly(caster);
                case ETYPE.ON_SAME_ROW:
                    return GetOnSameRow(caster);
                case ETYPE.ALLY_HEALER:
                    return GetAllyHealer(caster);
                case ETYPE.ALLY_MEZER:
                    return GetAllyMezer(caster);
                case ETYPE.ALLY_DEALER:
                    return GetAllyDealer(caster);
                case ETYPE.ALLY_TANKER:
                    return GetAllyTanker(caster);
                case ETYPE.ENEMY_HEALER:
                    return GetEnemyHealer(caster);
                case ETYPE.ENEMY_MEZER:
                    return GetEnemyMezer(caster);
                case ETYPE.ENEMY_DEALER:
                    return GetEnemyDealer(caster);
                case ETYPE.ENEMY_TANKER:
                    return GetEnemyTanker(caster);
                case ETYPE.ALLY_WATER_CHAR:
                    return GetAllyWaterChar(caster);
                case ETYPE.ALLY_WOOD_CHAR:
                    return GetAllyWoodChar(caster);
                case ETYPE.ALLY_LIGHT_CHAR:
                    return GetAllyLightChar(caster);
                case ETYPE.ALLY_DARK_CHAR:
                    return GetAllyDarkChar(caster);
                case ETYPE.ALLY_FIRE_CHAR:
                    return GetAllyFireChar(caster);
                case ETYPE.BACK_ALLY:
                    return GetBackAlly(caster);
                case ETYPE.BACK_DEALER:
                    return GetBackDealer(caster);
                case ETYPE.BACK_HEALER:
                    return GetBackHealer(caster);
                case ETYPE.BACK_MEZER:
                    return GetBackMezer(caster);
                case ETYPE.BIGGEST_ATTACK_ENEMY:
                    return GetBiggestAttackEnemy(caster);
                case ETYPE.BIGGEST_DEFENSE_ENEMY:
                    return GetBiggestDefenseEnemy(caster);
                case ETYPE.ALLY_FRONT_TANKER:
                    return GetAllyFrontTanker(caster);
                case ETYPE.HP_LOWEST_ALLY_ROW:
                    return GetAllyWithLowestLowHP(caster);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Chooses deck slots in FillAliveTargetIdx: FRONT is slots 0 to 2, BACK is slots 3 to 5,
        /// and ALL is the whole deck.
        /// </summary>
        private enum EROW
        {
            FRONT = 0,
            BACK = 1,
            ALL = 2,
        }

        /// <summary>
        /// Collects the living, non-null characters of the requested row in slot order, in a new
        /// list each call, so callers may remove from it freely. FRONT and BACK index fixed slots,
        /// so the deck needs at least six entries for BACK. An empty result becomes null.
        /// </summary>
        private List<DGWCharacter> FillAliveTargetIdx(int teamIdx, EROW row)
        {
            List<DGWCharacter> result = new List<DGWCharacter>();
            MELNERIOTeam team = DGWGameSimulation.Instance.ActiveTeam[teamIdx];
            switch (row)
            {
                case EROW.ALL:
                    for (int i = 0; i < team.Deck.Length; i++)
                    {
                        if (team.Deck[i] == null)
                            continue;

                        if (team.Deck[i].IsDead)
                            continue;

                        result.Add(team.Deck[i]);
                    }
                    break;
                case EROW.FRONT:
                    for (int i = 0; i < 3; i++)
                    {
                        if (team.Deck[i] == null)
                            continue;

                        if (team.Deck[i].IsDead)
                            continue;

                        result.Add(team.Deck[i]);
                    }
                    break;
                case EROW.BACK:
                    for (int i = 3; i < 6; i++)
                    {
                        if (team.Deck[i] == null)
                            continue;

                        if (team.Deck[i].IsDead)
                            continue;

                        result.Add(team.Deck[i]);
                    }
                    break;
            }
            if (result.Count <= 0)
                return null;

            return result;
        }

        public enum ETYPE
        {
            Invalid = -1,
            MYSELF = 0,
            ALLY = 1,
            FRONT_ALLIES = 2,
            BACK_ALLIES = 3,
            FRONT_OR_BACK_ALLIES = 4,
            ALL_ALLIES = 5,
            OPPONENT = 6,
            FRONT_OPPONENTS = 7,
            BACK_OPPONENTS = 8,
            FRONT_OR_BACK_OPPONENTS = 9,
            ALL_OPPONENTS = 10,
            NO_FULL_HP_OPPONENT = 11,
            LOWEST_HP_ALLY = 12,
            NEGATIVE_EFFECT_ALLY = 13,
            NO_HEALER_AND_MEZER_ALLY = 14,
            HEALER_OPPONENT = 16,
            BESIDE_MYSELF_ALLIES = 17,
            MEZER_OPPONENT = 18,
            DEAD_ALLY = 19,
            ON_SAME_ROW = 20,
            ALLY_HEALER = 21,
            ALLY_MEZER = 22,
            ALLY_DEALER = 23,
            ALLY_TANKER = 24,
            ENEMY_HEALER = 25,
            ENEMY_MEZER = 26,
            ENEMY_DEALER = 27,
            ENEMY_TANKER = 28,
            ALLY_WATER_CHAR = 29,
            ALLY_WOOD_CHAR = 30,
            ALLY_LIGHT_CHAR = 31,
            ALLY_DARK_CHAR = 32,
            ALLY_FIRE_CHAR = 33,
            BACK_ALLY = 34,
            BACK_DEALER = 35,
            BACK_HEALER = 36,
            BACK_MEZER = 37,
            BIGGEST_DEFENSE_ENEMY = 38,
            BIGGEST_ATTACK_ENEMY = 39,
            ALLY_FRONT_TANKER = 40,
            HP_LOWEST_ALLY_ROW = 41,
            NUM = 42,
        }

        /// <summary>
        /// Returns the caster whether or not it is alive; no check is made.
        /// </summary>
        private List<DGWCharacter> GetMyself(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = new List<DGWCharacter>() { caster };
            return targetList;
        }

        /// <summary>
        /// Picks one living ally uniformly from the whole team, without filtering out the caster.
        /// With three living allies, Range(0, 3) chooses among indexes 0 to 2.
        /// </summary>
        private List<DGWCharacter> GetAlly(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetAllAllies(caster);
            if (targetList == null)
                return null;

            int idx = DGWGameSimulation.Range(0, targetList.Count);

            return new List<DGWCharacter>() { targetList[idx] };
        }

        private List<DGWCharacter> GetFrontAllies(DGWCharacter caster)
        {
            // Side indexes ActiveTeam for the caster's own team; the opponent rules use NSide
            // instead.
            return FillAliveTargetIdx(caster.CurrentTeam.Side, EROW.FRONT);
        }

        private List<DGWCharacter> GetBackAllies(DGWCharacter caster)
        {
            return FillAliveTargetIdx(caster.CurrentTeam.Side, EROW.BACK);
        }

        /// <summary>
        /// A coin flip picks the preferred row. If that row has no living ally, the other row is
        /// returned whole. The result is null only when both rows are empty.
        /// </summary>
        private List<DGWCharacter> GetFrontOrBackAllies(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = null;

            if (DGWGameSimulation.Range(0, 2) == 0)
            {
                targetList = GetFrontAllies(caster);
                if (targetList == null)
                    targetList = GetBackAllies(caster);
            }
            else
            {
                targetList = GetBackAllies(caster);
                if (targetList == null)
                    targetList = GetFrontAllies(caster);
            }

            return targetList;
        }

        private List<DGWCharacter> GetAllAllies(DGWCharacter caster)
        {
            return FillAliveTargetIdx(caster.CurrentTeam.Side, EROW.ALL);
        }

        /// <summary>
        /// Prefers the front or back opposing row according to DGWEvent.IsAttackFront and falls
        /// back to the other row when that one is empty. It then returns one living member of that
        /// row, picked uniformly.
        /// </summary>
        private List<DGWCharacter> GetOpponent(DGWCharacter caster)
        {
            List<DGWCharacter> result = new List<DGWCharacter>();

            List<DGWCharacter> targetList = null;

            if (DGWEvent.IsAttackFront(caster))
            {
                targetList = GetFrontOpponents(caster);
                if (targetList == null)
                    targetList = GetBackOpponents(caster);
            }
            else
            {
                targetList = GetBackOpponents(caster);
                if (targetList == null)
                    targetList = GetFrontOpponents(caster);
            }

            if (targetList == null)
                return null;

            int idx = DGWGameSimulation.Range(0, targetList.Count);
            result.Add(targetList[idx]);

            return result;
        }

        private List<DGWCharacter> GetFrontOpponents(DGWCharacter caster)
        {
            return FillAliveTargetIdx(caster.CurrentTeam.NSide, EROW.FRONT);
        }

        private List<DGWCharacter> GetBackOpponents(DGWCharacter caster)
        {
            return FillAliveTargetIdx(caster.CurrentTeam.NSide, EROW.BACK);
        }

        /// <summary>
        /// Same row choice as GetOpponent, but returns the whole row instead of one random member.
        /// </summary>
        private List<DGWCharacter> GetFrontOrBackOpponents(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = null;
            if (DGWEvent.IsAttackFront(caster))
            {
                targetList = GetFrontOpponents(caster);
                if (targetList == null)
                    targetList = GetBackOpponents(caster);
            }
            else
            {
                targetList = GetBackOpponents(caster);
                if (targetList == null)
                    targetList = GetFrontOpponents(caster);
            }

            return targetList;
        }

        private List<DGWCharacter> GetAllOpponents(DGWCharacter caster)
        {
            return FillAliveTargetIdx(caster.CurrentTeam.NSide, EROW.ALL);
        }

        /// <summary>
        /// Among opponents below max HP, picks the one with the lowest CurrentHP; the strict
        /// comparison keeps the earlier slot on ties. With HP 50/100 and 30/80, the second is
        /// chosen, while a 100/100 opponent is never chosen. If every opponent is at full HP, the
        /// result is null.
        /// </summary>
        private List<DGWCharacter> GetOpponentWithNoFullHP(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = null;

            targetList = GetAllOpponents(caster);
            if (targetList == null)
                return null;

            int lowestHP = int.MaxValue;

            DGWCharacter savedCharacter = null;

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];
                if (currentChar.MaxHP > currentChar.CurrentHP && lowestHP > currentChar.CurrentHP)
                {
                    lowestHP = currentChar.CurrentHP;
                    savedCharacter = currentChar;
                }
            }

            if (savedCharacter == null)
                return null;

            return new List<DGWCharacter>() { savedCharacter };
        }

        /// <summary>
        /// Same selection over allies, so a team with no damaged member yields null.
        /// </summary>
        private List<DGWCharacter> GetAllyWithLowestHP(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = null;

            targetList = GetAllAllies(caster);
            if (targetList == null)
                return null;

            int lowestHP = int.MaxValue;

            DGWCharacter savedCharacter = null;

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];
                if (currentChar.MaxHP > currentChar.CurrentHP && lowestHP > currentChar.CurrentHP)
                {
                    lowestHP = currentChar.CurrentHP;
                    savedCharacter = currentChar;
                }
            }

            if (savedCharacter == null)
                return null;

            return new List<DGWCharacter>() { savedCharacter };
        }

        /// <summary>
        /// Counts buffs with IsPositiveEffect false on each living ally and keeps the ally with the
        /// most, with ties keeping the earlier slot. The counter starts at -1, so the first ally is
        /// chosen even with zero debuffs, and the result is never null while any ally lives.
        /// </summary>
        private List<DGWCharacter> GetAllyWithNegativeEffect(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetAllAllies(caster);
            if (targetList == null)
                return null;

            int numMaxDebuff = -1;

            DGWCharacter savedCharacter = null;

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];
                int numDebuff = 0;
                for (int j = 0; j < currentChar.BuffSystem.BuffList.Count; j++)
                {
                    DGWBuff currentBuff = currentChar.BuffSystem.BuffList[j];
                    if (currentBuff.IsPositiveEffect == false)
                    {
                        numDebuff++;
                    }
                }

                if (numMaxDebuff < numDebuff)
                {
                    numMaxDebuff = numDebuff;
                    savedCharacter = currentChar;
                }
            }

            if (savedCharacter == null)
                return null;

            return new List<DGWCharacter>() { savedCharacter };
        }

        /// <summary>
        /// Returns only the first living ally in slot order whose class is neither HEALER nor
        /// MEZER.
        /// </summary>
        private List<DGWCharacter> GetAllyExceptHealerAndMezer(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = new List<DGWCharacter>();
            targetList = GetAllAllies(caster);
            if (targetList == null)
                return null;

            DGWCharacter savedCharacter = null;

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];
                if (currentChar.BaseDataCharacter.Class != BaseData.Character.ECLASS.HEALER &&
                    currentChar.BaseDataCharacter.Class != BaseData.Character.ECLASS.MEZER)
                {
                    savedCharacter = currentChar;
                    break;
                }
            }

            if (savedCharacter == null)
                return null;

            return new List<DGWCharacter>() { savedCharacter };
        }

        /// <summary>
        /// Returns all living healer opponents, unlike GetMezerOpponent, which stops at the first
        /// match.
        /// </summary>
        private List<DGWCharacter> GetHealerOpponent(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetAllOpponents(caster);
            if (targetList == null)
                return null;

            List<DGWCharacter> resultList = new List<DGWCharacter>();

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];
                if (currentChar.BaseDataCharacter.Class == BaseData.Character.ECLASS.HEALER)
                    resultList.Add(currentChar);
            }

            if (resultList.Count <= 0)
                return null;

            return resultList;
        }

        /// <summary>
        /// The row is chosen by MELNERIOTeam.IsFrontRow on the caster's slot. The caster is removed
        /// from that row's list, and null is returned if nobody else in the row is alive.
        /// </summary>
        private List<DGWCharacter> GetAlliesBesideMySelf(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = new List<DGWCharacter>();

            if (MELNERIOTeam.IsFrontRow(caster.Idx))
                targetList = GetFrontAllies(caster);
            else
                targetList = GetBackAllies(caster);

            if (targetList == null)
                return null;

            targetList.Remove(caster);

            if (targetList.Count <= 0)
                return null;

            return targetList;
        }

        /// <summary>
        /// Returns only the first living mezer opponent in slot order.
        /// </summary>
        private List<DGWCharacter> GetMezerOpponent(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = new List<DGWCharacter>();
            targetList = GetAllOpponents(caster);

            if (targetList == null)
                return null;

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];
                if (currentChar.BaseDataCharacter.Class == BaseData.Character.ECLASS.MEZER)
                    return new List<DGWCharacter>() { currentChar };
            }

            return null;
        }

        /// <summary>
        /// Returns the first dead character in the caster's own deck, in slot order, skipping null
        /// slots. Null if no character is dead.
        /// </summary>
        private List<DGWCharacter> GetDeadAlly(DGWCharacter caster)
        {
            for (int i = 0; i < caster.CurrentTeam.Deck.Length; i++)
            {
                DGWCharacter currentChar = caster.CurrentTeam.Deck[i];
                if (currentChar == null)
                    continue;

                if (currentChar.IsDead)
                    return new List<DGWCharacter>() { currentChar };
            }

            return null;
        }

        /// <summary>
        /// Keeps the living allies in the caster's row, treating any slot below 3 as front; the
        /// caster stays in the list if alive. Because filtering is done in place, the result can be
        /// an empty list rather than null.
        /// </summary>
        private List<DGWCharacter> GetOnSameRow(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = null;

            targetList = GetAllAllies(caster);
            if (targetList == null)
                return null;

            bool isFront = false;
            if (caster.Idx < 3)
                isFront = true;

            // The index advances only when an item is kept, because RemoveAt shifts the following
            // items down into slot i; the loops in GetClass and GetElementChar rely on the same
            // pattern.
            for (int i = 0; i < targetList.Count;)
            {
                DGWCharacter currentChar = targetList[i];

                bool isFront1 = false;
                if (currentChar.Idx < 3)
                    isFront1 = true;

                if (isFront != isFront1)
                    targetList.RemoveAt(i);
                else
                    i++;
            }

            return targetList;
        }

        /// <summary>
        /// Filters living allies or opponents in place down to one class and returns an empty list,
        /// not null, when some are alive but none match. The eight ally and enemy class rules all
        /// go through here.
        /// </summary>
        private List<DGWCharacter> GetClass(bool isAlly, BaseData.Character.ECLASS classValue, DGWCharacter caster)
        {
            List<DGWCharacter> targetList = null;

            if (isAlly)
                targetList = GetAllAllies(caster);
            else
                targetList = GetAllOpponents(caster);

            if (targetList == null)
                return null;

            for (int i = 0; i < targetList.Count;)
            {
                DGWCharacter currentChar = targetList[i];
                if (currentChar.BaseDataCharacter.Class != classValue)
                    targetList.RemoveAt(i);
                else
                    i++;
            }

            return targetList;
        }

        /// <summary>
        /// Finds the damaged ally with the lowest CurrentHP, then returns every living ally in that
        /// ally's row. If the lowest is in slot 4, the living members of slots 3 to 5 come back.
        /// Null when no ally is below max HP.
        /// </summary>
        private List<DGWCharacter> GetAllyWithLowestLowHP(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = null;

            targetList = GetAllAllies(caster);
            if (targetList == null)
                return null;

            int lowestHP = int.MaxValue;

            DGWCharacter savedCharacter = null;

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];
                if (currentChar.MaxHP > currentChar.CurrentHP && lowestHP > currentChar.CurrentHP)
                {
                    lowestHP = currentChar.CurrentHP;
                    savedCharacter = currentChar;
                }
            }

            if (savedCharacter == null)
                return null;

            bool isFront = false;
            if (savedCharacter.Idx < 3)
                isFront = true;

            if (isFront)
            {
                return FillAliveTargetIdx(caster.CurrentTeam.Side, EROW.FRONT);
            }

            return FillAliveTargetIdx(caster.CurrentTeam.Side, EROW.BACK);
        }

        private List<DGWCharacter> GetAllyHealer(DGWCharacter caster)
        {
            return GetClass(true, BaseData.Character.ECLASS.HEALER, caster);

        }

        private List<DGWCharacter> GetAllyMezer(DGWCharacter caster)
        {
            return GetClass(true, BaseData.Character.ECLASS.MEZER, caster);
        }

        private List<DGWCharacter> GetAllyDealer(DGWCharacter caster)
        {
            return GetClass(true, BaseData.Character.ECLASS.DEALER, caster);
        }

        private List<DGWCharacter> GetAllyTanker(DGWCharacter caster)
        {
            return GetClass(true, BaseData.Character.ECLASS.TANKER, caster);
        }

        private List<DGWCharacter> GetEnemyHealer(DGWCharacter caster)
        {
            return GetClass(false, BaseData.Character.ECLASS.HEALER, caster);
        }

        private List<DGWCharacter> GetEnemyMezer(DGWCharacter caster)
        {
            return GetClass(false, BaseData.Character.ECLASS.MEZER, caster);
        }

        private List<DGWCharacter> GetEnemyDealer(DGWCharacter caster)
        {
            return GetClass(false, BaseData.Character.ECLASS.DEALER, caster);
        }

        private List<DGWCharacter> GetEnemyTanker(DGWCharacter caster)
        {
            return GetClass(false, BaseData.Character.ECLASS.TANKER, caster);
        }

        /// <summary>
        /// Same in-place filtering as GetClass, but on the character's element; an empty list comes
        /// back when no living character matches.
        /// </summary>
        private List<DGWCharacter> GetElementChar(bool isAlly, BaseData.Character.EATTACK_TYPE3 typeVal, DGWCharacter caster)
        {
            List<DGWCharacter> targetList = null;

            if (isAlly)
                targetList = GetAllAllies(caster);
            else
                targetList = GetAllOpponents(caster);

            if (targetList == null)
                return null;

            for (int i = 0; i < targetList.Count; )
            {
                DGWCharacter currentChar = targetList[i];
                if (currentChar.BaseDataCharacter.Element != typeVal)
                    targetList.RemoveAt(i);
                else
                    i++;
            }

            return targetList;
        }

        private List<DGWCharacter> GetAllyWaterChar(DGWCharacter caster)
        {
            return GetElementChar(true, BaseData.Character.EATTACK_TYPE3.WATER, caster);
        }

        private List<DGWCharacter> GetAllyWoodChar(DGWCharacter caster)
        {
            return GetElementChar(true, BaseData.Character.EATTACK_TYPE3.TREE, caster);
        }

        private List<DGWCharacter> GetAllyLightChar(DGWCharacter caster)
        {
            return GetElementChar(true, BaseData.Character.EATTACK_TYPE3.LIGHT, caster);
        }

        private List<DGWCharacter> GetAllyDarkChar(DGWCharacter caster)
        {
            return GetElementChar(true, BaseData.Character.EATTACK_TYPE3.DARKNESS, caster);
        }

        private List<DGWCharacter> GetAllyFireChar(DGWCharacter caster)
        {
            return GetElementChar(true, BaseData.Character.EATTACK_TYPE3.FIRE, caster);
        }

        /// <summary>
        /// Returns the slot directly behind the caster: front slot i maps to back slot i + 3, so a
        /// caster in slot 1 looks at slot 4. Null for a back-row caster or an empty or dead slot.
        /// </summary>
        private List<DGWCharacter> GetBackAlly(DGWCharacter caster)
        {
            if (caster.Idx >= 3)
                return null;

            DGWCharacter targetChar = caster.CurrentTeam.Deck[caster.Idx + 3];
            if (targetChar == null)
                return null;

            if (targetChar.IsDead)
                return null;

            return new List<DGWCharacter>() { targetChar };
        }

        /// <summary>
        /// Mirror of GetBackAlly: back slot i maps to front slot i - 3, and a front-row caster gets
        /// null.
        /// </summary>
        private List<DGWCharacter> GetFrontAlly(DGWCharacter caster)
        {
            if (caster.Idx < 3)
                return null;

            DGWCharacter targetChar = caster.CurrentTeam.Deck[caster.Idx - 3];
            if (targetChar == null)
                return null;

            if (targetChar.IsDead)
                return null;

            return new List<DGWCharacter>() { targetChar };
        }

        /// <summary>
        /// Returns the character behind the caster only if it is a DEALER; the healer and mezer
        /// variants below differ only in the class tested.
        /// </summary>
        private List<DGWCharacter> GetBackDealer(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetBackAlly(caster);
            if (targetList == null)
                return null;

            if (targetList[0].BaseDataCharacter.Class != BaseData.Character.ECLASS.DEALER)
                return null;

            return targetList;
        }

        private List<DGWCharacter> GetBackHealer(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetBackAlly(caster);
            if (targetList == null)
                return null;

            if (targetList[0].BaseDataCharacter.Class != BaseData.Character.ECLASS.HEALER)
                return null;

            return targetList;
        }

        private List<DGWCharacter> GetBackMezer(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetBackAlly(caster);
            if (targetList == null)
                return null;

            if (targetList[0].BaseDataCharacter.Class != BaseData.Character.ECLASS.MEZER)
                return null;

            return targetList;
        }

        /// <summary>
        /// Picks the highest Defense among living opponents, with ties keeping the earlier slot.
        /// The list from FillAliveTargetIdx is cleared and reused to hold the single result.
        /// </summary>
        private List<DGWCharacter> GetBiggestDefenseEnemy(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetAllOpponents(caster);
            if (targetList == null)
                return null;

            DGWCharacter selectedChar = null;

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];

                if (selectedChar == null)
                {
                    selectedChar = currentChar;
                }
                else
                {
                    if (selectedChar.Defense < currentChar.Defense)
                    {
                        selectedChar = currentChar;
                    }
                }
            }

            targetList.Clear();
            targetList.Add(selectedChar);
            return targetList;
        }

        /// <summary>
        /// Same scan as GetBiggestDefenseEnemy, comparing Attack instead.
        /// </summary>
        private List<DGWCharacter> GetBiggestAttackEnemy(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetAllOpponents(caster);
            if (targetList == null)
                return null;

            DGWCharacter selectedChar = null;

            for (int i = 0; i < targetList.Count; i++)
            {
                DGWCharacter currentChar = targetList[i];

                if (selectedChar == null)
                {
                    selectedChar = currentChar;
                }
                else
                {
                    if (selectedChar.Attack < currentChar.Attack)
                    {
                        selectedChar = currentChar;
                    }
                }
            }

            targetList.Clear();
            targetList.Add(selectedChar);
            return targetList;
        }

        /// <summary>
        /// Returns the ally directly in front of a back-row caster, and only if its class is
        /// TANKER.
        /// </summary>
        private List<DGWCharacter> GetAllyFrontTanker(DGWCharacter caster)
        {
            List<DGWCharacter> targetList = GetFrontAlly(caster);
            if (targetList == null)
                return null;

            if (targetList[0].BaseDataCharacter.Class != BaseData.Character.ECLASS.TANKER)
                return null;

            return targetList;
        }
    }
}
