using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The battle scene's side of a game rule: it shows what the rule computes and runs the battle
	/// turn by turn. Each turn the rule picks who acts (SelectSequence; in manual mode the player
	/// picks the target or a skill), simulates it, and this waits until the action has been shown
	/// (DGWAffectVisualizer.TurnFinished), then shows what the turn's end did and goes on, until
	/// the rule's GameResult ends the battle: the result is sent to the server, and its window
	/// shows what the server's answer changed. Each mode's visual (DGWGameRule_*Visual) derives
	/// from it.
	/// </summary>
	public abstract class DGWGameRule_Visual : MonoBehaviour
	{
		public enum GameEvent
		{
			UpdatePlayerThumbnail,
		}

		private const string STAGE_MAP_PATH = "InGamePrefab/Map/";

		protected static DGWGameRule_Visual singleton;

		public static DGWGameRule_Visual Instance
		{
			get { return singleton; }
		}

		private Dictionary<int, DGWVisualChar> _visualChars = new Dictionary<int, DGWVisualChar>();

		protected DGWGameRule _gameRule;
		protected DGWInGameUI _ingameUi;
		protected DGWVisualTeam _playerTeamVisual;
		protected List<DGWVisualTeam> _enemyTeamVisualList = new List<DGWVisualTeam>();

		/// <summary>This turn: who acts and on whom (or which skill fires).</summary>
		protected DGWGameSimulation.PreSimulateData _preSimulateData;
		/// <summary>Set while the turn's action is being shown.</summary>
		protected internal bool isWaitingForTurnFinished;
		/// <summary>Ends the wait for the player's choice (the friend's deck is called).</summary>
		protected bool _skipUserInputWaitting;
		protected bool _isChangeToFriend;
		/// <summary>The rule's remaining turns as of the turn being played.</summary>
		protected int _visualTurnCnt;

		protected ResultInfoBase _resultInfoBase;
		protected Action _resultReceivedAction;
		protected DGWPanelBattleResult _panelBattleResult;
		protected bool _battleResultShowWinPrefab;
		protected bool _dontShowNextOrPrevDungeonBtn;

		private PanelBattle.BattleMode _battleMode;
		private int _turnCount;
		private int _tacticsChangeCount;
		private int _skillPreselectCount;
		private bool _isSpeedChanged;
		private bool _actionPublished;
		private bool _isWaitingForChoice;
		private DGWVisualChar _pickedTarget;
		private DGWNewSkill _pickedSkill;
		private readonly List<DGWGameRewardManager.Item> _drops = new List<DGWGameRewardManager.Item>();
		/// <summary>The player's hero pieces (by hero id) as the result was sent.</summary>
		private Dictionary<int, int> _prevPieces;
		/// <summary>The fighters whose fall the action being shown has shown.</summary>
		private readonly HashSet<DGWCharacter> _fallsShown = new HashSet<DGWCharacter>();

		public DGWInGameUI InGameUI
		{
			get { return _ingameUi; }
		}

		public DGWVisualTeam PlayerTeamVisual
		{
			get { return _playerTeamVisual; }
		}

		public virtual PanelBattle.BattleMode BattleMode
		{
			get { return _battleMode; }
			set { _battleMode = value; }
		}

		/// <summary>How fast the battle plays (the game's time scale).</summary>
		protected float GameSpeed
		{
			get { return TimeScaleAnimator.Instance.CurTimeScale; }
			set
			{
				TimeScaleAnimator.Instance.CurTimeScale = value;
				_ingameUi.SetSpeedIcon(value);
			}
		}

		/// <summary>The round being fought (from 0): the rule's current round.</summary>
		protected int CurrentRoundCount
		{
			get { return _gameRule.CurrentRound; }
			set { _gameRule.CurrentRound = value; }
		}

		protected DGWGameRule.GameResult GameResult
		{
			get { return _gameRule.CurrentGameResult; }
		}

		protected DGWGameSimulation Simulator
		{
			get { return _gameRule.Simulator; }
		}

		/// <summary>The team on the player's side (the player's, or the friend's while it fights).</summary>
		protected MELNERIOTeam RightTeam
		{
			get { return _gameRule.RightTeam; }
		}

		protected MELNERIOTeam EnemyDeckTeam
		{
			get { return _gameRule.EnemyTeam; }
		}

		#region Setting up
		/// <summary>
		/// Shows gameRule's battle: the in-battle UI, the rule's affects handed here, the stage's
		/// map and music.
		/// </summary>
		protected void Init(DGWGameRule gameRule)
		{
			singleton = this;
			_gameRule = gameRule;
			_ingameUi = DGWInGameUI.Instance;
			Simulator.AffectDataDelegate = OnSkillAffectData;
			Simulator.SingleAffectDataDelegate = OnSingleAffectData;
			_ingameUi.SetGoldCount(0);
			_ingameUi.SetItemCount(0);
			_ingameUi.SetSpeedIcon(GameSpeed);
			OnTacticsBtnPressed((int)SelfInfo.Instance.GetSkillTactics(), true);
			SetBackground();
			SetMusic();
		}

		protected virtual void SetBackground()
		{
		}

		protected virtual void SetMusic()
		{
		}

		/// <summary>The stage's map (art) behind the fighters.</summary>
		protected void SetStageMap(string mapName)
		{
			GameObject map = Util.CreatePrefabOnGameWorld(STAGE_MAP_PATH + mapName);
			map.transform.SetParent(PanelBattle.Instance.Stage, false);
		}

		/// <summary>
		/// The player's team shown; at stage slot roundPos, or (-1) hidden until it warps in.
		/// </summary>
		protected void CreatePlayerTeamVisual(int roundPos)
		{
			_playerTeamVisual = CreateAllyTeamVisual(_gameRule.PlayerTeam, roundPos);
			_ingameUi.SetCharacterVisual(_playerTeamVisual.Deck, true);
		}

		/// <summary>
		/// A team on the player's side shown; at stage slot roundPos, or (-1) hidden until it warps in.
		/// </summary>
		protected DGWVisualTeam CreateAllyTeamVisual(MELNERIOTeam team, int roundPos)
		{
			DGWVisualTeam teamVisual = new DGWVisualTeam();
			teamVisual.Init(team, this);
			team.ClearPresettedSkillDelegate = OnPreselectSkillClear;
			PosCalculator.Instance.SetAllyPos(teamVisual, Mathf.Max(roundPos, 0));
			foreach (DGWVisualChar hero in teamVisual.Deck)
			{
				if (hero != null)
				{
					hero.SetTotalActive(roundPos >= 0);
				}
			}
			return teamVisual;
		}

		/// <summary>An enemy team shown at stage slot roundPos.</summary>
		protected void CreateEnemyTeamVisual(MELNERIOTeam team, int roundPos)
		{
			DGWVisualTeam teamVisual = new DGWVisualTeam();
			teamVisual.Init(team, this);
			PosCalculator.Instance.SetEnemyPos(teamVisual, roundPos);
			_enemyTeamVisualList.Add(teamVisual);
		}

		public void AddVisualCharInfo(int id, DGWVisualChar visualChar)
		{
			_visualChars[id] = visualChar;
		}

		public DGWVisualChar GetVisualChar(int id)
		{
			DGWVisualChar visualChar;
			return _visualChars.TryGetValue(id, out visualChar) ? visualChar : null;
		}

		public DGWVisualChar GetVisualChar(DGWCharacter character)
		{
			return GetVisualChar(character.ID);
		}
		#endregion

		protected Coroutine RunCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		protected void DelayedRun(float seconds, Action action)
		{
			StartCoroutine(Util.Delaying(seconds, action));
		}

		void Update()
		{
			if (_gameRule != null)
			{
				_gameRule.UpdateTime(Time.deltaTime);
			}
		}

		void OnDestroy()
		{
			if (singleton == this)
			{
				singleton = null;
			}
		}

		#region The turn loop
		/// <summary>
		/// One turn: the battle ends if the rule has a result; otherwise the fighter to act and
		/// its target are picked, the action is simulated and shown, the turn is counted, and the
		/// next turn follows once the turn's end has been shown.
		/// </summary>
		protected virtual IEnumerator GameTurnSequence()
		{
			_gameRule.PauseTime();

			if (IsGameEnd())
			{
				yield break;
			}

			yield return RunCoroutine(SelectSequence());

			// A called friend deck takes this turn's place; the turns go on once it has come in.
			if (_isChangeToFriend)
			{
				yield return RunCoroutine(UseFriend());
				yield break;
			}

			isWaitingForTurnFinished = true;
			_gameRule.ResumeTime();
			SimulateTurn();
			while (isWaitingForTurnFinished)
			{
				yield return null;
			}

			_gameRule.PauseTime();
			_gameRule.FinishedAction();

			ShowAffectAfterDoTurn(() => RunCoroutine(GameTurnSequence()));
		}

		/// <summary>The battle is over when the rule has a result: the result follows (OnGameFinished).</summary>
		protected virtual bool IsGameEnd()
		{
			switch (_gameRule.CurrentGameResult)
			{
			case DGWGameRule.GameResult.Win:
			case DGWGameRule.GameResult.Lost:
			case DGWGameRule.GameResult.TurnOver:
				OnGameFinished();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Picks this turn's action. When the player's hero acts in manual mode, the player picks
		/// its target among those it may hit (their bars are marked), or a skill to fire instead.
		/// </summary>
		protected IEnumerator SelectSequence()
		{
			_preSimulateData = Simulator.PreSimulate();
			_visualTurnCnt = _gameRule.RemainingTurns;
			_ingameUi.SetTurnCount(_gameRule.RemainingTurns);

			DGWGameSimulation.PreSimulateData turn = _preSimulateData;
			if (BattleMode != PanelBattle.BattleMode.Manual || turn.Type != DGWGameSimulation.PreSimulateData.TurnType.Normal
				|| turn.Caster.Side != MELNERIOTeamBase.ALLY_SIDE || turn.IsConfusion || turn.VictimList.Count == 0)
			{
				yield break;
			}

			SetTargetMarks(turn.VictimList, true);
			_pickedTarget = null;
			_pickedSkill = null;
			_isWaitingForChoice = true;
			while (_pickedTarget == null && _pickedSkill == null && !_skipUserInputWaitting && BattleMode == PanelBattle.BattleMode.Manual)
			{
				yield return null;
			}
			_isWaitingForChoice = false;
			SetTargetMarks(turn.VictimList, false);

			if (_pickedSkill != null)
			{
				_preSimulateData = new DGWGameSimulation.PreSimulateData();
				_preSimulateData.Type = DGWGameSimulation.PreSimulateData.TurnType.Skill;
				_preSimulateData.SelectedSkill_New = _pickedSkill;
			}
			else if (_pickedTarget != null)
			{
				turn.IsManual = true;
				turn.SelectedVictim = _pickedTarget.orig;
			}
		}

		private void SetTargetMarks(List<DGWCharacter> targets, bool isShown)
		{
			foreach (DGWCharacter target in targets)
			{
				GetVisualChar(target).SetTargetMark(isShown);
			}
		}

		/// <summary>Simulates the turn picked; a turn whose action shows nothing ends at once.</summary>
		private void SimulateTurn()
		{
			_actionPublished = false;
			_turnCount++;
			Simulator.SimulateTurnBaseOnPreCalculus(_preSimulateData);
			if (!_actionPublished)
			{
				isWaitingForTurnFinished = false;
			}
		}

		/// <summary>An action the rule simulated: a normal attack or a skill, shown by its visual.</summary>
		private void OnSkillAffectData(DGWSkillAffectData affectData)
		{
			_actionPublished = true;
			_fallsShown.Clear();
			DGWAffectVisualizer.Tool tool = new DGWAffectVisualizer.Tool(affectData);
			if (affectData.TypeValue == DGWSkillAffectData.Type.Action)
			{
				string action = tool.GetShooter().BaseDataCharacter.AttackAction;
				bool isFarAttack = action.Contains("Bow") || action.Contains("Magic");
				RunCoroutine(isFarAttack ? DGWAffectVisualizer.DefaultFarAttack(tool, false) : DGWAffectVisualizer.DefaultAttack(tool, false));
				return;
			}
			DGWSkillEffectVisual skillVisual = DGWSkillEffectVisual.CreateSkillVisual(tool.GetShooterVisual(), affectData.skillObj);
			RunCoroutine(skillVisual.SkillEffectDirection(tool));
		}

		/// <summary>A single affect the rule reports: a buff gone, the gold or items counted, a zone's effect.</summary>
		private void OnSingleAffectData(DGWAffectData affectData)
		{
			switch (affectData.Action)
			{
			case DGWAffectData.Type.BuffInActive:
				DGWVisualChar owner = GetVisualChar(affectData.Shooter);
				if (owner != null)
				{
					owner.VBuffManager.RemoveVisibleBuff((BuffVisual)Enum.Parse(typeof(BuffVisual), affectData.BuffName));
				}
				break;
			case DGWAffectData.Type.SetGoldCount:
				_ingameUi.SetGoldCount(affectData.IntVal);
				break;
			case DGWAffectData.Type.SetItemCount:
				_ingameUi.SetItemCount(affectData.IntVal);
				break;
			case DGWAffectData.Type.ApplyZoneCondition:
				_ingameUi.AddZoneEffect(affectData.ZoneConditionName);
				break;
			case DGWAffectData.Type.DisposeZoneCondition:
				_ingameUi.RemoveZoneEffect(affectData.ZoneConditionName);
				break;
			}
		}

		/// <summary>
		/// Shows what the turn's end did (healing and damage over time), brings every fighter's
		/// bar up to date, then runs next.
		/// </summary>
		protected void ShowAffectAfterDoTurn(Action next)
		{
			RunCoroutine(ShowTurnFinishedAffects(next));
		}

		private IEnumerator ShowTurnFinishedAffects(Action next)
		{
			List<DGWAffectData> affects = _gameRule.TurnFinishedAffectData;
			foreach (DGWAffectData affectData in affects)
			{
				DGWVisualChar visualChar = GetVisualChar(affectData.Victim);
				if (affectData.Action == DGWAffectData.Type.TurnFinishedHealing)
				{
					DGWAffectVisualizer.ShowDamageLabel(visualChar, affectData.HealValue, DGWAffectVisualizer.LabelType.Heal);
				}
				else if (affectData.Action == DGWAffectData.Type.TurnFinishedDamaging)
				{
					DGWAffectVisualizer.ShowDamageLabel(visualChar, affectData.DOTDamageValue, DGWAffectVisualizer.LabelType.Damage);
					if (affectData.VictimDeath != DGWAffectData.DeathMethod.NotDead)
					{
						DGWAffectVisualizer.DeathAction(affectData, false);
					}
				}
			}
			if (affects.Count > 0)
			{
				affects.Clear();
				yield return new WaitForSeconds(DGWVisualChar.MOTION_TIME);
			}
			foreach (DGWVisualChar visualChar in _visualChars.Values)
			{
				visualChar.SetHPVisualValue(visualChar.orig.MaxHP, visualChar.orig.CurrentHP);
				if (visualChar.orig.IsDead && visualChar.gameObject.activeSelf)
				{
					visualChar.PlayDeath();
				}
			}
			_ingameUi.UpdateHeroes();
			next();
		}

		/// <summary>
		/// dead falls: what it dropped is counted. An action shows a fall once, though each of its
		/// affects carries it (a shooter's death by its damage over time): false when shown already.
		/// </summary>
		public bool OnDeathShown(DGWAffectData affectData, DGWCharacter dead)
		{
			if (!_fallsShown.Add(dead))
			{
				return false;
			}
			foreach (DGWGameRewardManager.Item drop in affectData.DropList)
			{
				// Drops of one kind are counted together; an item drop (its Kind set) is one of it.
				DGWGameRewardManager.Item got = _drops.Find(d => d.Type == drop.Type && d.Kind == drop.Kind);
				if (got == null)
				{
					_drops.Add(got = new DGWGameRewardManager.Item { Type = drop.Type, Kind = drop.Kind });
				}
				got.Amount += drop.Amount > 0 ? drop.Amount : 1;
			}
			if (affectData.GoldAmount >= 0)
			{
				_ingameUi.SetGoldCount(affectData.GoldAmount);
			}
			if (affectData.ItemAmount >= 0)
			{
				_ingameUi.SetItemCount(affectData.ItemAmount);
			}
			_ingameUi.UpdateHeroes();
			return true;
		}

		public void OnGameEvent(GameEvent gameEvent, object param = null)
		{
			switch (gameEvent)
			{
			case GameEvent.UpdatePlayerThumbnail:
				_ingameUi.UpdateHeroes();
				break;
			}
		}
		#endregion

		#region The player's choices
		/// <summary>A fighter's bar was clicked: while the player picks a target, it is the target if it may be hit.</summary>
		public void OnCharClicked(DGWVisualChar visualChar)
		{
			if (_isWaitingForChoice && visualChar != null && _preSimulateData.VictimList.Contains(visualChar.orig))
			{
				_pickedTarget = visualChar;
			}
		}

		/// <summary>
		/// A skill of the player's hero was clicked: if it is ready, it fires at the next turn
		/// (at once, when the player is picking a target).
		/// </summary>
		public void OnSkillPresetClicked(DGWVisualChar hero, int skillIdx)
		{
			DGWNewSkill skill = hero.orig.ActiveSkill[skillIdx];
			if (hero.orig.IsDead || !skill.CanUseSkill())
			{
				return;
			}
			hero.orig.CurrentTeam.SetPreselectedSkill(hero.orig, skillIdx);
			_skillPreselectCount++;
			if (_isWaitingForChoice)
			{
				_pickedSkill = skill;
			}
		}

		/// <summary>The skill chosen has fired (or was dropped): the skill list closes.</summary>
		public void OnPreselectSkillClear(MELNERIOTeam team)
		{
			_ingameUi.OnCharDeselect();
		}

		/// <summary>
		/// The battle mode goes Manual, SemiAuto, FullAuto and round again (out of Manual, the
		/// turn waiting for the player's pick is played by the AI).
		/// </summary>
		public void OnAutoButtonClicked()
		{
			BattleMode = (PanelBattle.BattleMode)(((int)BattleMode + 1) % 3);
			PanelBattle.initialBattleMode = BattleMode;
			_ingameUi.SetAutoIcon();
		}

		/// <summary>The battle plays at double speed, or at normal speed again.</summary>
		public void OnSpeedButtonClicked()
		{
			GameSpeed = GameSpeed > 1f ? 1f : 2f;
			_isSpeedChanged = true;
		}

		/// <summary>The player's tactics go to the next kind.</summary>
		public void OnTacticsButtonClicked()
		{
			int next = ((int)SelfInfo.Instance.GetSkillTactics() + 1) % Enum.GetValues(typeof(BaseData.SkillTactics.ETYPE)).Length;
			OnTacticsBtnPressed(next, false);
		}

		/// <summary>The tactics the player's team fights with (isSetup: as the battle starts).</summary>
		protected virtual void OnTacticsBtnPressed(int tactics, bool isSetup)
		{
			BaseData.SkillTactics.ETYPE type = (BaseData.SkillTactics.ETYPE)tactics;
			_gameRule.SetPlayerTactics(type);
			SelfInfo.Instance.SetSkillTactics(type);
			_ingameUi.SetTacticsIcon(type);
			if (!isSetup)
			{
				_tacticsChangeCount++;
			}
		}

		public void OnFriendButtonClicked()
		{
			OnChangeToFriendDeckButtonPushed();
		}

		/// <summary>The friend's deck is called in (Adventure).</summary>
		protected virtual void OnChangeToFriendDeckButtonPushed()
		{
		}

		protected virtual IEnumerator UseFriend()
		{
			yield break;
		}

		/// <summary>The deck swap (DGWFriendHandler_Visual.ChangeDeckFlag) has been shown.</summary>
		public virtual void ChangeDeckEnd(int flag = 0)
		{
		}
		#endregion

		#region The result
		protected abstract void OnGameFinished();

		/// <summary>Sends the battle's result; endAction runs when the server has answered.</summary>
		protected abstract void SendGameResultToServer(Action endAction);

		protected abstract void ResultReceiver(ResultInfoBase receivedData);

		/// <summary>
		/// The result sent to the server: won or not, the turns played, the round reached, the
		/// fighters lost on each side, what the player changed during the battle; and, to show
		/// what the answer changes, the player's level, EXP, gold and heroes as they are now.
		/// </summary>
		protected void BaseResultSetting()
		{
			_resultInfoBase.IsWin = _gameRule.CurrentGameResult == DGWGameRule.GameResult.Win;
			_resultInfoBase.TurnCount = _turnCount;
			_resultInfoBase.CurrRound = CurrentRoundCount;
			_resultInfoBase.ActID = _gameRule.SelectedDungeonKey.ActID;
			_resultInfoBase.OurDeadSlots = DeadSlots(_gameRule.PlayerTeam);
			_resultInfoBase.EnemyDeadSlots = DeadSlots(_gameRule.EnemyTeam);
			_resultInfoBase.IsSpeedChanged = _isSpeedChanged;
			_resultInfoBase.TacticsChangeCount = _tacticsChangeCount;
			_resultInfoBase.SkillPreselectCount = _skillPreselectCount;

			SelfInfo.User user = SelfInfo.Instance.UserInfo;
			_resultInfoBase.PrevUserLevel = user.Lv;
			_resultInfoBase.PrevUserEXP = user.EXP;
			_resultInfoBase.PrevGold = user.Gold;
			_resultInfoBase.PrevGameWin = _resultInfoBase.IsWin;
			_prevPieces = new Dictionary<int, int>(SelfInfo.Instance.NumberPieceOfHeroDic);
			_resultInfoBase.PrevCharInven = new Dictionary<ulong, SelfInfo.Character>();
			foreach (DGWCharacter hero in _gameRule.PlayerTeam.Deck)
			{
				if (hero != null)
				{
					SelfInfo.Character now = hero.SelfInfoCharacter;
					_resultInfoBase.PrevCharInven[now.CSN] = new SelfInfo.Character(-1, now.Lv, now.EXP, 0, 0, 0, -1, null);
				}
			}
		}

		private static List<int> DeadSlots(MELNERIOTeam team)
		{
			List<int> slots = new List<int>();
			for (int i = 0; i < team.Deck.Length; i++)
			{
				if (team.Deck[i] != null && team.Deck[i].IsDead)
				{
					slots.Add(i);
				}
			}
			return slots;
		}

		/// <summary>
		/// The result window (won or lost) with what the server's answer changed and what the
		/// battle dropped; its OK goes back to the lobby. A level gained is congratulated.
		/// </summary>
		protected virtual void ProceedGameResult()
		{
			GameObject window = MonoSingleton<UIManager>.Instance.OpenBattleResult(_resultInfoBase.IsWin || _battleResultShowWinPrefab);
			_panelBattleResult = window.GetComponent<DGWPanelBattleResult>();
			_panelBattleResult.InitializeBattle(_resultInfoBase, GetRewards());
			_panelBattleResult.onOkClickedDelegate = OnGameResultWindow_OkClicked;
			if (SelfInfo.Instance.UserInfo.Lv > _resultInfoBase.PrevUserLevel)
			{
				CongratPopUp.Instance.InsertPopup(CongratPopUp.INFO_TYPE.LevelUp, "Level Up");
			}
		}

		/// <summary>
		/// What the battle brought: the gold the answer gave (the monsters' gold), what the battle
		/// dropped, and the hero pieces the answer gave that it did not drop (the honor and
		/// equipment dungeons tell theirs at the end).
		/// </summary>
		private List<DGWGameRewardManager.Item> GetRewards()
		{
			List<DGWGameRewardManager.Item> rewards = new List<DGWGameRewardManager.Item>();
			long gold = SelfInfo.Instance.UserInfo.Gold - _resultInfoBase.PrevGold;
			if (gold > 0)
			{
				rewards.Add(new DGWGameRewardManager.Item { Type = BaseData.PvEDungeon.EREWARD.GOLD, Amount = gold });
			}
			rewards.AddRange(_drops);
			foreach (KeyValuePair<int, int> pieces in SelfInfo.Instance.NumberPieceOfHeroDic)
			{
				int prev;
				_prevPieces.TryGetValue(pieces.Key, out prev);
				if (pieces.Value > prev && !_drops.Exists(d => d.Type == BaseData.PvEDungeon.EREWARD.CHARACTER_PIECE && d.Kind == pieces.Key))
				{
					rewards.Add(new DGWGameRewardManager.Item { Type = BaseData.PvEDungeon.EREWARD.CHARACTER_PIECE, Kind = pieces.Key, Amount = pieces.Value - prev });
				}
			}
			return rewards;
		}

		protected void DontShowNextOrPrevDungeonBtn()
		{
			_dontShowNextOrPrevDungeonBtn = true;
		}

		private void OnGameResultWindow_OkClicked()
		{
			LeaveBattle(ViewNo.kContentsMainView);
		}

		protected void OnGameResultWindow_ShopMoveClicked()
		{
			LeaveBattle(ViewNo.kShopView);
		}

		protected void OnGameResultWindow_HeroInvenMoveClicked()
		{
			LeaveBattle(ViewNo.kMyHomeView);
		}

		protected void OnGameResultWindow_ItemInvenMoveClicked()
		{
			LeaveBattle(ViewNo.kInventoryView);
		}

		/// <summary>Back to the lobby, at view.</summary>
		private void LeaveBattle(ViewNo view)
		{
			Destroy(_panelBattleResult.gameObject);
			SceneChanger.ChangeScene(SceneList.Lobby, view);
		}
		#endregion
	}
}
