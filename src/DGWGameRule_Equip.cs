/*
 * Game rule for equip dungeons: InitGame reads the round count from base data, builds one enemy
 * team per round, creates the player and resets the round with time paused. CreateMonsters and
 * LoadTableData stage each round's slot data in shared fields. EnemyTeamCustomSetting reads those
 * fields, so they must still hold the round being built when it runs. OnUnitDeath attaches item
 * drops when a side-1 unit dies, and GetAdminFactor builds the admin battle buff once per instance
 * and caches it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
    public class DGWGameRule_Equip : DGWGameRule
    {
        /// <summary>
        /// Index of the round being loaded; equals _totalRound once CreateMonsters finishes.
        /// </summary>
        int _loadTableDataRound = 0;
        /// <summary>
        /// Slot index (0–5) to character for the round being loaded; empty slots (ID -1) have no
        /// key, and the two dictionaries below share these keys.
        /// </summary>
        Dictionary<int, SelfInfo.Character> _loadTableDataCharacters = new Dictionary<int, SelfInfo.Character>();
        Dictionary<int, float> _loadTableDataCharacterSizes = new Dictionary<int, float>();
        Dictionary<int, bool> _loadTableDataIsBoss = new Dictionary<int, bool>();
        /// <summary>
        /// Parsed admin buff, left null when no buff stats exist.
        /// </summary>
        private BuffData _adminBuff = null;
        private bool _buffCalculated = false;
        /// <summary>
        /// Round index to the Idx of every boss in that round's enemy team; filled only by
        /// EnemyTeamCustomSetting.
        /// </summary>
        public Dictionary<int, List<int>> _bossData = new Dictionary<int, List<int>>();

        public DGWGameRule_Equip() : base()
        {
        }

        #region Basic Method
        public void InitGame()
        {
            Init();

            // The fixed value of 3 is set separately from _totalRound, which comes from base data.
            _maxRound = 3;
            _gameType = GameType.Equip;
            _totalRound = Singleton<BaseData>.Instance.GetPvERoundCount (SelectedDungeonKey.ActID, SelectedDungeonKey.DungeonID, SelectedDungeonKey.Difficulty);

            CreateMonsters();
            CreatePlayer();
            // ResetRound runs between PauseTime and ResumeTime, after every enemy team and the
            // player exist.
            PauseTime();
            ResetRound();
            ResumeTime();
        }

        protected void CreateMonsters()
        {
            _loadTableDataRound = 0;
            // A _totalRound of zero or less creates no enemy teams.
            while(_loadTableDataRound < _totalRound)
            {
                LoadTableData();
                CreateEnemyTeam(_loadTableDataCharacters);
                _loadTableDataRound++;
            }
        }

        private void LoadTableData()
        {
            BaseData.EquipRound baseData = Singleton<BaseData>.Instance.GetEquipRound( SelectedDungeonKey, _loadTableDataRound);

            // Clearing first keeps the previous round's slots from carrying into this round when a
            // slot is now empty.
            _loadTableDataCharacters.Clear();
            _loadTableDataCharacterSizes.Clear();
            _loadTableDataIsBoss.Clear();

            // Reads six slots, so each table array needs at least six entries.
            for (int i = 0; i < 6; i++)
            {
                SelfInfo.Character ch = baseData.Character[i];

                if (ch.ID == -1)
                    continue;

                _loadTableDataCharacters[i] = ch;
                _loadTableDataCharacterSizes[i] = baseData.CharacterSize[i];
                // Only a value of exactly 1 marks a boss.
                _loadTableDataIsBoss[i] = (baseData.BossCharacter[i] == 1) ? true : false;
            }
        }

        protected override void EnemyTeamCustomSetting (MELNERIOTeam enemyTeam)
        {
            // Tags the team with the round whose data is currently staged.
            enemyTeam.enemyTeamRound = _loadTableDataRound;
            DGWCharacter ch = null;
            int idx = 0;
            foreach (var item in _loadTableDataCharacters)
            {
                idx = (int)item.Key;
                // The dictionary key is the slot index, used directly as the Deck position.
                ch = enemyTeam.Deck[idx];
                ch.SetBoss( _loadTableDataIsBoss[idx] );// 보스 체크~
                ch.SetCharacterSizeMultiplier( _loadTableDataCharacterSizes[idx] );
                if( ch.IsBoss)
                {
                    // The list is created when a round's first boss appears; later bosses append
                    // to it.
                    if(!_bossData.ContainsKey(_loadTableDataRound))
                        _bossData.Add(_loadTableDataRound, new List<int>());

                    _bossData[_loadTableDataRound].Add(ch.Idx);
                }
            }
        }

        public override void OnUnitDeath (DGWAffectData affectData)
        {
            DGWCharacter deathPlayersChar = null;
            bool isShooter = false;
            // When shooter and victim both qualify, the victim check below overwrites this, so the
            // victim is the one reported.
            if (affectData.Shooter.Side == 1 && affectData.ShooterDeath != DGWAffectData.DeathMethod.NotDead)
            {
                if (affectData.Shooter.IsResurrectionCharacter == false)
                {
                    deathPlayersChar = affectData.Shooter;
                    isShooter = true;
                }
            }

            if (affectData.Victim.Side == 1 && affectData.VictimDeath != DGWAffectData.DeathMethod.NotDead)
            {
                if (affectData.Victim.IsResurrectionCharacter == false)
                {
                    deathPlayersChar = affectData.Victim;
                    isShooter = false;
                }
            }

            if (deathPlayersChar != null)
            {
                affectData.IsShooter = isShooter;
                BaseData.BaseRound baseData = Singleton<BaseData>.Instance.GetBasePvERound(SelectedDungeonKey, CurrentRound);
                if(deathPlayersChar.OrigIdx != -1)
                {
                    // ItemCount is never reset here, so ItemAmount is a running total: with
                    // ItemCount at 2 and three drops it becomes 5.
                    affectData.DropList = DGWGameRule.Instance.RewardManager.GetItemDropByRoundAndMobIdx(CurrentRound, deathPlayersChar.OrigIdx);
                    for(int k=0; k<affectData.DropList.Count;k++)
                    {
                        ItemCount++;
                    }
                    affectData.ItemAmount = ItemCount;
                }
            }
        }

        #region Battle Buff
        public override float GetAdminFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
        {
            // The flag is set before the empty check, so with no stats later calls skip the build
            // and return 0 through the null _adminBuff.
            if (!_buffCalculated) {
                _buffCalculated = true;
                string adminStatString = "FV=";
                Dictionary<int, int> battleBuffStat = SelfInfo.Instance.AdminEvents.GetBattleBuffStat (SelectedDungeonKey);

                int buffIdx = 0;
                if (battleBuffStat.Count <= 0)
                {
                    return 0f;
                }
                // Each key from 0 to 7 adds a tag and the value divided by 100, so key 1 with
                // value 25 adds DEF: and 0.25. Any other key adds no tag but still counts toward
                // buffIdx.
                foreach (var itr in battleBuffStat) {
                    int itrValue = System.Convert.ToInt32 (itr.Value);
                    switch ((int)itr.Key) {
                    case 0:
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "ATT:", (itrValue/100f).ToString()});
                        break;
                    case 1:
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "DEF:", (itrValue/100f).ToString()});
                        break;
                    case 2:
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "MHP:", (itrValue/100f).ToString()});
                        break;
                    case 3:
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "CA:", (itrValue/100f).ToString()});
                        break;
                    case 4:
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "CT:", (itrValue/100f).ToString()});
                        break;
                    case 5:
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "ET:", (itrValue/100f).ToString()});
                        break;
                    case 6:
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "ACC:", (itrValue/100f).ToString()});
                        break;
                    case 7:
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "CR:", (itrValue/100f).ToString()});
                        break;
                    }
                    ++buffIdx;
                    // The & separator goes between entries but never after the last one.
                    if (buffIdx < battleBuffStat.Count) {
                        adminStatString = Util.StringFormat (new string[]{ adminStatString, "&" });
                    }
                }
                // The built string is parsed only once; every call after this reuses the cached
                // buff.
                _adminBuff = BuffData.CreatedBuffNuffBasedOnString (adminStatString);
            }
            if (_adminBuff == null) {
                return 0f;
            }
            // Returns the cached buff's factor for the requested type and context.
            return Util.GetSingleBuffFactor (_adminBuff, type, etcInfo);
        }
        #endregion

        /// <summary>
        /// Left empty, so this mode computes no per-round reward gold.
        /// </summary>
        public override void CalculateRoundRewardGold ()
        {
        }

        /// <summary>
        /// Left empty, so items are never converted to gold at the end.
        /// </summary>
        public override void CalculateAllRoundItemToGold ()
        {
        }
        #endregion
    }
}
