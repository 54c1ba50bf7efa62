using System;
using System.Collections;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Shows what an action did (DGWSkillAffectData): the attacker's moves, the hits with their
	/// labels and HP bars, deaths, reflected and drained damage, damage over time and healing, and
	/// at its end hands the turn back to the battle (TurnFinished).
	/// </summary>
	public static class DGWAffectVisualizer
	{
		public enum LabelType
		{
			Damage,
			Heal,
			Evasion,
			Resist,
			PerfectGuard,
		}

		/// <summary>The action shown, with its shooter and main target.</summary>
		public class Tool
		{
			private static readonly DGWAffectData NoAffect = new DGWAffectData();

			private readonly DGWSkillAffectData _data;

			public Tool(DGWSkillAffectData data)
			{
				_data = data;
			}

			/// <summary>The action's first affect (on its main target); an empty one when it touched nobody.</summary>
			public DGWAffectData AffectInfo
			{
				get { return _data.DataList.Count > 0 ? _data.DataList[0] : NoAffect; }
			}

			public DGWSkillAffectData GetData()
			{
				return _data;
			}

			/// <summary>Who acted: the skill's owner, or the attacker of a normal attack.</summary>
			public DGWCharacter GetShooter()
			{
				return _data.skillObj != null ? _data.SkillOwner : AffectInfo.Shooter;
			}

			public DGWVisualChar GetShooterVisual()
			{
				return DGWGameRule_Visual.Instance.GetVisualChar(GetShooter());
			}

			/// <summary>The main target's visual fighter; null when the action touched nobody.</summary>
			public DGWVisualChar GetTargetVisual()
			{
				return AffectInfo.Victim != null ? DGWGameRule_Visual.Instance.GetVisualChar(AffectInfo.Victim) : null;
			}
		}

		public const float MOVE_TIME = 0.2f;

		private static DGWVisualChar Visual(DGWCharacter character)
		{
			return DGWGameRule_Visual.Instance.GetVisualChar(character);
		}

		/// <summary>The action has been shown: the battle goes on to the next turn.</summary>
		public static IEnumerator TurnFinished(Tool tool)
		{
			yield return null;
			DGWGameRule_Visual.Instance.isWaitingForTurnFinished = false;
		}

		#region Labels and HP
		/// <summary>A floating label over target: the amount lost or healed, or what the hit met.</summary>
		public static void ShowDamageLabel(DGWVisualChar target, int value, LabelType type, bool isCritical = false)
		{
			string text;
			switch (type)
			{
			case LabelType.Heal: text = "+" + value; break;
			case LabelType.Evasion: text = "Miss"; break;
			case LabelType.Resist: text = "Resist"; break;
			case LabelType.PerfectGuard: text = "Guard"; break;
			default: text = "-" + value + (isCritical ? "!" : string.Empty); break;
			}
			Vector3 pos = target.GetPivotPos(DGWVisualChar.Pivot.HIT_POS) - PanelBattle.Instance.camera.transform.localPosition;
			UIBoxPusher.Push(DGWInGameUI.Instance.LabelParent, text, pos);
		}

		/// <summary>
		/// Hit dmgIndex of dmgCount of a hit's damage: its share of the damage as a label, and the
		/// HP bar down by it (to the HP after the hit on the last).
		/// </summary>
		public static void TargetHeroHpUpdate(DGWAffectData affectData, DGWVisualChar target, int dmgCount, int dmgIndex)
		{
			int hpBefore = affectData.VictimCurrentHPValueByDamage + affectData.DamageValue;
			int shownBefore = affectData.DamageValue * dmgIndex / dmgCount;
			int shownAfter = affectData.DamageValue * (dmgIndex + 1) / dmgCount;
			ShowDamageLabel(target, shownAfter - shownBefore, LabelType.Damage, affectData.IsCritical);
			target.SetHPVisualValue(affectData.VictimMaxHPValueByDamage, hpBefore - shownAfter);
		}

		public static void PlayCharHitAudio(DGWCharacter character)
		{
			Util.PlayAudio("Audio_Global", "hit", 1f);
		}

		/// <summary>
		/// The affect's shooter (isShooter) or real victim falls; what it dropped is counted.
		/// </summary>
		public static void DeathAction(DGWAffectData affectData, bool isShooter)
		{
			DGWCharacter dead = isShooter ? affectData.Shooter : affectData.RealVictim;
			if (!DGWGameRule_Visual.Instance.OnDeathShown(affectData, dead))
			{
				return;
			}
			Visual(dead).PlayDeath();
			Util.PlayAudio("Audio_Global", "death", 1f);
		}

		/// <summary>Each damaging affect of the action on its victim, one after another.</summary>
		private static IEnumerator ShowHits(Tool tool)
		{
			foreach (DGWAffectData affectData in tool.GetData().DataList)
			{
				if (affectData.Action != DGWAffectData.Type.Damaging || affectData.CannotAttack)
				{
					continue;
				}
				DGWVisualChar target = Visual(affectData.RealVictim);
				if (affectData.IsPerfectEvade)
				{
					ShowDamageLabel(target, 0, LabelType.Evasion);
				}
				else if (affectData.IsPerfectGuard)
				{
					ShowDamageLabel(target, 0, LabelType.PerfectGuard);
				}
				else if (affectData.IsSkillResistant)
				{
					ShowDamageLabel(target, 0, LabelType.Resist);
				}
				else
				{
					TargetHeroHpUpdate(affectData, target, 1, 0);
				}
				if (affectData.VictimDeath != DGWAffectData.DeathMethod.NotDead)
				{
					DeathAction(affectData, false);
				}
				else
				{
					PlayCharHitAudio(target.orig);
				}
				yield return new WaitForSeconds(DGWVisualChar.MOTION_TIME);
			}
		}
		#endregion

		#region Attacks
		/// <summary>
		/// A melee attack: the attacker walks to its target, strikes (fromSkill: a skill's
		/// strike), the hits are shown and it walks back; then what follows the action, and the
		/// turn ends.
		/// </summary>
		public static IEnumerator DefaultAttack(Tool tool, bool fromSkill)
		{
			DGWVisualChar shooter = tool.GetShooterVisual();
			DGWVisualChar target = tool.GetTargetVisual();
			if (target != null)
			{
				yield return Util.RunCoroutine(GotoEnemy(shooter, target));
				shooter.PlayMotion(fromSkill ? "SkillAttack" : "Attack");
				yield return Util.RunCoroutine(ShowHits(tool));
				yield return Util.RunCoroutine(GoBack(shooter));
			}
			yield return Util.RunCoroutine(FinishAction(tool));
		}

		/// <summary>
		/// A ranged attack: the attacker shoots from its place, its shot flies to the target, the
		/// hits are shown; then what follows the action, and the turn ends.
		/// </summary>
		public static IEnumerator DefaultFarAttack(Tool tool, bool fromSkill)
		{
			DGWVisualChar shooter = tool.GetShooterVisual();
			DGWVisualChar target = tool.GetTargetVisual();
			if (target != null)
			{
				shooter.PlayMotion(fromSkill ? "SkillAttack" : "RangedAttack");
				GameObject shot = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + "NormalShot");
				shot.transform.localPosition = shooter.GetPivotPos(DGWVisualChar.Pivot.FIRING_POS);
				iTween.MoveTo(shot, iTween.Hash("position", target.GetPivotPos(DGWVisualChar.Pivot.HIT_POS), "time", MOVE_TIME, "islocal", true));
				UnityEngine.Object.Destroy(shot, MOVE_TIME);
				yield return new WaitForSeconds(MOVE_TIME);
				yield return Util.RunCoroutine(ShowHits(tool));
			}
			yield return Util.RunCoroutine(FinishAction(tool));
		}

		private static IEnumerator FinishAction(Tool tool)
		{
			yield return Util.RunCoroutine(ExpressReflect(tool));
			yield return Util.RunCoroutine(ExpressAbsorb(tool));
			yield return Util.RunCoroutine(ExpressDot(tool));
			yield return Util.RunCoroutine(ExpressAutoHeal(tool));
			yield return Util.RunCoroutine(TurnFinished(tool));
		}

		/// <summary>
		/// A close strike on the main target: its effect and sound, and hit dmgIndex of dmgCount
		/// of its damage.
		/// </summary>
		public static IEnumerator NormalNearAttackSequence(Tool tool, string effectName, string soundName, int dmgCount, int dmgIndex)
		{
			DGWVisualChar target = tool.GetTargetVisual();
			DGWAffectData affectData = tool.AffectInfo;
			GameObject effect = Util.CreatePrefabOnGameWorld(Util.INGAME_EFFECT_POS + effectName);
			effect.transform.localPosition = target.GetPivotPos(DGWVisualChar.Pivot.HIT_POS);
			UnityEngine.Object.Destroy(effect, DGWVisualChar.MOTION_TIME);
			Util.PlayAudio(Util.EFFECT_AUDIO_POS, soundName, 1f);
			if (affectData.Action == DGWAffectData.Type.Damaging && affectData.DamageValue > -1)
			{
				TargetHeroHpUpdate(affectData, target, dmgCount, dmgIndex);
				if (affectData.VictimDeath != DGWAffectData.DeathMethod.NotDead && dmgCount == dmgIndex + 1)
				{
					DeathAction(affectData, false);
				}
			}
			yield return new WaitForSeconds(DGWVisualChar.MOTION_TIME);
		}

		/// <summary>Each tanker that took a hit for an ally steps in front of it, then back.</summary>
		public static IEnumerator SacrificeSequence(Tool tool, float delay)
		{
			yield return new WaitForSeconds(delay);
			foreach (DGWAffectData affectData in tool.GetData().DataList)
			{
				if (!affectData.IsSacrifice || affectData.tanker == null)
				{
					continue;
				}
				DGWVisualChar tanker = Visual(affectData.tanker);
				DGWVisualChar victim = Visual(affectData.Victim);
				yield return Util.RunCoroutine(MoveTo(tanker, victim.Pos + new Vector3(tanker.orig.Side == MELNERIOTeamBase.ALLY_SIDE ? -60f : 60f, 0f, -1f)));
				yield return Util.RunCoroutine(GoBack(tanker));
			}
		}

		/// <summary>
		/// After fighters changed slots (affectData: a PositionChange), the team's fighters move to
		/// their new places (animated: walking there); then onEnd.
		/// </summary>
		public static IEnumerator PositionExchange(DGWAffectData affectData, Action onEnd, bool animated)
		{
			DGWVisualTeam team = Visual(affectData.Shooter).CurrentTeam;
			team.SortByIdx();
			foreach (DGWVisualChar visualChar in team.Deck)
			{
				if (visualChar == null)
				{
					continue;
				}
				if (animated)
				{
					Util.RunCoroutine(GoBack(visualChar));
				}
				else
				{
					visualChar.Pos = StandingPos(visualChar);
				}
			}
			if (animated)
			{
				yield return new WaitForSeconds(MOVE_TIME);
			}
			if (onEnd != null)
			{
				onEnd();
			}
		}
		#endregion

		#region Moves
		public static IEnumerator GotoEnemy(DGWVisualChar shooter, DGWVisualChar target)
		{
			float side = shooter.orig.Side == MELNERIOTeamBase.ALLY_SIDE ? 1f : -1f;
			yield return Util.RunCoroutine(MoveTo(shooter, target.Pos + new Vector3(side * 80f, 0f, -1f)));
		}

		/// <summary>The shooter walks up to the row of the other team that starts at deck slot row.</summary>
		public static IEnumerator GotoSwingEnemy(DGWVisualChar shooter, int row)
		{
			int side = shooter.orig.Side;
			Vector3 rowPos = PosCalculator.Instance.GetStandingPos(1 - side, row, shooter.CurrentTeam.GetActualRoundPos());
			yield return Util.RunCoroutine(MoveTo(shooter, rowPos + new Vector3(side == MELNERIOTeamBase.ALLY_SIDE ? 80f : -80f, 0f, -1f)));
		}

		/// <summary>The fighter walks back to its place in its team.</summary>
		public static IEnumerator GoBack(DGWVisualChar visualChar)
		{
			yield return Util.RunCoroutine(MoveTo(visualChar, StandingPos(visualChar)));
		}

		private static Vector3 StandingPos(DGWVisualChar visualChar)
		{
			return PosCalculator.Instance.GetStandingPos(visualChar.orig.Side, visualChar.orig.Idx, visualChar.CurrentTeam.GetActualRoundPos());
		}

		private static IEnumerator MoveTo(DGWVisualChar visualChar, Vector3 pos)
		{
			iTween.MoveTo(visualChar.gameObject, iTween.Hash("position", pos, "time", MOVE_TIME, "islocal", true));
			yield return new WaitForSeconds(MOVE_TIME);
		}
		#endregion

		#region What follows an action
		/// <summary>Damage sent back to the shooters by reflection.</summary>
		public static IEnumerator ExpressReflect(Tool tool)
		{
			return ExpressOnShooters(tool, a => a.IsReflect, (a, shooter) =>
			{
				ShowDamageLabel(shooter, a.ReflectValue, LabelType.Damage);
				shooter.SetHPVisualValue(a.ShooterMaxHPValueByReflect, a.ShooterCurrentHPValueByReflect);
				if (a.ShooterDeath == DGWAffectData.DeathMethod.WithReflectDamage)
				{
					DeathAction(a, true);
				}
			});
		}

		/// <summary>HP the shooters drained from their hits.</summary>
		public static IEnumerator ExpressAbsorb(Tool tool)
		{
			return ExpressOnShooters(tool, a => a.IsAbsorb, (a, shooter) =>
			{
				ShowDamageLabel(shooter, a.AbsorbValue, LabelType.Heal);
				shooter.SetHPVisualValue(a.ShooterMaxHPValueByAbsorb, a.ShooterCurrentHPValueByAbsorb);
			});
		}

		/// <summary>Damage over time that the shooters took as they acted.</summary>
		public static IEnumerator ExpressDot(Tool tool)
		{
			return ExpressOnShooters(tool, a => a.IsDot && a.Shooter != null, (a, shooter) =>
			{
				ShowDamageLabel(shooter, a.DOTDamageValue, LabelType.Damage);
				shooter.SetHPVisualValue(a.ShooterMaxHPValueByDOT, a.ShooterCurrentHPValueByDOT);
				if (a.ShooterDeath == DGWAffectData.DeathMethod.WithDOT)
				{
					DeathAction(a, true);
				}
			});
		}

		/// <summary>HP the shooters healed by themselves as they acted.</summary>
		public static IEnumerator ExpressAutoHeal(Tool tool)
		{
			return ExpressOnShooters(tool, a => a.AutoHealValue > 0, (a, shooter) =>
			{
				ShowDamageLabel(shooter, a.AutoHealValue, LabelType.Heal);
				shooter.SetHPVisualValue(a.ShooterMaxHPValueByAutoHeal, a.ShooterCurrentHPValueByAutoHeal);
			});
		}

		/// <summary>show on each affect of the action that applies, on its shooter; a pause after, if any.</summary>
		private static IEnumerator ExpressOnShooters(Tool tool, Predicate<DGWAffectData> applies, Action<DGWAffectData, DGWVisualChar> show)
		{
			bool shown = false;
			foreach (DGWAffectData affectData in tool.GetData().DataList)
			{
				if (applies(affectData))
				{
					show(affectData, Visual(affectData.Shooter));
					shown = true;
				}
			}
			yield return Pause(shown);
		}

		private static WaitForSeconds Pause(bool shown)
		{
			return shown ? new WaitForSeconds(DGWVisualChar.MOTION_TIME) : null;
		}
		#endregion
	}
}
