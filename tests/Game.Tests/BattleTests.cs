using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using MELNERIO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The battle's rules through a real adventure battle: DGWGameRule_Adventure.InitGame on the
	/// signed-in player's seeded deck (Bran, Kaia, Rook front; Sela behind Bran, Vex behind Kaia)
	/// against stage 0-0 (easy) of BaseData's rounds (round 0: a slime and a goblin in front).
	/// </summary>
	public class BattleTests
	{
		private static DGWGameRule_Adventure StartAdventure(int seed)
		{
			TestServer.BootClient("Login");
			TestServer.Server.State.PlayerUdid = "battle-device";
			TestServer.Server.State.Tickets["ticket-battle"] = "battle-device";
			HTTPRequest req = new HTTPRequest("pjcharget");
			req.EncodeStr("LoginTicket", "ticket-battle");
			GameHTTPHandler.instance.SendRequest(req, (res, param) => SelfInfo.Instance.CopyLoginResponseData(res));
			EngineHost.Run(0.5f);

			new GameObject("InGameUI").AddComponent<DGWInGameUI>();
			PanelBattle.initialGameMode = PanelBattle.GameMode.Adventure;
			PanelBattle.initialBattleMode = PanelBattle.BattleMode.Manual;
			SelfInfo.Instance.SelDungeonKey = new BaseData.PvEDungeon.Key(0, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY);
			DGWGameRule_Adventure rule = new DGWGameRule_Adventure();
			rule.SetUsedDeckName(SelfInfo.DeckName.Normal);
			rule.InitGame();
			// The battle scene hands the stage's drops (pvestart) to the reward manager; none here.
			rule.RewardManager.Init(null, null, rule.SelectedDungeonKey);
			Seed(rule, seed);
			return rule;
		}

		/// <summary>
		/// Both of the battle's random sources: UnityEngine.Random and the simulator's own.
		/// </summary>
		private static void Seed(DGWGameRule rule, int seed)
		{
			UnityEngine.Random.InitState(seed);
			typeof(DGWGameSimulation).GetField("randomMachine", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(rule.Simulator, new System.Random(seed));
		}

		private static DGWCharacter Hero(DGWGameRule rule, int id)
		{
			return System.Array.Find(rule.RightTeam.Deck, c => c != null && c.SelfInfoCharacter.ID == id);
		}

		private static DGWBuff Buff(DGWCharacter chr, string text)
		{
			return chr.BuffSystem.Add(BuffData.CreatedBuffNuffBasedOnString(text));
		}

		private static DGWAffectData Hit(DGWGameRule rule, DGWCharacter caster, DGWCharacter victim, int seed)
		{
			Seed(rule, seed);
			victim.SetHP(victim.MaxHP);
			DGWEtcInfo info = DGWEtcInfo.GetInstance();
			info.type = DGWEtcInfo.Type.NormalAttack;
			info.Shooter = caster;
			info.Victim = victim;
			return DGWEvent.NormalAttack(caster, victim, info);
		}

		private static DGWSkillAffectData Act(DGWGameRule rule, DGWCharacter caster, DGWCharacter victim)
		{
			DGWSkillAffectData result = null;
			rule.Simulator.AffectDataDelegate = data => result = data;
			DGWGameSimulation.PreSimulateData turn = new DGWGameSimulation.PreSimulateData();
			turn.Type = DGWGameSimulation.PreSimulateData.TurnType.Normal;
			turn.Caster = caster;
			turn.IsManual = true;
			turn.SelectedVictim = victim;
			rule.Simulator.SimulateTurnBaseOnPreCalculus(turn);
			return result;
		}

		/// <summary>
		/// Damage is rounded to whole points, so ratios of damages agree to about a percent.
		/// </summary>
		private static void AssertNear(float expected, float actual)
		{
			Assert.InRange(actual, expected * 0.99f, expected * 1.01f);
		}

		private static DGWGameRule.GameResult RunTurns(DGWGameRule rule)
		{
			for (int action = 0; action < 500 && rule.CurrentGameResult == DGWGameRule.GameResult.Invalid; action++)
			{
				rule.Simulator.SimulateTurnBaseOnPreCalculus(rule.Simulator.PreSimulate());
				rule.FinishedAction();
			}
			return rule.CurrentGameResult;
		}

		[Fact]
		public void TheFastestLivingFighterActsNextAndPaysTheSpeedOfAllOthers()
		{
			DGWGameRule_Adventure rule = StartAdventure(1);
			List<DGWCharacter> all = new List<DGWCharacter>();
			all.AddRange(rule.RightTeam.Deck);
			all.AddRange(rule.LeftTeam.Deck);
			all.RemoveAll(c => c == null);
			int totalSpeed = all.Sum(c => c.Speed);
			Dictionary<DGWCharacter, int> before = all.ToDictionary(c => c, c => c.CurrentSpeed);

			int team, slot;
			DGWTargetSelector.GetCaster(rule.Simulator, out team, out slot);

			// Sela (speed 120) goes first; her gauge pays the total, every other gauge gains its speed.
			DGWCharacter sela = Hero(rule, 1004);
			Assert.Equal(sela, rule.Simulator.GetCharByIdx(team, slot));
			Assert.Equal(3, DGWInGameUI.Instance.LeftCornerCharIdx);
			Assert.All(all, c => Assert.Equal(before[c] + (c == sela ? -totalSpeed : c.Speed), c.CurrentSpeed));

			DGWTargetSelector.GetCaster(rule.Simulator, out team, out slot);
			Assert.Equal(Hero(rule, 1003), rule.Simulator.GetCharByIdx(team, slot));

			// A stunned fighter's gauge stands still while it cannot act.
			DGWCharacter slime = rule.LeftTeam.Deck[0];
			Buff(slime, "Name=Daze,FV=Stun:1");
			int slimeSpeed = slime.CurrentSpeed;
			DGWTargetSelector.GetCaster(rule.Simulator, out team, out slot);
			Assert.NotEqual(slime, rule.Simulator.GetCharByIdx(team, slot));
			Assert.Equal(slimeSpeed, slime.CurrentSpeed);
		}

		[Fact]
		public void TheFrontRowShieldsTheBackAndInvisibleAgroAndConfusionChangeWhoCanBeHit()
		{
			DGWGameRule_Adventure rule = StartAdventure(2);
			// A stone brute joins the enemy's front row: its attack type (SELF) cannot reach a back
			// slot past a living fighter in front of it.
			DGWCharacter brute = new DGWCharacter();
			brute.Initialize(new SelfInfo.Character(5006, 1, 0, 0, 0));
			rule.LeftTeam.AddCharacterToTeam(brute, 2);
			Func<int[]> victims = () =>
			{
				DGWGameSimulation.PreSimulateData data = new DGWGameSimulation.PreSimulateData();
				data.Caster = brute;
				DGWTargetSelector.GetAvailableVictims(rule.Simulator, brute, data);
				return data.VictimList.Select(c => c.SelfInfoCharacter.ID).ToArray();
			};

			Assert.Equal(new[] { 1001, 1002, 1003 }, victims());
			Hero(rule, 1001).SetHP(null, 0);
			Assert.Equal(new[] { 1002, 1003, 1004 }, victims());
			Buff(Hero(rule, 1003), "Name=Veil,FV=Invisible:1");
			Assert.Equal(new[] { 1002, 1004 }, victims());
			Buff(Hero(rule, 1002), "Name=Taunt,FV=Agro:1");
			Assert.Equal(new[] { 1002 }, victims());
			Buff(brute, "Name=Daze,FV=Confusion:1");
			Assert.Equal(new[] { 5002, 5001 }, victims());
		}

		[Fact]
		public void NormalAttackDamageFollowsCritDefenceElementAndEvasion()
		{
			DGWGameRule_Adventure rule = StartAdventure(3);
			DGWCharacter sela = Hero(rule, 1004);
			DGWCharacter slime = rule.LeftTeam.Deck[0];
			DGWCharacter goblin = rule.LeftTeam.Deck[1];
			DGWBuff noCrit = Buff(sela, "Name=Calm,FV=CT:-100");
			DGWBuff slimeSteady = Buff(slime, "Name=Steady,FV=ET:-100");
			Buff(goblin, "Name=Steady,FV=ET:-100");

			// Same draws: water against the fire goblin hits 1.2 times as hard, and damage goes
			// with 1 / (defence + the defence constant).
			DGWAffectData onSlime = Hit(rule, sela, slime, 7);
			DGWAffectData onGoblin = Hit(rule, sela, goblin, 7);
			float c = EnterPrototypeSimulation.constaValue;
			Assert.False(onSlime.IsElemental);
			Assert.True(onGoblin.IsElemental);
			AssertNear(1.2f * (slime.Defense + c) / (goblin.Defense + c), (float)onGoblin.DamageValue / onSlime.DamageValue);
			Assert.Equal(slime.MaxHP - onSlime.DamageValue, slime.CurrentHP);

			// A critical hit adds the critical range (Sela: 70%).
			sela.BuffSystem.RemoveBuff(noCrit);
			Buff(sela, "Name=Focus,FV=CT:100");
			DGWAffectData critical = Hit(rule, sela, slime, 7);
			Assert.True(critical.IsCritical);
			AssertNear(1f + sela.CriticalRange / 100f, (float)critical.DamageValue / onSlime.DamageValue);

			// A sure evasion that the attacker's accuracy roll does not catch leaves the slime whole.
			slime.BuffSystem.RemoveBuff(slimeSteady);
			Buff(slime, "Name=Blur,FV=ET:100");
			DGWAffectData evaded = Hit(rule, sela, slime, 6);
			Assert.True(evaded.IsEvasion && evaded.IsPerfectEvade);
			Assert.Equal(-1, evaded.DamageValue);
			Assert.Equal(slime.MaxHP, slime.CurrentHP);
		}

		[Fact]
		public void AHitOnAHeroWhoHandsItsWoundsToATankLandsOnTheTank()
		{
			DGWGameRule_Adventure rule = StartAdventure(3);
			DGWCharacter sela = Hero(rule, 1004);
			DGWCharacter bran = Hero(rule, 1001);
			Buff(sela, "Name=Cover,FV=GivMyDmgToTanker:0.5");

			DGWAffectData hit = Hit(rule, rule.LeftTeam.Deck[1], sela, 7);
			Assert.Same(bran, hit.tanker);
			Assert.True(hit.DamageValue > 0);
			Assert.Equal(sela.MaxHP, sela.CurrentHP);
			Assert.Equal(bran.MaxHP - hit.DamageValue, bran.CurrentHP);
		}

		[Fact]
		public void ASkillAppliesItsEffectThenWaitsForItsCoolTime()
		{
			DGWGameRule_Adventure rule = StartAdventure(4);
			DGWCharacter kaia = Hero(rule, 1002);
			DGWCharacter rook = Hero(rule, 1003);
			DGWNewSkill shieldWall = kaia.ActiveSkill[0];
			float defence = rook.GetFactor(BuffData.Factor.Type.DEF);

			// Shield Wall: every ally's DEF +0.3 (+0.02 a skill level) for two turns.
			Assert.True(shieldWall.CanUseSkill());
			shieldWall.StartSkillSequence();
			Assert.Equal(defence + 0.32f, rook.GetFactor(BuffData.Factor.Type.DEF), 3);

			// Its own cool time (6 s) starts; the team's other skills wait the global cool time.
			Assert.Equal(6f, shieldWall.CurrentCoolTime);
			Assert.Equal(DGWNewSkill.GLOBAL_COOLTIME, kaia.ActiveSkill[1].CurrentCoolTime);
			Assert.False(shieldWall.CanUseSkill());
			rule.UpdateTime(5.5f);
			Assert.False(shieldWall.CanUseSkill());
			rule.UpdateTime(0.5f);
			Assert.True(shieldWall.CanUseSkill());
		}

		[Fact]
		public void AnEnemySkillListedAfterAPassiveFiresFromItsOwnSlot()
		{
			DGWGameRule_Adventure rule = StartAdventure(5);
			// The brute's skills are [201 (passive), 301 Club Smash]: Club Smash sits in slot 1.
			DGWCharacter brute = new DGWCharacter();
			brute.Initialize(new SelfInfo.Character(5006, 1, 0, 0, 0));
			rule.LeftTeam.AddCharacterToTeam(brute, 2);
			Assert.Null(brute.ActiveSkill[0]);
			Assert.Equal(1, brute.ActiveSkill[1].Idx);

			DGWGameSimulation.PreSimulateData turn = rule.Simulator.PreSimulate();
			Assert.Equal(DGWGameSimulation.PreSimulateData.TurnType.Skill, turn.Type);
			Assert.Same(brute.ActiveSkill[1], turn.SelectedSkill_New);
			DGWSkillAffectData result = null;
			rule.Simulator.AffectDataDelegate = data => result = data;
			rule.Simulator.SimulateTurnBaseOnPreCalculus(turn);
			DGWAffectData smash = Assert.Single(result.DataList);
			Assert.Equal(DGWAffectData.Type.Damaging, smash.Action);
			Assert.Equal(smash.Victim.MaxHP - smash.DamageValue, smash.Victim.CurrentHP);
		}

		[Fact]
		public void ABuffParsedFromItsTextHoldsItsConditionAndEndsAfterItsTurns()
		{
			DGWGameRule_Adventure rule = StartAdventure(6);
			DGWCharacter sela = Hero(rule, 1004);
			DGWCharacter slime = rule.LeftTeam.Deck[0];
			DGWCharacter goblin = rule.LeftTeam.Deck[1];
			DGWBuff fury = Buff(sela, "Name=Fury,FC=WhenTargetClassIs(TANKER),FV=ATT:0.5,LC=TURN:2");

			// The ATT bonus holds only against a tanker (the slime).
			DGWEtcInfo onTanker = new DGWEtcInfo { type = DGWEtcInfo.Type.NormalAttack, Shooter = sela, Victim = slime };
			DGWEtcInfo onDealer = new DGWEtcInfo { type = DGWEtcInfo.Type.NormalAttack, Shooter = sela, Victim = goblin };
			Assert.Equal(0.5f, sela.GetFactor(BuffData.Factor.Type.ATT, onTanker) - sela.GetFactor(BuffData.Factor.Type.ATT, onDealer), 3);

			// Each of Sela's actions takes a turn off it: two turns, then it is gone.
			Act(rule, sela, goblin);
			Assert.Contains(fury, sela.BuffSystem.BuffList);
			Act(rule, sela, goblin);
			Assert.DoesNotContain(fury, sela.BuffSystem.BuffList);
		}

		[Fact]
		public void DamageOverTimeHurtsTheVictimWhenItActsUntilItsTurnsRunOut()
		{
			DGWGameRule_Adventure rule = StartAdventure(7);
			DGWCharacter vex = Hero(rule, 1005);
			DGWCharacter bran = Hero(rule, 1001);
			DGWCharacter slime = rule.LeftTeam.Deck[0];

			// Venom Cloud poisons every enemy for three turns.
			DGWNewSkill venom = vex.ActiveSkill[0];
			Assert.True(venom.CanUseSkill());
			venom.StartSkillSequence();
			DGWCharacter.DOT poison = Assert.Single(slime.GetDOTList());
			Assert.Equal(DGWCharacter.DOTType.Poison, poison.Type);
			Assert.True(poison.DotAmount > 0);

			for (int turn = 0; turn < 3; turn++)
			{
				DGWAffectData attack = Act(rule, slime, bran).DataList[0];
				Assert.True(attack.IsDot);
				Assert.Equal(poison.DotAmount, attack.DOTDamageValue);
			}
			Assert.Equal(0, slime.TotalDOTCount());
			Assert.False(Act(rule, slime, bran).DataList[0].IsDot);
		}

		[Fact]
		public void AnAdventureRoundEndsInWinTurnOverOrLost()
		{
			DGWGameRule_Adventure rule = StartAdventure(8);

			// Round 0: the heroes beat the slime and the goblin, and each kill pays gold.
			Assert.Equal(DGWGameRule.GameResult.Win, RunTurns(rule));
			Assert.True(rule.GoldCount > 0);

			// Round 1 with one turn left: everyone acts once, nobody is wiped out.
			rule.CurrentRound++;
			rule.ResetRound();
			Assert.Equal(30, rule.RemainingTurns);
			rule.RemainingTurns = 1;
			Assert.Equal(DGWGameRule.GameResult.TurnOver, RunTurns(rule));
			Assert.True(rule.LeftTeam.GetAliveCount() > 0 && rule.RightTeam.GetAliveCount() > 0);

			// Round 2 with the enemies' attack at six times and the heroes' at a fifth: the heroes fall.
			rule.CurrentRound++;
			rule.ResetRound();
			foreach (DGWCharacter fighter in rule.LeftTeam.Deck.Concat(rule.RightTeam.Deck))
			{
				if (fighter != null)
					Buff(fighter, fighter.Side == MELNERIOTeamBase.ENEMY_SIDE ? "Name=Rage,FV=ATT:5,LC=ROUND:1" : "Name=Fear,FV=ATT:-0.8,LC=ROUND:1");
			}
			Assert.Equal(DGWGameRule.GameResult.Lost, RunTurns(rule));
			Assert.Equal(0, rule.PlayerTeam.GetAliveCount());
		}
	

		[Fact]
		public void AnEnemyFallingToItsOwnWoundDropsItsOwnLootNotItsTargets()
		{
			DGWGameRule_Adventure rule = StartAdventure(5);
			// The stage's drops as the start gives them: the slime (slot 0) gold, the goblin (slot 1) a recipe.
			rule.RewardManager.Init(new Dictionary<int, Dictionary<int, ArrayList>>
			{
				{ 0, new Dictionary<int, ArrayList> { { 0, new ArrayList { 1, 24f } }, { 1, new ArrayList { 7, 301f } } } },
			}, null, rule.SelectedDungeonKey);
			DGWCharacter goblin = rule.LeftTeam.Deck[1];

			// The goblin dies by its own damage over time as it strikes Bran, the hero in slot 0.
			DGWAffectData affect = new DGWAffectData();
			affect.Shooter = goblin;
			affect.Victim = Hero(rule, 1001);
			affect.ShooterDeath = DGWAffectData.DeathMethod.WithDOT;
			rule.OnUnitDeath(affect);

			DGWGameRewardManager.Item drop = Assert.Single(affect.DropList);
			Assert.Equal(BaseData.PvEDungeon.EREWARD.EQUIP_RECIPE, drop.Type);

			// The slime's wound kills it as Bran's perfect guard turns its strike away: it still drops its gold.
			DGWCharacter slime = rule.LeftTeam.Deck[0];
			slime.AddDOT(DGWCharacter.DOTType.Poison, DGWCharacter.DOTMethod.OnCharActiveTurn, slime.MaxHP, 3, "dot_poison");
			Buff(Hero(rule, 1001), "Name=Wall,FV=PerfectGuard:1");
			DGWAffectData guarded = Hit(rule, slime, Hero(rule, 1001), 5);
			Assert.True(guarded.IsPerfectGuard && slime.IsDead);
			Assert.Equal(BaseData.PvEDungeon.EREWARD.GOLD, Assert.Single(guarded.DropList).Type);
		}
	}
}
