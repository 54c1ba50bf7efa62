/*
 * Runs the turn-based battle rules for one game: it builds the player's team from the selected
 * deck, builds one enemy team per round, and places them on a DGWGameSimulation as ActiveTeam[0]
 * (player, right) and ActiveTeam[1] (enemy, left). Subclasses call Init, then CreatePlayer and
 * CreateEnemyTeam, then ResetRound for each round. During play, AttackAction and HealAction
 * resolve a single hit or heal into a DGWAffectData and write HP back to the characters.
 * FinishedAction counts the actions taken and ends a turn once every living unit has acted.
 * DGWZoneConditionManager holds timed zone buffs that count down once per turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Abstract base for each game mode; subclasses supply enemy setup, death handling, the admin
	/// factor and gold conversion. One instance is exposed through the static Instance, set in
	/// Init.
	/// </summary>
	public abstract class DGWGameRule : DGWMsgListener
    {
        public enum GameType
        {
            Invalid = 0,
            Adventure,
            Cinematic,
            FriendHelp,
            PVP,
            Daily,
            Hades,
            Honor,
            Equip,
            SandbagBoss
        }

        /// <summary>
        /// CurrentGameResult returns Invalid, not NotOverYet, while the battle is still running.
        /// </summary>
        public enum GameResult
        {
            Invalid = 0,
            Win,
            Lost,
            TurnOver,
            NotOverYet
        }

        public DGWGameRewardManager RewardManager
        {
            get { return _gameReward; }
        }

        public DGWGameRule.GameType gameType
        {
            get { return _gameType; }
        }

        protected DGWGameRule.GameType _gameType;

        /// <summary>
        /// LeftTeam holds the enemy after ResetRound, so an emptied left side is a Win. That check
        /// runs first, so when both sides are wiped out the result is Win, not Lost. A turn-out
        /// counts only while both sides still have living units.
        /// </summary>
        public DGWGameRule.GameResult CurrentGameResult
        {
            get
            {
                if (this.LeftTeam.GetAliveCount() <= 0)
                {
                    return DGWGameRule.GameResult.Win;
                }
                if (this.RightTeam.GetAliveCount() <= 0)
                {
                    return DGWGameRule.GameResult.Lost;
                }
                if (this.RemainingTurns <= 0)
                {
                    return DGWGameRule.GameResult.TurnOver;
                }
                return DGWGameRule.GameResult.Invalid;
            }
        }

        private int _currentRound;

        protected int _itemCount;

        public int ItemCount
        {
            get { return _itemCount; }
            set { _itemCount = value; }
        }

        protected int _goldCount;

        public int GoldCount
        {
            get { return _goldCount; }
            set { _goldCount = value; }
        }

        /// <summary>
        /// Collects the affect data that listeners return on action-finished and turn-decreased
        /// messages; this class only appends to it.
        /// </summary>
        private List<DGWAffectData> _turnFinishedAffectData = new List<DGWAffectData>();

        public List<DGWAffectData> TurnFinishedAffectData
        {
            get { return _turnFinishedAffectData; }
        }

        protected int _totalRound;

        public int TotalRound
        {
            get { return _totalRound; }
        }

        /// <summary>
        /// Stays at the (-1, -1, NONE) key until Init copies SelfInfo's selected dungeon.
        /// </summary>
        private BaseData.PvEDungeon.Key _selectedDungeonKey
            = new BaseData.PvEDungeon.Key(-1, -1, BaseData.PvEDungeon.EDIFFICULTY.NONE);

        public BaseData.PvEDungeon.Key SelectedDungeonKey
        {
            get { return _selectedDungeonKey; }
        }

        protected MELNERIOTeam _playerTeam;

        protected List<MELNERIOTeam> _enemyTeamList = new List<MELNERIOTeam>();

        public List<MELNERIOTeam> EnemyTeamList
        {
            get { return _enemyTeamList; }
        }

        public int CurrentRound
        {
            get { return _currentRound; }
            set { _currentRound = value; }
        }

        private int _remainingTurns;

        public int RemainingTurns
        {
            get { return _remainingTurns; }
            // Any write, including the decrement in DecreaseTurnCount, also zeroes the per-turn
            // action counter, so a new turn always starts counting from zero.
            set
            {
                _remainingTurns = value;
                _currentActionCount = 0;
            }
        }

        private DGWGameRewardManager _gameReward = new DGWGameRewardManager();

        private UserGameInfo _playerInfo = new UserGameInfo();

        private SelfInfo.DeckName _useDeckName;

        public UserGameInfo PlayerInfo
        {
            get { return _playerInfo; }
        }

        public MELNERIOTeam PlayerTeam
        {
            get { return _playerTeam; }
        }

        /// <summary>
        /// Same slot as LeftTeam, but guarded against a null simulator; RightTeam and LeftTeam read
        /// _simulator directly and need Init to have run.
        /// </summary>
        public MELNERIOTeam EnemyTeam
        {
            get
            {
                if (this._simulator == null)
                {
                    return null;
                }
                return this._simulator.ActiveTeam[1];
            }
        }

        public MELNERIOTeam RightTeam
        {
            get { return _simulator.ActiveTeam[0]; }
        }

        public MELNERIOTeam LeftTeam
        {
            get { return _simulator.ActiveTeam[1]; }
        }

        public SelfInfo.BattleItemList _playerBattleItem;

        /// <summary>
        /// Assigned in Init and cleared in OnDestroy, so Instance is null outside that window.
        /// </summary>
        protected static DGWGameRule _singleton;

        public static DGWGameRule Instance
        {
            get { return _singleton; }
        }

        protected int _maxRound;

        public int MAX_ROUND
        {
            get { return _maxRound; }
        }

        public abstract void CalculateAllRoundItemToGold();

        private DGWGameSimulation _simulator;

        public DGWGameSimulation Simulator
        {
            get { return _simulator; }
        }

        /// <summary>
        /// Index 1 is the left (enemy) slot and index 0 the right (player) slot, which matches the
        /// Side values set in CreateEnemyTeam and CreatePlayer.
        /// </summary>
        public void SetLeftAndRightTeam(MELNERIOTeam left, MELNERIOTeam right)
        {
            _simulator.ActiveTeam[1] = left;
            _simulator.ActiveTeam[0] = right;
        }

        protected void SetLeftTeam(MELNERIOTeam left)
        {
            _simulator.ActiveTeam[1] = left;
        }

        protected void SetRightTeam(MELNERIOTeam right)
        {
            _simulator.ActiveTeam[0] = right;
        }

        /// <summary>
        /// The simulator must exist before any team setter is used, and SetPlayerInfo reads
        /// _useDeckName, so SetUsedDeckName has to be called before Init. Otherwise the deck name
        /// keeps the enum's default value.
        /// </summary>
        protected void Init()
        {
            _singleton = this;
            _simulator = new DGWGameSimulation();
            _simulator.InitializeSimulator();
            SetDungeonKey();
            SetPlayerInfo();

            ItemCount = 0;
            GoldCount = 0;

            _currentRound = 0;
        }

        /// <summary>
        /// Clears the static instance before shutting down the simulator; it assumes Init ran,
        /// because _simulator is dereferenced without a check.
        /// </summary>
        protected void OnDestroy()
        {
            _singleton = null;
            _simulator.OnDestroy();
        }

        protected bool isTimePaused = false;

        /// <summary>
        /// While paused, neither team's time advances. Otherwise the left team is updated before
        /// the right, and a null team slot is skipped.
        /// </summary>
        public virtual void UpdateTime(float timeDelta)
        {
            if (isTimePaused) return;
            if (_simulator.ActiveTeam[1] != null)
            {
                _simulator.ActiveTeam[1].UpdateTime(timeDelta);
            }
            if (_simulator.ActiveTeam[0] != null)
            {
                _simulator.ActiveTeam[0].UpdateTime(timeDelta);
            }
        }

        public bool IsTimePaused()
        {
            return isTimePaused;
        }

        public void PauseTime()
        {
            isTimePaused = true;
        }

        public void ResumeTime()
        {
            isTimePaused = false;
        }

        public abstract void OnUnitDeath(DGWAffectData affectData);

        public abstract float GetAdminFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo);

        /// <summary>
        /// _currentRound indexes _enemyTeamList, so CreateEnemyTeam must already have added at
        /// least _currentRound + 1 teams. Assigning RemainingTurns also resets the action counter
        /// before the battle-start message goes out.
        /// </summary>
        public void ResetRound()
        {
            SetLeftAndRightTeam(_enemyTeamList[_currentRound], _playerTeam);
            RemainingTurns = GetRoundTurn(_currentRound);

            EnemyTeam.ResetToGlobalCoolTime();
            PlayerTeam.ResetSpeedValue();
            PlayerTeam.ResetRemoveInsanityDebuff();

            SendBattleStart();
        }

        /// <summary>
        /// Returns 0 when BaseData has no round entry, which makes CurrentGameResult report
        /// TurnOver right away unless a side is already wiped out.
        /// </summary>
        protected int GetRoundTurn(int round)
        {
            BaseData.BaseRound res = global::Singleton<BaseData>.Instance.GetBasePvERound(_selectedDungeonKey, round);

            if (res == null)
            {
                return 0;
            }

            return res.MaxTurn;
        }

        /// <summary>
        /// Zone conditions count down first, then the turn counter drops; the setter clears the
        /// action count. After that the subclass hook runs and the turn-decreased message is sent,
        /// so listeners see the new RemainingTurns.
        /// </summary>
        private int DecreaseTurnCount()
        {
            _zConditionManager.OnZoneTurnCountDown();

            RemainingTurns--;
            DecreaseTurnAction();
            DGWMessage msg = DGWMsgSender.SendTurnDecreased();

            // Effects returned by listeners at turn end are kept for the caller to process later.
            if (0 < msg.turnFinishedAffectData.Count)
            {
                Debug.Log("TurnFinishedHassomething!!!");
                _turnFinishedAffectData.AddRange(msg.turnFinishedAffectData);
            }
            return RemainingTurns;
        }

        protected virtual void DecreaseTurnAction()
        {
        }

        public virtual void CalculateRoundRewardGold() { }

        private void SetDungeonKey()
        {
            this._selectedDungeonKey = SelfInfo.Instance.SelDungeonKey;
        }

        public void SetUsedDeckName(SelfInfo.DeckName deckName)
        {
            _useDeckName = deckName;
        }

        /// <summary>
        /// Looks up the chosen deck by _useDeckName and uses its selected slot both for the
        /// character deck and for the team-effect list. Master data is loaded only for DECK_NORMAL
        /// and stays null for every other deck, and CreatePlayer then skips the master ability.
        /// </summary>
        private void SetPlayerInfo()
        {
            SelfInfo.HeroDeckInfo deckInfo = SelfInfo.Instance.HeroDeckInfoList[_useDeckName];
            SelfInfo.MasterData masterData = null;
            if (_useDeckName == SelfInfo.DeckName.DECK_NORMAL)
            {
                masterData = SelfInfo.Instance.GetMasterDataBySlot(deckInfo.SelCharDeckIdx);
            }
            _playerInfo.SetUserInfo(deckInfo.CharDeckList[deckInfo.SelCharDeckIdx],
                                    masterData,
                                    SelfInfo.Instance.GetFaceCharacter().ID,
                                    SelfInfo.Instance.UserInfo.Nick,
                                    SelfInfo.Instance.UserInfo.Lv,
                                    SelfInfo.Instance.UserInfo.MyTeamEffectInfoList[_useDeckName][deckInfo.SelCharDeckIdx]);
            _playerBattleItem = SelfInfo.Instance.BattleItems;
        }

        /// <summary>
        /// Builds the player team on Side 0 from deck slots 0 through 5, skipping empty slots. Each
        /// character keeps its slot index as its team position, so the enumeration order of the
        /// dictionary does not change placement.
        /// </summary>
        protected void CreatePlayer()
        {
            MELNERIOTeam team = new MELNERIOTeam();
            team.Side = 0;
            team.TeamEffectID = _playerInfo._teamEffectID;

            Dictionary<int, SelfInfo.Character> characterDictionary = new Dictionary<int, SelfInfo.Character>();

            for (int i = 0; i < 6; ++i)
            {
                SelfInfo.Character tempChar = _playerInfo._charDeck.GetCharacter(i);
                if (tempChar != null)
                {
                    characterDictionary[i] = tempChar;
                }
            }

            SelfInfo.Character tempC = null;
            BaseData.MasterAbilityTableData mstAbilityTableData = null;
            int abilityValue = 0;

            // Only the first master ability id is read.
            if (_playerInfo._masterData != null)
            {
                int abilityID = _playerInfo._masterData.abilityIds[0].id;
                mstAbilityTableData = global::Singleton<BaseData>.Instance.GetMasterAbilityData(abilityID);
            }

            System.Collections.IDictionaryEnumerator it = characterDictionary.GetEnumerator();
            while (it.MoveNext())
            {
                DGWCharacter character = new DGWCharacter();
                tempC = it.Value as SelfInfo.Character;
                abilityValue = 0;

                // The bonus goes only to characters whose AttackType3 equals the ability's sub
                // type, and only when the main type is 1. Every other character is initialized
                // with 0, which CalcDefenderDamage treats as having no master override.
                if (mstAbilityTableData != null && mstAbilityTableData.MasterAbilityMainType == 1)
                {
                    if (tempC.tableData.AttackType3 == (BaseData.Character.EATTACK_TYPE3)mstAbilityTableData.MasterAbilitySubType)
                    {
                        abilityValue = mstAbilityTableData.MasterAbilityValue;
                    }
                }

                character.Initialize(it.Value as SelfInfo.Character, true, abilityValue);
                team.AddCharacterToTeam(character, (int)it.Key);
            }

            // The original deck is saved and the first cool times are set only after every
            // character has been added.
            _playerTeam = team;
            _playerTeam.SaveOriginalDeckInfo();
            _playerTeam.InitializeFirstCoolTime();
        }

        /// <summary>
        /// Enemy characters never get a master ability value. The subclass hook runs before
        /// SaveOriginalDeckInfo, so its changes become part of the saved state. The list position
        /// this team ends up at is the round index ResetRound uses.
        /// </summary>
        protected void CreateEnemyTeam(Dictionary<int, SelfInfo.Character> characterDictionary)
        {
            MELNERIOTeam team = new MELNERIOTeam();
            team.Side = 1;

            System.Collections.IDictionaryEnumerator it = characterDictionary.GetEnumerator();
            while (it.MoveNext())
            {
                DGWCharacter character = new DGWCharacter();
                character.Initialize(it.Value as SelfInfo.Character, false, 0);
                team.AddCharacterToTeam(character, (int)it.Key);
            }

            this.EnemyTeamCustomSetting(team);
            team.SaveOriginalDeckInfo();
            team.InitializeFirstCoolTime();
            _enemyTeamList.Add(team);
        }

        protected abstract void EnemyTeamCustomSetting(MELNERIOTeam enemyTeam);

        /// <summary>
        /// Ignored until CreatePlayer has built the team.
        /// </summary>
        public void SetPlayerTactics(BaseData.SkillTactics.ETYPE tacticType)
        {
            if (_playerTeam == null)
            {
                return;
            }
            _playerTeam.Tactic = tacticType;
        }

        /// <summary>
        /// Damage is Attack times the ATT factor, times (1 + crit / 100), times a random value from
        /// 0.9 to 1.1. For example, Attack 100, factor 1 and a 50 crit range give about 150,
        /// somewhere between 135 and 165.
        /// </summary>
        protected virtual int CalcAttackerDamage(DGWCharacter caster, DGWCharacter victim, out float criticalRange, DGWEtcInfo etcInfo, Boolean isPerfectGuard = false)
        {
            float damage = 0f;
            criticalRange = 0f;
            int criticalTrigger = 0;
            // Under perfect guard the trigger stays 0, so the comparison below can pass only if
            // Util.Rand100 yields a negative value. The chance is clamped to 0 through 100 before
            // rounding.
            if (isPerfectGuard == false)
                criticalTrigger = Util.RoundToInt(Util.BoundIn(caster.CriticalTrigger + caster.GetFactor(BuffData.Factor.Type.CT, etcInfo), 0, 100));

            if (criticalTrigger > Util.Rand100())
            {
                criticalRange = Util.RoundToInt(caster.CriticalRange + caster.GetFactor(BuffData.Factor.Type.CR, etcInfo));
            }
            float attackFactor = caster.GetFactor(BuffData.Factor.Type.ATT, etcInfo);
            // criticalRange is left at 0 when the crit roll fails, which is how AttackAction tells
            // that no critical hit happened.
            damage = caster.Attack * attackFactor * (1f + criticalRange / 100f) * DGWGameSimulation.Range(0.9f, 1.1f);
            return Util.RoundToInt(damage);
        }

        /// <summary>
        /// Turns the attacker-side number into final damage. It applies evasion, then divides by
        /// defence with a 500 scale, then multiplies by the elemental natural factor and the skill
        /// damage-rate factors. The result is never below 1.
        /// </summary>
        protected virtual int CalcDefenderDamage(DGWCharacter caster, DGWCharacter victim, int attackSideDamage, out float evasionRange, bool ignoreDefence, DGWEtcInfo etcInfo)
        {
            float damage = attackSideDamage;
            evasionRange = 0f;
            float evaRand = 0f;

            evaRand = DGWGameSimulation.Range(0f, 100f);

            // The ET factor adds flat points, and ETFactor then scales that sum. For example, 20
            // plus a 0.5 ETFactor gives 30, which is then clamped to 0 through 100.
            int victimEvation = victim.EvasionTrigger + (int)victim.GetFactor(BuffData.Factor.Type.ET, etcInfo);
            victimEvation += (int)(victimEvation * victim.GetFactor(BuffData.Factor.Type.ETFactor, etcInfo));
            victimEvation = Util.RoundToInt(Util.BoundIn(victimEvation, 0, 100));
            // A successful evasion roll is followed by a second roll against the caster's
            // accuracy. If accuracy wins, the damage is halved (evasionRange 50); if not, it is
            // cut to zero (evasionRange 100). A full evade still returns 1, because of the minimum
            // at the end.
            if (evaRand < victimEvation)
            {
                evaRand = DGWGameSimulation.Range(0f, 100f);
                int accuracy = Util.RoundToInt(Util.BoundIn(caster.Accuracy + caster.GetFactor(BuffData.Factor.Type.ACC, etcInfo), 0, 100));

                if (evaRand < accuracy)
                {
                    evasionRange = 50f;
                    Debug.LogWarning("CalcDefenderDamage : Evasion - Miss");
                }
                else
                {
                    evasionRange = 100f;
                    Debug.LogWarning("CalcDefenderDamage : Evasion - Perfect Evade");
                }
            }

            // ignoreDefence drops both base defence and the front-row bonus to 0, leaving only the
            // constant below as the divisor.
            float victimDefenceFactorByAliveHeroInFrontOfVictim = CalcDefenceFactorByAliveHeroInFrontOfVictim(victim);
            float victimDefence = ignoreDefence == false ? victim.Defense + victimDefenceFactorByAliveHeroInFrontOfVictim : 0;
            float victimDefenceFactor = victim.GetFactor(BuffData.Factor.Type.DEF, etcInfo);
            // The DEF multiplier is clamped to 0 through 16, so a negative factor cannot turn
            // defence negative.
            victimDefenceFactor = Mathf.Clamp(victimDefenceFactor, 0, 16);

            float victimDef = victimDefence * victimDefenceFactor;
            // With constaValue written as c, defence 100 and a DEF factor of 1 give a divisor of
            // 100 + c. The floor keeps the divisor at least 1 + c even when defence is 0.
            victimDef = victimDef + EnterPrototypeSimulation.constaValue;
            victimDef = Mathf.Max(1 + EnterPrototypeSimulation.constaValue, victimDef);
            float attackerDamage = damage * (1f - evasionRange / 100f);
            float victimDefencePoint = victimDef * DGWGameSimulation.Range(0.9f, 1.1f);

            // For example, 150 attacker damage against a divisor of 100 + c gives about 150 / (100
            // + c) * 500, before the element and skill factors are applied.
            damage = attackerDamage / victimDefencePoint * 500f;
            float attDefRate = Singleton<BaseData>.Instance.GetNaturalFactor(caster.BaseDataCharacter.AttackType3, victim.BaseDataCharacter.AttackType3);
            // A nonzero master ability value replaces the caster's own attack type in the element
            // lookup.
            if (caster.MasterAbilityValue != 0)
            {
                attDefRate = Singleton<BaseData>.Instance.GetNaturalFactor((BaseData.Character.EATTACK_TYPE3)caster.MasterAbilityValue, victim.BaseDataCharacter.AttackType3);
            }
            damage *= attDefRate;

            // The caster's source factor and the victim's destination factor are added onto 1, and
            // the total is floored at 0. So 0.2 and -0.5 give 0.7, and -1.5 gives 0.
            float finalDMGRateBySkill = 1f + caster.GetFactor(BuffData.Factor.Type.FinalDMGFactorSrc, etcInfo);
            finalDMGRateBySkill += victim.GetFactor(BuffData.Factor.Type.FinalDMGFactorDest, etcInfo);
            finalDMGRateBySkill = Mathf.Max(0F, finalDMGRateBySkill);

            damage *= finalDMGRateBySkill;

            int value = Mathf.Max(Util.RoundToInt(damage), 1);

            return value;
        }

        protected virtual float CalcDefenceFactorByAliveHeroInFrontOfVictim(DGWCharacter victim)
        {
            // The unit three slots before the victim is treated as standing in front of it. For
            // example, a victim at index 4 checks index 1. Indexes 0 through 2 have no front unit
            // and get no bonus.
            int frontIdx = victim.Idx - 3;

            if (frontIdx < 0 || frontIdx > 6)
            {
                return 0f;
            }

            DGWCharacter frontHero = victim.CurrentTeam.Deck[frontIdx];

            if (frontHero == null)
            {
                return 0f;
            }

            if (frontHero.IsDead)
            {
                return 0f;
            }

            // The constant is a percentage of the victim's own base defence. A constant of 10 with
            // Defense 80 adds 8. A dead or empty front slot adds nothing.
            float plusFactor = Singleton<BaseData>.Instance.GetConstantValue("PlusDefenceValueByAliveHeroInFrontOfVictim", 0) * 0.01f;
            float plusDefenceValue = victim.Defense * plusFactor;
            return plusDefenceValue;
        }

        /// <summary>
        /// Scales the incoming amount by 1 plus the caster's HLSRC factor and the target's HLDESC
        /// factor, truncates it, and floors it at 1. For example, 100 with 0.2 and 0.1 gives 130.
        /// </summary>
        protected virtual int CalcHealingValue(DGWCharacter caster, DGWCharacter victim, int attackSideDamage, DGWEtcInfo etcInfo)
        {
            float fromHealingFactor = caster.GetFactor(BuffData.Factor.Type.HLSRC, etcInfo);
            float toHealingFactor = victim.GetFactor(BuffData.Factor.Type.HLDESC, etcInfo);
            int healingValue = (int)(attackSideDamage * (1f + fromHealingFactor + toHealingFactor));
            int value = Mathf.Max(Util.RoundToInt(healingValue), 1);
            return value;
        }

        /// <summary>
        /// Uses the attacker-side formula, including its random crit and variance, then truncates
        /// after the multiplier; victim defence is not applied here.
        /// </summary>
        public virtual int CalcDotDamageValue(DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo, float multiplierDotDamageFactor)
        {
            float critical = 0f;
            int damage = CalcAttackerDamage(caster, victim, out critical, etcInfo);
            int dotDamage = (int)(damage * multiplierDotDamageFactor);

            return dotDamage;
        }

        /// <summary>
        /// Returns true only when the victim has a GivMyDmgToTanker buff and a teammate tanker is
        /// found; etcInfo.Victim is then redirected to that tanker. In the other branch, a
        /// different index from GetNewTargetIdx marks the affect data as a sacrifice but still
        /// returns false, so AttackAction keeps hitting the original victim.
        /// </summary>
        protected virtual bool IsTankerSacrifice(DGWAffectData affectData, DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo)
        {
            DGWCharacter tanker = null;
            if (victim.BuffSystem.HasBuff(BuffData.Factor.Type.GivMyDmgToTanker) == true)
            {
                tanker = victim.CurrentTeam.FindTankerFromTeamExceptMe(victim);
            }

            if (tanker != null)
            {
                etcInfo.Victim = tanker;

                affectData.tanker = tanker;
                affectData.IsSacrifice = true;
                return true;
            }
            else
            {
                DGWCharacter tankerTarget = null;
                int newTargetIdx = -1;
                newTargetIdx = victim.CurrentTeam.GetNewTargetIdx(caster.Idx, victim.Idx);

                if (newTargetIdx != victim.Idx)
                {
                    tankerTarget = DGWGameSimulation.Instance.GetCharByIdx(victim.CurrentTeam.Side, newTargetIdx);
                    affectData.tanker = tankerTarget;
                    affectData.IsSacrifice = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any positive PerfectGuard factor on the victim sets the flag; AttackAction reads the
        /// flag instead of the return value.
        /// </summary>
        protected virtual bool IsVictimPerfectGuard(DGWAffectData affectData, DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo)
        {
            float perfectGuardFactorValue = victim.GetFactor(BuffData.Factor.Type.PerfectGuard, etcInfo);

            if (perfectGuardFactorValue > 0f)
            {
                affectData.IsPerfectGuard = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the flag that stops reflect and DoT damage from lowering the caster's HP.
        /// </summary>
        protected virtual bool IsCasterPerfectGuard(DGWAffectData affectData, DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo)
        {
            float perfectGuardFactorValue = caster.GetFactor(BuffData.Factor.Type.PerfectGuard, etcInfo);

            if (perfectGuardFactorValue > 0f)
            {
                affectData.IsShooterPerfectGuard = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reflection is the victim's flat REFDMG plus REFDMGPERC times the damage dealt. For
        /// example, 10 plus 0.2 times 100 gives 30. The caster's HP drops by 30, and the caster is
        /// marked dead when that reaches 0 or less.
        /// </summary>
        protected virtual int ReflectionDamage(DGWAffectData affectData, DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo, int damage, int casterHP)
        {
            int afterCasterHP = casterHP;
            int reflectionDamage = (int)victim.GetFactor(BuffData.Factor.Type.REFDMG, etcInfo);
            int reflectionPercentageDamage = (int)(damage * victim.GetFactor(BuffData.Factor.Type.REFDMGPERC, etcInfo));
            int finalDamage = reflectionDamage + reflectionPercentageDamage;

            if (finalDamage > 0)
            {
                // A perfect-guarding caster takes no HP loss, but the reflect is still recorded
                // with its value for display.
                if (!affectData.IsShooterPerfectGuard)
                {
                    afterCasterHP = afterCasterHP - finalDamage;
                }

                if (afterCasterHP <= 0)
                {
                    affectData.ShooterDeath = DGWAffectData.DeathMethod.WithReflectDamage;
                }
                affectData.IsReflect = true;
                affectData.ReflectValue = finalDamage;
                affectData.ShooterCurrentHPValueByReflect = afterCasterHP;
                affectData.ShooterMaxHPValueByReflect = caster.MaxHP;
            }

            return afterCasterHP;
        }

        /// <summary>
        /// Skipped when the caster has already died this action. Otherwise it heals MaxHP times the
        /// RecoverHPByAttack ratio, truncated. For example, 1000 times 0.05 gives 50, with no cap
        /// applied here.
        /// </summary>
        protected virtual int ApplyAbsorb(DGWAffectData affectData, DGWCharacter caster, DGWEtcInfo etcInfo, int casterHP)
        {
            int afterCasterHP = casterHP;

            if (affectData.ShooterDeath == DGWAffectData.DeathMethod.NotDead)
            {
                float absorbRatio = caster.GetFactor(BuffData.Factor.Type.RecoverHPByAttack, etcInfo);

                if (absorbRatio > 0f)
                {
                    int absorb = (int)(caster.MaxHP * absorbRatio);
                    affectData.IsAbsorb = true;
                    affectData.AbsorbValue = absorb;
                    afterCasterHP = casterHP + absorb;
                    affectData.ShooterCurrentHPValueByAbsorb = afterCasterHP;
                    affectData.ShooterMaxHPValueByAbsorb = caster.MaxHP;
                }
            }

            return afterCasterHP;
        }

        /// <summary>
        /// The caster takes its active DoT ticks when it acts, unless it has already died this
        /// action. A perfect guard records the DoT but keeps HP unchanged.
        /// </summary>
        protected virtual int ApplyDotDamage(DGWAffectData affectData, DGWCharacter caster, int casterHP)
        {
            int afterCasterHP = casterHP;

            if (affectData.ShooterDeath == DGWAffectData.DeathMethod.NotDead)
            {
                int dotDamageValue = 0;

                List<DGWCharacter.DOTType> dotTypeList = caster.CalculateOnCharActiveDOT(out dotDamageValue);

                if (dotDamageValue > 0)
                {
                    affectData.IsDot = true;

                    affectData.DOTDamageValue = dotDamageValue;

                    if (!affectData.IsShooterPerfectGuard)
                    {
                        afterCasterHP -= dotDamageValue;
                    }

                    if (afterCasterHP <= 0)
                    {
                        affectData.ShooterDeath = DGWAffectData.DeathMethod.WithDOT;
                    }

                    affectData.ShooterCurrentHPValueByDOT = afterCasterHP;

                    affectData.ShooterMaxHPValueByDOT = caster.MaxHP;

                    affectData.DOTTypeList = dotTypeList;
                }
            }

            return afterCasterHP;
        }

        /// <summary>
        /// AH is a percentage of MaxHP. For example, 5 with MaxHP 1000 heals 50. It is skipped if
        /// the caster died earlier in the action.
        /// </summary>
        protected virtual int ApplyDotHeal(DGWAffectData affectData, DGWCharacter caster, DGWEtcInfo etcInfo, int casterHP)
        {
            int afterCasterHP = casterHP;

            if (affectData.ShooterDeath == DGWAffectData.DeathMethod.NotDead)
            {
                float autoHealValue = caster.GetFactor(BuffData.Factor.Type.AH, etcInfo);
                if (autoHealValue > 0f)
                {
                    float heal = caster.MaxHP * (autoHealValue * 0.01f);
                    afterCasterHP = afterCasterHP + (int)heal;
                    affectData.AutoHealValue = (int)heal;
                    affectData.ShooterCurrentHPValueByAutoHeal = afterCasterHP;
                    affectData.ShooterMaxHPValueByAutoHeal = caster.MaxHP;
                }
            }

            return afterCasterHP;
        }

        /// <summary>
        /// The single point where results are written back; subclasses can override it to intercept
        /// HP changes.
        /// </summary>
        protected virtual void SetHP(DGWCharacter character, DGWCharacter attacker, int hp)
        {
            character.SetHP(attacker, hp);
        }

        /// <summary>
        /// DecreaseTurnCount counts these zones down once per turn.
        /// </summary>
        public DGWZoneConditionManager _zConditionManager = new DGWZoneConditionManager();

        /// <summary>
        /// Resolves one hit, reading HP once at the start and writing it back once at the end.
        /// Between those, it applies sacrifice redirection, perfect guard or evade, then
        /// caster-side effects, then victim damage. Skill-driven actions skip sacrifice, reflect,
        /// absorb, counter and the caster's DoT and auto-heal.
        /// </summary>
        public void AttackAction(DGWAffectData affectData, DGWCharacter caster, DGWCharacter victim, DGWEtcInfo etcInfo, float damageFactor, bool ignoreDefence, bool isCountering)
        {
            bool isActiveSkillAction = etcInfo.type == DGWEtcInfo.Type.UsingSkill;
            DGWCharacter victimCharacterForAlliance = victim;

            float criticalRange = 0f;
            float evasionRange = 0f;
            int finalAttackerSideDamage = 0;
            bool victimSacrifice = false;
            float victimBeSacrificedDamageFactor = 0f;

            // On redirection the tanker takes the hit, and the damage is scaled by the victim's
            // GivMyDmgToTanker factor further down.
            if (isActiveSkillAction == false && IsTankerSacrifice(affectData, caster, victim, etcInfo))
            {
                victimSacrifice = true;
                victimBeSacrificedDamageFactor = victim.GetFactor(BuffData.Factor.Type.GivMyDmgToTanker, etcInfo);
                victimCharacterForAlliance = affectData.tanker;
            }

            /// Is Perfect Guard
            IsVictimPerfectGuard(affectData, caster, victimCharacterForAlliance, etcInfo);

            // Both HP values are snapshots; every step below changes these locals, and SetHP
            // commits them at the end.
            int casterHP = caster.CurrentHP;
            int victimHP = victimCharacterForAlliance.CurrentHP;

            // Any factor other than 1 marks the hit as elemental for display; the damage itself is
            // scaled inside CalcDefenderDamage.
            var atkDefMatchingFactor = Singleton<BaseData>.Instance.GetNaturalFactor(caster.BaseDataCharacter.AttackType3, victimCharacterForAlliance.BaseDataCharacter.AttackType3);

            if (atkDefMatchingFactor != 1f)
                affectData.IsElemental = true;

            int damage = CalcAttackerDamage(caster, victimCharacterForAlliance, out criticalRange, etcInfo, affectData.IsPerfectGuard);
            damage = (int)(damage * damageFactor);
            finalAttackerSideDamage = CalcDefenderDamage(caster, victimCharacterForAlliance, damage, out evasionRange, ignoreDefence, etcInfo);

            if (criticalRange > 0f)
            {
                affectData.IsCritical = true;
                etcInfo.Critical = true;
            }

            if (evasionRange > 0f)
            {
                affectData.IsEvasion = true;

                // A sacrifice, including one only marked by IsTankerSacrifice, blocks the
                // perfect-evade outcome even when evasion reached 100.
                if (affectData.IsSacrifice == false && evasionRange >= 100f)
                    affectData.IsPerfectEvade = true;
            }

            if (victimSacrifice)
            {
                finalAttackerSideDamage = (int)(victimBeSacrificedDamageFactor * finalAttackerSideDamage);
            }

            // A perfect guard or perfect evade leaves the victim untouched, and a normal attack
            // still costs the caster its DoT. IsCasterPerfectGuard has not run yet on this path,
            // so only a flag set before this call can block that DoT.
            if (affectData.IsPerfectGuard || affectData.IsPerfectEvade)
            {
                if (!isActiveSkillAction)
                    casterHP = ApplyDotDamage(affectData, caster, casterHP);
                this.SetHP(caster, null, casterHP);
                OnUnitDeath(affectData);
                return;
            }

            IsCasterPerfectGuard(affectData, caster, victimCharacterForAlliance, etcInfo);

            // Order matters here. Reflect can kill the caster, and absorb, DoT and auto-heal check
            // ShooterDeath and do nothing after a death.
            if (isActiveSkillAction == false)
            {
                casterHP = ReflectionDamage(affectData, caster, victimCharacterForAlliance, etcInfo, finalAttackerSideDamage, casterHP);
                casterHP = ApplyAbsorb(affectData, caster, etcInfo, casterHP);

                if (isCountering == false)
                {
                    // A counter is only flagged, never resolved here. It needs both sides alive,
                    // using the caster's HP after reflect and absorb and the victim's HP before
                    // this hit, and it is never flagged on a counter-attack itself.
                    if (casterHP > 0 && victimHP > 0)
                    {
                        if (DGWGameSimulation.Range(0f, 100f) < victimCharacterForAlliance.CounterAttack + (int)victimCharacterForAlliance.GetFactor(BuffData.Factor.Type.CA, null))
                        {
                            affectData.IsCounterAttack = true;
                        }
                    }
                }

                casterHP = ApplyDotDamage(affectData, caster, casterHP);
                casterHP = ApplyDotHeal(affectData, caster, etcInfo, casterHP);
            }

            // The victim can drop below 0; the negative value is recorded and passed to SetHP as
            // it is.
            affectData.DamageValue = finalAttackerSideDamage;
            victimHP -= finalAttackerSideDamage;

            if (victimHP <= 0)
            {
                affectData.VictimDeath = DGWAffectData.DeathMethod.WithNormalAttackDamage;
            }

            affectData.VictimCurrentHPValueByDamage = victimHP;
            affectData.VictimMaxHPValueByDamage = victimCharacterForAlliance.MaxHP;
            // The caster is written before the victim; OnUnitDeath then reads the death flags
            // gathered in affectData.
            this.SetHP(caster, null, casterHP);
            this.SetHP(victimCharacterForAlliance, caster, victimHP);
            OnUnitDeath(affectData);
        }

        /// <summary>
        /// Heal power comes from the attacker damage formula, crit and variance included, times the
        /// multiplier, then goes through the healing factors. The target's HP rises by that amount
        /// with no cap here. The caster still takes its DoT, but gets no auto-heal.
        /// </summary>
        public void HealAction(DGWAffectData affectData, DGWCharacter caster, DGWCharacter target, DGWEtcInfo etcInfo, float multiplierHealFactor)
        {
            float critical = 0f;
            int attackerDamage = CalcAttackerDamage(caster, target, out critical, etcInfo);
            attackerDamage = (int)(attackerDamage * multiplierHealFactor);

            int healingValue = CalcHealingValue(caster, target, attackerDamage, etcInfo);
            affectData.HealValue = healingValue;

            int afterCasterHP = caster.CurrentHP;
            int afterTargetHP = target.CurrentHP;

            afterTargetHP += healingValue;

            affectData.VictimCurrentHPValueByDamage = afterTargetHP;
            affectData.VictimMaxHPValueByDamage = target.MaxHP;

            afterCasterHP = ApplyDotDamage(affectData, caster, afterCasterHP);

            this.SetHP(caster, null, afterCasterHP);
            this.SetHP(target, null, afterTargetHP);
            OnUnitDeath(affectData);
        }

        protected void SendBattleStart()
        {
            DGWMsgSender.SendBattleStart();
        }

        /// <summary>
        /// Counts actions in the current turn; the RemainingTurns setter resets it.
        /// </summary>
        protected int _currentActionCount;

        /// <summary>
        /// A turn ends once the number of actions reaches the total of living units on both sides.
        /// For example, with 3 player and 2 enemy units alive, the fifth call decrements the turn
        /// and resets the counter. Units that die mid-turn lower that threshold right away.
        /// </summary>
        public void FinishedAction()
        {
            _currentActionCount++;
            DGWMessage msg = DGWMsgSender.SendActionFinished();

            if (0 < msg.turnFinishedAffectData.Count)
            {
                _turnFinishedAffectData.AddRange(msg.turnFinishedAffectData);
            }

            int joinActioner = _simulator.ActiveTeam[1].GetAliveCount() + _simulator.ActiveTeam[0].GetAliveCount();

            if (joinActioner <= _currentActionCount)
            {
                DecreaseTurnCount();
            }
        }

        /// <summary>
        /// Forwards each message to every non-null deck slot, right team (index 0) first, then the
        /// left team.
        /// </summary>
        public void OnMessage(DGWMessage temp)
        {
            MELNERIOTeam tt = _simulator.ActiveTeam[0];
            for (int i = 0; i < tt.Deck.Length; i++)
            {
                if (tt.Deck[i] == null)
                    continue;
                tt.Deck[i].OnMessage(temp);
            }

            tt = _simulator.ActiveTeam[1];
            for (int i = 0; i < tt.Deck.Length; i++)
            {
                if (tt.Deck[i] == null)
                    continue;
                tt.Deck[i].OnMessage(temp);
            }
        }
    }

    /// <summary>
    /// Holds the timed zone buffs that sit on top of character buffs. The list is kept oldest
    /// first: additions go to the end, and eviction and expiry remove from it.
    /// </summary>
    public class DGWZoneConditionManager
    {
        public class ZoneData
        {
            public int RemainingTurnCount;
            public BuffData[] BuffData;
            public string NameOfZoneEffect;
        }

        private List<ZoneData> activeZoneConditionList = new List<ZoneData>();//최신이 +1로 붙는 구조, 0이면 삭제

        public List<ZoneData> GetActiveZoneConditionList()
        {
            return activeZoneConditionList;
        }

        /// <summary>
        /// The index moves forward only when nothing was removed, so the element that shifts into
        /// the freed slot is not skipped. For example, counts [1, 3] become [2], and the first
        /// zone's removal is published.
        /// </summary>
        public void OnZoneTurnCountDown()
        {
            int i = 0;
            while (i < activeZoneConditionList.Count)
            {
                ZoneData data = activeZoneConditionList[i];
                data.RemainingTurnCount--;

                if (data.RemainingTurnCount <= 0)
                {
                    OnRemovingZoneCondition(data);
                    activeZoneConditionList.RemoveAt(i);
                }
                else
                    i++;
            }
        }

        /// <summary>
        /// Adds up the factor of every active zone, giving 0 when none is active.
        /// </summary>
        public float GetZCFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
        {
            float temp = 0;

            System.Collections.IEnumerator it = activeZoneConditionList.GetEnumerator();

            while (it.MoveNext())
            {
                temp += Util.GetFactor((it.Current as ZoneData).BuffData, type, etcInfo);
            }

            return temp;
        }

        /// <summary>
        /// Scans every zone by exact name match.
        /// </summary>
        public bool HasZoneData(string zoneName)
        {
            bool contains = false;
            activeZoneConditionList.ForEach(delegate (ZoneData someData)
            {
                if (someData.NameOfZoneEffect == zoneName)
                {
                    contains = true;
                }
            });
            return contains;
        }

        /// <summary>
        /// When the list is full, the oldest zone is evicted first and its disposal is published. A
        /// totalTurn of 0 or less expires at the next countdown.
        /// </summary>
        public DGWAffectData AddZoneCondition(string zoneCondName, BuffData[] buffData, int totalTurn)
        {
            if (activeZoneConditionList.Count >= 2)//임시로 2으로 최대 지정
            {//disposeOldOne
                OnRemovingZoneCondition(activeZoneConditionList[0]);
                activeZoneConditionList.RemoveAt(0);
            }

            DGWZoneConditionManager.ZoneData newZoneCond = new DGWZoneConditionManager.ZoneData();
            newZoneCond.BuffData = buffData;
            newZoneCond.RemainingTurnCount = totalTurn;
            newZoneCond.NameOfZoneEffect = zoneCondName;

            activeZoneConditionList.Add(newZoneCond);

            // The apply event is returned, not published, so the caller has to deliver it;
            // removals publish their own events.
            return OnAddingZoneCondition(newZoneCond);
        }

        private DGWAffectData OnAddingZoneCondition(DGWZoneConditionManager.ZoneData zData)
        {
            DGWAffectData newData = new DGWAffectData();
            newData.Action = DGWAffectData.Type.ApplyZoneCondition;
            newData.ZoneConditionName = zData.NameOfZoneEffect;

            return newData;
        }

        /// <summary>
        /// Publishes straight to the simulation singleton, so removal needs
        /// DGWGameSimulation.Instance to be set.
        /// </summary>
        private void OnRemovingZoneCondition(ZoneData zData)
        {
            DGWAffectData newData = new DGWAffectData();
            newData.Action = DGWAffectData.Type.DisposeZoneCondition;
            newData.ZoneConditionName = zData.NameOfZoneEffect;

            DGWGameSimulation.Instance.PublishSingleAffectDataToDelegate(newData);
        }
    }
}
