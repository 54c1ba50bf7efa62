/*
 * Drives the on-screen side of a sandbag boss battle. Setup finds the boss in the current round's
 * enemy deck, hooks the sandbag UI and a boss-turn buff callback into the game rule, and starts a
 * coroutine chain that runs turns until IsGameEnd reports a result. Each turn pauses game time for
 * selection, simulates, then waits for both the turn-finished flag and any running boss buff
 * animation before it queues the next turn. The damage label eases toward the rule's total boss
 * damage, and that total is sent to the server as the score.
 */
namespace MELNERIO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class DGWGameRule_SandbagBossVisual : DGWGameRule_PVEVisual
    {
        /// <summary>
        /// Set only when InitPvE finds a deck entry flagged IsBoss; the buff callback and the boss
        /// motion both use it.
        /// </summary>
        private DGWVisualChar _bossVisualCharacter;
        /// <summary>
        /// Only the x component of the boss's scale at setup; the buff motion rebuilds a uniform
        /// scale from this value.
        /// </summary>
        private float _bossOriginalScale = 1;

        /// <summary>
        /// True while BossCharacterMotion runs; GameTurnSequence will not finish a turn until it is
        /// false again.
        /// </summary>
        private bool _isBossBuffAction;
        private int _currentRoundCount;

        /// <summary>
        /// Starts at -1 so the label is written at least once even when the total is 0: -1 eases to
        /// -0.7 (shown as 0), then steps up and clamps to 0.
        /// </summary>
        private float _displayTotalDamage = -1;

        private GameObject _buffEffect;
        private ParticleSystem[] _buffEffectParticleSystems;
        /// <summary>
        /// Local offset of the buff effect under the boss, keyed by the selected dungeon's ActID;
        /// only 600 to 603 are filled.
        /// </summary>
        private Dictionary<int, Vector3> _buffEffectPosition;

        private Coroutine _bossMotionCoroutine;

        private DGWGameRule_SandbagBoss _sandbagBossGameRule;

        public DGWGameRule_SandbagBossVisual()
        {
        }

        public override void InitPvE(DGWGameRule gameRule)
        {
            // Init runs first because later steps read _gameRule.
            Init(gameRule);

            // The rule must be a DGWGameRule_SandbagBoss, since the next line dereferences the
            // cast result.
            _sandbagBossGameRule = gameRule as DGWGameRule_SandbagBoss;
            _sandbagBossGameRule.SetBossTurnBuffAction(BossTurnBuffAction);

            _buffEffectPosition = new Dictionary<int, Vector3>();
            _buffEffectPosition[600] = new Vector3(-185, 200, 0);
            _buffEffectPosition[601] = new Vector3(-117, 145, 0);
            _buffEffectPosition[602] = new Vector3(-205, 175, 0);
            _buffEffectPosition[603] = new Vector3(-40, 165, 0);

            DontShowNextOrPrevDungeonBtn();

            CreatePlayerTeamVisual(-1);
            CreateEnemyTeamVisuals();

            this._ingameUi.dungeonNameUIObject.SetActive(true);
            this._ingameUi.dungeonNameLabel.text = Singleton<BaseData>.Instance.GetSandbagBossDungeon(_gameRule.SelectedDungeonKey).DungeonName;

            this.BattleMode = PanelBattle.BattleMode.Manual;
            PanelBattle.initialBattleMode = this.BattleMode;
            this._ingameUi.SetAutoIcon();

            this._battleResultShowWinPrefab = true;

            this._dontShowNextOrPrevDungeonBtn = true;

            this._ingameUi.SetBossUISettingFunction(SetSandbagBossUI);
            this._ingameUi.SetBossStatusUIUpdateFunction(BossStatusUIUpdate);

            SetDungeonStageName();

            PanelBattle.Instance.camera.transform.localPosition = Vector3.zero;

            // Takes the first non-null IsBoss entry of the current round's deck and hides its own
            // bar.
            var enemyTeamVisual = _enemyTeamVisualList[this.CurrentRoundCount];
            for (var i = 0; i < enemyTeamVisual.Deck.Length; i++)
            {
                if (enemyTeamVisual.Deck[i] == null)
                {
                    continue;
                }

                if (enemyTeamVisual.Deck[i].orig.IsBoss)
                {
                    _bossVisualCharacter = enemyTeamVisual.Deck[i];
                    _bossVisualCharacter.UIBar.gameObject.SetActive(false);

                    _bossOriginalScale = _bossVisualCharacter.transform.localScale.x;

                    break;
                }
            }

            // The coroutine chain ends in FirstRound, which either starts a boss round or the turn
            // loop.
            RunCoroutine(GameBeginningSequence());
        }

        // 변경이유 : 보스 정보 셋팅의 간추림화
        private void SetSandbagBossUI(DGWVisualChar bossData)
        {
            _ingameUi.BossUIObject.SetActive(false);

            _ingameUi.SandbagBossUIObject.SetActive(true);
            _ingameUi._sandbagBossUIParts[0].GetComponent<UILabel>().text = bossData.orig.BaseDataCharacter.Name;
        }

        // 변경이유 : 받은 데미지 합산 표시.
        private void BossStatusUIUpdate()
        {
            int totalBossDamage = _sandbagBossGameRule.TotalBossDamage;
            float tempDamage = 0;

            // Each call moves the shown value 30% of the way to the total, at least 1: 100 toward
            // 1000 shows 370, then 559; 999 toward 1000 is bumped to 1000.3 and clamped to 1000.
            if(_displayTotalDamage < totalBossDamage)
            {
                tempDamage = Mathf.Lerp(_displayTotalDamage, totalBossDamage, 0.3f);
                if((int)tempDamage == (int)_displayTotalDamage)
                {
                    tempDamage += 1;
                }

                _displayTotalDamage = tempDamage;
                if(_displayTotalDamage > totalBossDamage)
                {
                    _displayTotalDamage = totalBossDamage;
                }

                _ingameUi._sandbagBossUIParts[1].GetComponent<UILabel>().text = Util.GetPriceStringFromValue((int)_displayTotalDamage);
            }
        }

        private void SetDungeonStageName()
        {
            var sandbagBossDungeon = Singleton<BaseData>.Instance.GetSandbagBossDungeon(_gameRule.SelectedDungeonKey);
            this.CurrentDungeonStageName = sandbagBossDungeon.DungeonName;
        }

        protected override void SetBackground()
        {
            // Any other ActID leaves the stage map unset.
            switch (SelfInfo.Instance.SelDungeonKey.ActID)
            {
                case 600:
                    SetStageMap("GuildBattle_Akeron");
                    break;
                case 601:
                    SetStageMap("GuildBattle_Jurion");
                    break;
                case 602:
                    SetStageMap("GuildBattle_Ganid");
                    break;
                case 603:
                    SetStageMap("GuildBattle_Progss");
                    break;
            }
        }

        protected override void SetMusic()
        {
            BGMControlCenter.Instance.SetMusic(BGMControlCenter.SANDWORM_RAID_BGM, true);
        }

        private IEnumerator GameBeginningSequence()
        {
            RunCoroutine(this.FirstRoundSequence());
            yield break;
        }

        private IEnumerator FirstRoundSequence()
        {
            Simulator.InitializeFirstSkillAutoSelectTurn();
            RunCoroutine(this.FirstRound());
            yield break;
        }

        protected virtual IEnumerator FirstRound()
        {
            yield return this.RunCoroutine(this.WarpAllyTeamToNextRound(this.CurrentRoundCount));

            float beforeSpeed = 1f;

            // Without a TimeScaleAnimator the camera effect plays at whatever speed is current.
            if (TimeScaleAnimator.Instance != null)
            {
                beforeSpeed = TimeScaleAnimator.Instance.CurTimeScale;
                TimeScaleAnimator.Instance.CurTimeScale = 1f;
            }

            // The camera effect gets one second at normal speed before the previous speed is
            // restored.
            PanelBattle.Instance.SandbagBossCameraEffectPlay();
            yield return new WaitForSeconds(1f);

            if (TimeScaleAnimator.Instance != null)
            {
                TimeScaleAnimator.Instance.CurTimeScale = beforeSpeed;
            }

            // IsBossRound starts BossRound itself when it returns true, so only the non-boss path
            // starts the turn loop here.
            if (this.IsBossRound() == false)
            {
                yield return this.RunCoroutine(this.WarpAllyTeamToNextRound(this.CurrentRoundCount));
                _gameRule.ResumeTime();
                RunCoroutine(this.GameTurnSequence());
            }
        }

        protected override IEnumerator StartNewRound()
        {
            yield return new WaitForSeconds(1.5f);

            _gameRule.ResetRound();
            // Stored for the buff effect's particle size in BossCharacterMotion.
            _currentRoundCount = _gameRule.RemainingTurns;

            _gameRule.ResumeTime();
            RunCoroutine(GameTurnSequence());
        }

        protected override IEnumerator GameTurnSequence()
        {
            // Time stays paused while the end check and the skill selection run.
            _gameRule.PauseTime();

            if (IsGameEnd())
            {
                yield break;
            }

            yield return RunCoroutine(SelectSequence());

            // Raised before the simulation starts so the loop below can wait for it to drop.
            this.isWaitingForTurnFinished = true;
            _gameRule.ResumeTime();
            Simulator.SimulateTurnBaseOnPreCalculus(this._preSimulateData);
            while (this.isWaitingForTurnFinished)
            {
                yield return null;
            }

            // Holds the turn open until the boss buff motion, which runs for about ten seconds,
            // has finished.
            while (this._isBossBuffAction)
            {
                yield return null;
            }

            _gameRule.PauseTime();
            _gameRule.FinishedAction();

            // The next turn is queued only after the turn's effects are shown, so turns never
            // overlap.
            this.ShowAffectAfterDoTurn(() =>
            {
                RunCoroutine(GameTurnSequence());
            });
        }

        protected override bool IsBossRound()
        {
            // A true result also starts a BossRound coroutine, so each call that returns true
            // starts another one.
            if (_sandbagBossGameRule._bossData.ContainsKey(this.CurrentRoundCount))
            {
                RunCoroutine(this.BossRound());
                return true;
            }

            return false;
        }

        protected override bool IsGameEnd()
        {
            var end = false;

            // Win goes to OnEndRound without sending here; Lost and TurnOver send the score first
            // and finish on the server reply; any other result continues the game.
            switch (_gameRule.CurrentGameResult)
            {
                case DGWGameRule.GameResult.Win:
                    this.RunCoroutine(OnEndRound());
                    end = true;
                    break;
                case DGWGameRule.GameResult.Lost:
                case DGWGameRule.GameResult.TurnOver:
                    this.SendGameResultToServer(() =>
                    {
                        this.OnGameFinished();
                    });
                    end = true;
                    break;
            }

            return end;
        }

        protected override void OnGameFinished()
        {
            // Reads this.GameResult rather than the rule's current result; Lost and TurnOver wait
            // one second before the result screen.
            switch (this.GameResult)
            {
                case DGWGameRule.GameResult.Win:
                    ProceedGameResult();
                    break;
                case DGWGameRule.GameResult.Lost:
                    DelayedRun(1f, () =>
                    {
                        ProceedGameResult();
                    });
                    break;
                case DGWGameRule.GameResult.TurnOver:
                    DelayedRun(1f, () =>
                    {
                        ProceedGameResult();
                    });
                    break;
            }
        }

        protected override void SendGameResultToServer(Action endAction)
        {
            // A new result object on every send; BaseResultSetting fills the shared fields before
            // the score is added.
            this._resultInfoBase = new SandbagResultInfo();
            this.BaseResultSetting();

            var resultInfoBase = (SandbagResultInfo)this._resultInfoBase;
            resultInfoBase.Score = _sandbagBossGameRule.TotalBossDamage;

            // Kept for ResultReceiver, which invokes it once the server replies.
            this._resultReceivedAction = endAction;
            DGWResultSender.SendGuildBattleResultToServer(resultInfoBase, ResultReceiver);
        }

        protected override void ResultReceiver(ResultInfoBase receivedData)
        {
            this._resultInfoBase = (SandbagResultInfo)receivedData;

            this._resultReceivedAction();
        }

        private void BossTurnBuffAction()
        {
            // A new buff restarts the motion; the scale reset undoes any tween the stopped motion
            // left halfway.
            if (_bossMotionCoroutine != null)
            {
                PanelBattle.Instance.StopCoroutine(_bossMotionCoroutine);
            }
            _bossVisualCharacter.transform.localScale = Vector3.one * _bossOriginalScale;
            _bossMotionCoroutine = PanelBattle.Instance.StartCoroutine(BossCharacterMotion());
        }

        private IEnumerator BossCharacterMotion()
        {
            _isBossBuffAction = true;

            yield return new WaitForSeconds(3f);

            // The loop effect is created once under the boss and reused by later buffs.
            if (_buffEffect == null)
            {
                _buffEffect = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + "4080_Loop");
                _buffEffect.transform.parent = _bossVisualCharacter.transform;
                // The dictionary lookup throws for an ActID outside 600 to 603.
                _buffEffect.transform.localPosition = _buffEffectPosition[_gameRule.SelectedDungeonKey.ActID];
                _buffEffectParticleSystems = _buffEffect.GetComponentsInChildren<ParticleSystem>();
            }
            for (int i = 0; i < _buffEffectParticleSystems.Length; i++)
            {
                // Particles grow with the gap between the round count and the visual turn count:
                // 10 and 4 give 1.5 + 0.075 × 6 = 1.95.
                _buffEffectParticleSystems[i].startSize = 1.5f + 0.075f * (_currentRoundCount - _visualTurnCnt);
            }

            float durationTime = 0f;
            // The boss pulses to 0.9, 1.2, 0.95 and back to 1.0 times its original scale, 0.8
            // seconds per step.
            Vector3 tempScale = Vector3.one * (_bossOriginalScale * 0.9f);

            durationTime = 0.8f;
            iTween.ScaleTo(_bossVisualCharacter.gameObject, iTween.Hash("scale", tempScale, "time", durationTime, "easetype", iTween.EaseType.easeInOutBack));
            yield return new WaitForSeconds(durationTime);

            tempScale = Vector3.one * (_bossOriginalScale * 1.2f);
            durationTime = 0.8f;
            iTween.ScaleTo(_bossVisualCharacter.gameObject, iTween.Hash("scale", tempScale, "time", durationTime, "easetype", iTween.EaseType.easeInOutBack));
            yield return new WaitForSeconds(durationTime);

            tempScale = Vector3.one * (_bossOriginalScale * 0.95f);
            durationTime = 0.8f;
            iTween.ScaleTo(_bossVisualCharacter.gameObject, iTween.Hash("scale", tempScale, "time", durationTime, "easetype", iTween.EaseType.easeInOutBack));
            yield return new WaitForSeconds(durationTime);

            tempScale = Vector3.one * (_bossOriginalScale * 1f);
            durationTime = 0.8f;
            iTween.ScaleTo(_bossVisualCharacter.gameObject, iTween.Hash("scale", tempScale, "time", durationTime, "easetype", iTween.EaseType.easeInOutBack));
            yield return new WaitForSeconds(durationTime);

            // With the 3-second lead-in, the flag stays set for about 10.2 seconds in all.
            yield return new WaitForSeconds(4f);
            _isBossBuffAction = false;
        }
    }
}
