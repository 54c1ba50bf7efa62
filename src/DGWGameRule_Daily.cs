/*
 * Runs a daily dungeon battle. InitGame reads the round count, builds one enemy team per round
 * from the daily round table, creates the player and resets to the first round. LoadTableData
 * fills a shared slot dictionary that CreateMonsters passes to CreateEnemyTeam, with no boss or
 * size settings. Kills, round ends and the final conversion add to GoldCount and ItemCount and
 * publish gold totals, while GetAdminFactor builds one cached buff from event stats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static MELNERIO.SelfInfo;

namespace MELNERIO
{
    public class DGWGameRule_Daily : DGWGameRule
    {
        /// <summary>
        /// Built once by GetAdminFactor; it stays null when the event stat table is empty, making
        /// every factor 0.
        /// </summary>
        private BuffData _adminBuff;
        private bool _buffCalculated;
        /// <summary>
        /// Round whose slots _loadTableDataCharacters holds while that round's team is created.
        /// </summary>
        private int _loadTableDataRound;
        private Dictionary<int, Character> _loadTableDataCharacters = new Dictionary<int, Character>();

        #region InitRelated
        /// <summary>
        /// The round fields are set before CreateMonsters, which loops over _totalRound; the clock
        /// is paused while ResetRound runs.
        /// </summary>
        public void InitGame() {
            this.Init();
            this._maxRound = 3;
            this._gameType = DGWGameRule.GameType.Daily;
            this._totalRound = Singleton<BaseData>.Instance.GetPvERoundCount(SelectedDungeonKey.ActID, SelectedDungeonKey.DungeonID, SelectedDungeonKey.Difficulty);
            this.CreateMonsters();
            this.CreatePlayer();
            this.PauseTime();
            this.ResetRound();
            this.ResumeTime();
        }

        /// <summary>
        /// Builds teams for rounds 0 to _totalRound - 1, reusing one dictionary that LoadTableData
        /// refills each time.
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
            BaseData.DailyRound round = Singleton<BaseData>.Instance.GetDailyRound(SelectedDungeonKey, _loadTableDataRound);
            // Cleared first so slots from the previous round don't carry over.
            _loadTableDataCharacters.Clear();

            for(int eachPos = 0 ; eachPos < 6; eachPos++) {
                Character tableDataCharacter = round.Character[eachPos];

                // An ID of -1 marks an empty slot and gets no key, so the keys are the filled slot
                // positions from 0 to 5.
                if (tableDataCharacter.ID == -1) {
                    continue;
                }

                _loadTableDataCharacters[eachPos] = tableDataCharacter;
            }
        }

        protected override void EnemyTeamCustomSetting(MELNERIOTeam enemyTeam) {
        }
        #endregion

        #region OnUnitDeath
        public override void OnUnitDeath(DGWAffectData affectData) {
            DGWCharacter deadCharacter = null;
            bool isShooter = false;

            // The victim check runs second, so when both died the victim is the one rewarded and
            // IsShooter is false.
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
                // Gold comes from the base PvE round table for this dungeon and round, not the
                // daily table used to build the enemies.
                BaseData.BaseRound round = Singleton<BaseData>.Instance.GetBasePvERound(SelectedDungeonKey, CurrentRound);

                // -1 means the character has no table slot, so no gold or drops are counted.
                if (deadCharacter.OrigIdx != -1) {
                    SelfInfo.Character characterBase = round.Character[deadCharacter.OrigIdx];
                    if (characterBase.ID != -1) {
                        int goldPerOppDead = global::Singleton<MELNERIO.BaseData>.Instance.GetRewardGoldPerOppChar(characterBase.ID, characterBase.Lv, round.GoldRewardMultiplier);
                        GoldCount += goldPerOppDead;
                        // Running total, not this kill's amount.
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
        /// Builds the buff string on the first call only. Values are divided by 100 and entries are
        /// joined by '&amp;', so keys 0:1500 and 1:250 give "FV=ATT:15&amp;DEF:2.5". An empty table
        /// returns 0 and the buff stays null for every later call.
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
        /// Sums the round's gold items as float and truncates once, so 12.5 and 7.75 add 20; it
        /// then publishes the new total as a SetGoldCount affect.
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
        /// Adds the percent share of the current total, truncated toward zero: 1000 at 0.15 gives
        /// 1150. The new total is then published.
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
        #endregion
    }
}
