/*
 * Runs an adventure dungeon battle. InitGame reads the selected dungeon's round count, builds one
 * enemy team per round from the table data, creates the player team, hands it to the friend
 * handler and resets to the first round. The per-round load fields are shared scratch state:
 * LoadTableData fills them, and EnemyTeamCustomSetting reads them while that round's team is
 * built. During play, OnUnitDeath and the reward methods add to GoldCount and ItemCount and
 * publish gold totals. GetAdminFactor turns event stat bonuses into one cached buff, and the
 * friend methods swap the right-side team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static MELNERIO.SelfInfo;

namespace MELNERIO
{
    public class DGWGameRule_Adventure : DGWGameRule
    {
        /// <summary>
        /// Buff built once from the event stat table; it stays null when that table is empty, which
        /// makes every admin factor 0.
        /// </summary>
        private BuffData _adminBuff;
        /// <summary>
        /// Set on the first GetAdminFactor call before the table is read, so the buff is never
        /// rebuilt, even when the first read found nothing.
        /// </summary>
        private bool _buffCalculated;
        /// <summary>
        /// Round index whose table data the three load dictionaries currently hold;
        /// EnemyTeamCustomSetting tags the team and the boss entries with it.
        /// </summary>
        private int _loadTableDataRound;
        /// <summary>
        /// Keyed by slot position 0 to 5; empty slots get no key, so the three load dictionaries
        /// share the same key set.
        /// </summary>
        private Dictionary<int, Character> _loadTableDataCharacters = new Dictionary<int, Character>();
        private Dictionary<int, float> _loadTableDataCharacterSizes = new Dictionary<int, float>();
        private Dictionary<int, bool> _loadTableDataIsBoss = new Dictionary<int, bool>();
        /// <summary>
        /// Maps a round index to the Idx values of that round's boss characters; a round with no
        /// boss has no entry.
        /// </summary>
        public Dictionary<int, List<int>> _bossData = new Dictionary<int, List<int>>();
        private DGWFriendHandler _friendHandler = new DGWFriendHandler();
        #region InitRelated
        public DGWFriendHandler FriendHandler {
            get {
                return _friendHandler;
            }
        }

        /// <summary>
        /// Order matters: the round fields must be set before CreateMonsters loops over
        /// _totalRound, and CreatePlayer runs before the friend handler is given _playerBattleItem.
        /// </summary>
        public void InitGame() {
            this.Init();
            this._maxRound = 3;
            this._gameType = DGWGameRule.GameType.Adventure;
            this._totalRound = Singleton<BaseData>.Instance.GetPvERoundCount(SelectedDungeonKey.ActID, SelectedDungeonKey.DungeonID, SelectedDungeonKey.Difficulty);
            this.CreateMonsters();
            this.CreatePlayer();

            _friendHandler.Initialize(_playerBattleItem);
                        
            this.PauseTime();
            this.ResetRound();
            this.ResumeTime();
        }

        /// <summary>
        /// Builds enemy teams for rounds 0 to _totalRound - 1 in order; a round count of 0 builds
        /// none.
        /// </summary>
        protected void CreateMonsters() {
            _loadTableDataRound = 0;

            while (_loadTableDataRound < _totalRound) {
                LoadTableData();
                CreateEnemyTeam(_loadTableDataCharacters);

                _loadTableDataRound++;
            }
        }

        private void LoadTableData() {
            BaseData.PvERound round = Singleton<BaseData>.Instance.GetPvERound(SelectedDungeonKey, _loadTableDataRound);
            // Clearing first keeps slots from the previous round from leaking into this one.
            _loadTableDataCharacters.Clear();
            _loadTableDataCharacterSizes.Clear();
            _loadTableDataIsBoss.Clear();

            for(int eachPos = 0 ; eachPos < 6; eachPos++) {
                Character tableDataCharacter = round.Character[eachPos];

                // An ID of -1 marks an empty slot, which is left out of all three dictionaries.
                if (tableDataCharacter.ID == -1) {
                    continue;
                }

                _loadTableDataCharacters[eachPos] = tableDataCharacter;
                _loadTableDataCharacterSizes[eachPos] = round.CharacterSize[eachPos];
                _loadTableDataIsBoss[eachPos] = (round.BossCharacter[eachPos] == 1)? true : false;
            }
        }

        /// <summary>
        /// Reads the load fields, so it must run while they hold the round whose team is being
        /// built. Each loaded slot's deck character gets its boss flag and size multiplier. Bosses
        /// are recorded in _bossData under that round, and the list is created on the first boss.
        /// </summary>
        protected override void EnemyTeamCustomSetting(MELNERIOTeam enemyTeam) {
            enemyTeam.enemyTeamRound = this._loadTableDataRound;
            DGWCharacter tempCharacter = null;
            int position = 0;

            foreach (int key in _loadTableDataCharacters.Keys) {
                position = key;

                tempCharacter = enemyTeam.Deck[position];
                tempCharacter.SetBoss(_loadTableDataIsBoss[position]);
                tempCharacter.SetCharacterSizeMultiplier(_loadTableDataCharacterSizes[position]);

                if (tempCharacter.IsBoss) {
                    if (!_bossData.ContainsKey(this._loadTableDataRound)) {
                        _bossData.Add(this._loadTableDataRound, new List<int>());   
                    }
                    _bossData[this._loadTableDataRound].Add(tempCharacter.Idx);
                }
            }
        }
        #endregion

        #region OnUnitDeath
        public override void OnUnitDeath(DGWAffectData affectData) {
            DGWCharacter deadCharacter = null;
            bool isShooter = false;

            // If shooter and victim are both enemies that died, the victim check below runs second
            // and wins, so IsShooter ends false. Resurrected characters never count.
            if (affectData.Shooter.Side == MELNERIOTeam.ENEMY_SIDE && affectData.ShooterDeath != DGWAffectData.DeathMethod.NotDead && !affectData.Shooter.IsResurrectionCharacter) {
                deadCharacter = affectData.Shooter;
                isShooter = true;
            }

            if (affectData.Victim.Side == MELNERIOTeam.ENEMY_SIDE && affectData.VictimDeath != DGWAffectData.DeathMethod.NotDead && !affectData.Victim.IsResurrectionCharacter) {
                deadCharacter = affectData.Victim;
                isShooter = false;
            }

            if (deadCharacter != null) {
                affectData.IsShooter = isShooter;
                BaseData.BaseRound round = Singleton<BaseData>.Instance.GetBasePvERound(SelectedDungeonKey, CurrentRound);

                // OrigIdx indexes the round's table slots; -1 means the character has no table
                // slot, so no gold or drops are counted.
                if (deadCharacter.OrigIdx != -1) {
                    SelfInfo.Character characterBase = round.Character[deadCharacter.OrigIdx];
                    if (characterBase.ID != -1) {
                        int goldPerOppDead = global::Singleton<MELNERIO.BaseData>.Instance.GetRewardGoldPerOppChar(characterBase.ID, characterBase.Lv, round.GoldRewardMultiplier);
                        GoldCount += goldPerOppDead;
                        // GoldAmount carries the running total, not this kill's gold.
                        affectData.GoldAmount = GoldCount;
                    }

                    affectData.DropList = DGWGameRule.Instance.RewardManager.GetItemDropByRoundAndMobIdx(this.CurrentRound, deadCharacter.OrigIdx);
                    // Adds one per dropped item, so ItemCount rises by DropList.Count.
                    for (int dropIdx = 0; dropIdx < affectData.DropList.Count; dropIdx++) {
                        ItemCount++;
                    }
                    affectData.ItemAmount = ItemCount;
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the buff on the first call only. Each stat key 0 to 7 adds a label and its value
        /// divided by 100, with entries joined by '&amp;': keys 0:1500 and 1:250 give
        /// "FV=ATT:15&amp;DEF:2.5". A key outside 0 to 7 adds no label but still counts toward the
        /// separators. An empty table returns 0 and leaves the buff null for later calls.
        /// </summary>
        public override float GetAdminFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo) {
            if (_buffCalculated == false) {
                _buffCalculated = true;
                string str = "FV=";
                Dictionary<int, int> dic = SelfInfo.Instance.AdminEvents.GetBattleBuffStat(SelectedDungeonKey);
                if (dic.Count <= 0)
                    return 0;
                int i = 0;
                foreach (int key in dic.Keys) {
                    int val = Convert.ToInt32(dic[key]);
                    switch (key) {
                    case 0:
                        str += "ATT:" + val / 100.0f;
                        break;
                    case 1:
                        str += "DEF:" + val / 100.0f;
                        break;
                    case 2:
                        str += "MHP:" + val / 100.0f;
                        break;
                    case 3:
                        str += "CA:" + val / 100.0f;
                        break;
                    case 4:
                        str += "CT:" + val / 100.0f;
                        break;
                    case 5:
                        str += "ET:" + val / 100.0f;
                        break;
                    case 6:
                        str += "ACC:" + val / 100.0f;
                        break;
                    case 7:
                        str += "CR:" + val / 100.0f;
                        break;
                    }
                    ++i;
                    if (i < dic.Count)
                        str += "&";
                }
                _adminBuff = BuffData.CreatedBuffNuffBasedOnString(str);
            }

            if (_adminBuff == null)
                return 0.0f;
			return Util.GetSingleBuffFactor(_adminBuff, type, etcInfo);
        }

        #region RoundRelated
        /// <summary>
        /// Adds every gold reward item of the current round to GoldCount. The amounts are summed as
        /// float and truncated once, so 12.5 and 7.75 add 20. The new total is then published as a
        /// SetGoldCount affect.
        /// </summary>
        public override void CalculateRoundRewardGold() {
            List<DGWGameRewardManager.Item> goldItems = RewardManager.GetDesignatedTypeOfItemsOnRound(this.CurrentRound, MELNERIO.BaseData.PvEDungeon.EREWARD.GOLD);
            float gold = 0f;
            foreach (DGWGameRewardManager.Item item in goldItems) {
                gold += item.Amount;
            }
            GoldCount += (int)gold;

            DGWAffectData affectData = new DGWAffectData();
            affectData.Action = DGWAffectData.Type.SetGoldCount;
            affectData.IntVal = GoldCount;
            DGWGameSimulation.Instance.PublishSingleAffectDataToDelegate(affectData);
        }

        /// <summary>
        /// Raises the total by the reward manager's percent, truncated toward zero: 1000 gold at
        /// 0.15 becomes 1150. The result is published like the round reward.
        /// </summary>
        public override void CalculateAllRoundItemToGold() {
            int finalGold = this.GoldCount;
            int gold;
            float percent;
            RewardManager.GetGoldConstantAndPercent(out gold, out percent);
            finalGold += (int)(finalGold * percent);
            GoldCount = finalGold;

            DGWAffectData affectData = new DGWAffectData();
            affectData.Action = DGWAffectData.Type.SetGoldCount;
            affectData.IntVal = GoldCount;
            DGWGameSimulation.Instance.PublishSingleAffectDataToDelegate(affectData);
        }

        
        /// <summary>
        /// Does nothing until a friend team exists. Otherwise the handler receives the current
        /// RemainingTurns and returns the value to use, and the friend team becomes the right-side
        /// team.
        /// </summary>
        public void ChangeToFriendDeck() {
            // is friend selected?
            if (_friendHandler.FriendTeam == null) {
                return;
            }

            RemainingTurns = _friendHandler.CallFriendDeck(RemainingTurns);
            this.SetRightTeam(_friendHandler.FriendTeam);  
        }

        /// <summary>
        /// Takes the turn count back from the handler and puts PlayerTeam back on the right side.
        /// </summary>
        public void RecallPlayerDeck() {
            Debug.Log("Recall original deck");
            RemainingTurns = _friendHandler.GetRemainingTurn();
            this.SetRightTeam(this.PlayerTeam);
        }


        #endregion
    }
}
