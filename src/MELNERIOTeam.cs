using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// A six-slot team in battle: slots 0-2 are the front row and 3-5 the back row, each back slot
	/// behind the front slot three lower (slot % 3 is the column). Holds the side, the tactic and
	/// the team effects that add to its members' factors.
	/// </summary>
	public class MELNERIOTeam : MELNERIOTeamBase
	{
		public const int SLOT_COUNT = 6;

		public enum ROW
		{
			FIRST = 0,
			SECOND = 1,
		}

		public enum COLUMN
		{
			FIRST = 0,
			SECOND = 1,
			THIRD = 2,
		}

		public DGWCharacter[] Deck = new DGWCharacter[SLOT_COUNT];

		/// <summary>
		/// The deck as it stood when SaveOriginalDeckInfo ran (DGWCharacter.OrigIdx reads it).
		/// </summary>
		public DGWCharacter[] copiedDeck = new DGWCharacter[SLOT_COUNT];

		public int Side;

		/// <summary>
		/// The round of the dungeon this enemy team was built for (its stat control row).
		/// </summary>
		public int enemyTeamRound;

		public BaseData.SkillTactics.ETYPE Tactic;

		/// <summary>
		/// Tactics levels start at 1; DGWCharacter reads the tactic's Stat[TacticsLevel - 1].
		/// </summary>
		public int TacticsLevel = 1;

		/// <summary>
		/// The team effects (BaseData.TeamEffect ids) the deck fulfils.
		/// </summary>
		public List<int> TeamEffectID;

		public OnPreselectSkillClear ClearPresettedSkillDelegate;

		private DGWCharacter _preselectedChar;
		private int _preselectedSkillIdx = -1;
		private int _snipedTargetIdx = -1;

		/// <summary>
		/// The other side.
		/// </summary>
		public int NSide
		{
			get { return Side == ALLY_SIDE ? ENEMY_SIDE : ALLY_SIDE; }
		}

		public static bool IsFrontRow(int idx)
		{
			return idx < 3;
		}

		/// <summary>
		/// Puts the character in the slot with full HP (its MaxHP reads the team).
		/// </summary>
		public void AddCharacterToTeam(DGWCharacter character, int idx)
		{
			Deck[idx] = character;
			character.OnAddedToTeam(this, idx);
			character.SetHP(character.MaxHP);
		}

		public void SaveOriginalDeckInfo()
		{
			copiedDeck = (DGWCharacter[])Deck.Clone();
		}

		/// <summary>
		/// Swaps the characters in two slots; each takes its new slot as its Idx.
		/// </summary>
		public void ChangePos(int fromIdx, int toIdx)
		{
			DGWCharacter from = Deck[fromIdx];
			Deck[fromIdx] = Deck[toIdx];
			Deck[toIdx] = from;
			if (Deck[fromIdx] != null)
				Deck[fromIdx].OnAddedToTeam(this, fromIdx);
			if (Deck[toIdx] != null)
				Deck[toIdx].OnAddedToTeam(this, toIdx);
		}

		public int GetAliveCount()
		{
			int count = 0;
			for (int i = 0; i < Deck.Length; i++)
			{
				if (Deck[i] != null && !Deck[i].IsDead)
					count++;
			}
			return count;
		}

		public void UpdateTime(float deltaTime)
		{
			for (int i = 0; i < Deck.Length; i++)
			{
				if (Deck[i] != null && !Deck[i].IsDead)
					Deck[i].UpdateTime(deltaTime);
			}
		}

		public void InitializeFirstCoolTime()
		{
			for (int i = 0; i < Deck.Length; i++)
			{
				if (Deck[i] != null)
					Deck[i].InitializeFirstSkillCoolTime();
			}
		}

		public void ResetToGlobalCoolTime()
		{
			for (int i = 0; i < Deck.Length; i++)
			{
				if (Deck[i] != null && !Deck[i].IsDead)
					Deck[i].ResetToGlobalCoolTime();
			}
		}

		/// <summary>
		/// Every member's turn gauge goes back to its speed, as at the start of a battle.
		/// </summary>
		public void ResetSpeedValue()
		{
			for (int i = 0; i < Deck.Length; i++)
			{
				if (Deck[i] != null)
					Deck[i].SetSpeed(Deck[i].Speed);
			}
		}

		/// <summary>
		/// Clears the control debuffs (stun, confusion, silence ...) that the last round left.
		/// </summary>
		public void ResetRemoveInsanityDebuff()
		{
			for (int i = 0; i < Deck.Length; i++)
			{
				if (Deck[i] != null)
					Deck[i].BuffSystem.RemoveInsanityDeBuff();
			}
		}

		/// <summary>
		/// The character and ActiveSkill slot of the skill chosen to fire next; null and -1 when
		/// none is chosen.
		/// </summary>
		public DGWCharacter GetPreselectedSkill(out int skillIdx)
		{
			skillIdx = _preselectedSkillIdx;
			return _preselectedChar;
		}

		/// <summary>The player chose character's ActiveSkill slot skillIdx to fire next.</summary>
		public void SetPreselectedSkill(DGWCharacter character, int skillIdx)
		{
			_preselectedChar = character;
			_preselectedSkillIdx = skillIdx;
		}

		public void ClearPresettedSkill()
		{
			_preselectedChar = null;
			_preselectedSkillIdx = -1;
			if (ClearPresettedSkillDelegate != null)
				ClearPresettedSkillDelegate(this);
		}

		/// <summary>
		/// The slot of the member the opponent is told to attack; -1 for none.
		/// </summary>
		public int GetSnipedTargetIdx()
		{
			return _snipedTargetIdx;
		}

		/// <summary>
		/// A living tanker of this team other than the given member; null when there is none.
		/// </summary>
		public DGWCharacter FindTankerFromTeamExceptMe(DGWCharacter me)
		{
			for (int i = 0; i < Deck.Length; i++)
			{
				DGWCharacter member = Deck[i];
				if (member != null && member != me && !member.IsDead && member.BaseDataCharacter.Class == BaseData.Character.ECLASS.TANKER)
					return member;
			}
			return null;
		}

		/// <summary>
		/// The slot of a living member other than the victim that takes hits for others (Sacrifice
		/// buff); the victim's own slot when there is none.
		/// </summary>
		public int GetNewTargetIdx(int casterIdx, int victimIdx)
		{
			for (int i = 0; i < Deck.Length; i++)
			{
				DGWCharacter member = Deck[i];
				if (member != null && i != victimIdx && !member.IsDead && member.BuffSystem.HasBuff(BuffData.Factor.Type.Sacrifice))
					return member.Idx;
			}
			return victimIdx;
		}

		/// <summary>
		/// The team effects' values of this factor type added up.
		/// </summary>
		public float GetTEFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			float factor = 0f;
			if (TeamEffectID == null)
				return factor;

			for (int i = 0; i < TeamEffectID.Count; i++)
			{
				BaseData.TeamEffect effect = Singleton<BaseData>.Instance.GetTeamEffectByKey(TeamEffectID[i]);
				if (effect == null)
					continue;
				for (int j = 0; j < effect.effectTypes.Length && j < effect.effectValues.Length; j++)
				{
					if (effect.effectTypes[j] == type)
						factor += effect.effectValues[j];
				}
			}
			return factor;
		}

		/// <summary>
		/// No leader skill is handed to a team in battle, so none adds to a factor.
		/// </summary>
		public float GetLEFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			return 0f;
		}

		/// <summary>
		/// No battle item buff is handed to a team in battle, so none adds to a factor.
		/// </summary>
		public float GetBIFactor(BuffData.Factor.Type type, DGWEtcInfo etcInfo)
		{
			return 0f;
		}
	}
}
