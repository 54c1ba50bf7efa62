namespace MELNERIO
{
	/// <summary>
	/// A team as the battle scene shows it: the visual fighter of each deck slot, and the stage
	/// slot (round position) where it stands.
	/// </summary>
	public class DGWVisualTeam
	{
		public DGWVisualChar[] Deck = new DGWVisualChar[MELNERIOTeam.SLOT_COUNT];

		/// <summary>The stage slot the team stands in (see PosCalculator).</summary>
		public int RoundPos;

		/// <summary>
		/// A visual fighter for each of team's fighters, known to ruleVisual by the fighter's ID.
		/// </summary>
		public void Init(MELNERIOTeam team, DGWGameRule_Visual ruleVisual)
		{
			for (int i = 0; i < team.Deck.Length; i++)
			{
				DGWCharacter character = team.Deck[i];
				if (character == null)
				{
					continue;
				}
				DGWVisualChar visualChar = DGWVisualChar.CreateCharPrefab(character.BaseDataCharacter, DGWInGameDepth.DEPTH.CHARACTER);
				visualChar.Initialize(character);
				ruleVisual.AddVisualCharInfo(character.ID, visualChar);
				Add(i, visualChar);
			}
		}

		public void Add(int pos, DGWVisualChar visualChar)
		{
			Deck[pos] = visualChar;
			visualChar.CurrentTeam = this;
		}

		public int GetActualRoundPos()
		{
			return RoundPos;
		}

		/// <summary>
		/// After fighters changed deck slots, each visual fighter goes to the slot its fighter now
		/// holds.
		/// </summary>
		public void SortByIdx()
		{
			DGWVisualChar[] old = (DGWVisualChar[])Deck.Clone();
			System.Array.Clear(Deck, 0, Deck.Length);
			foreach (DGWVisualChar visualChar in old)
			{
				if (visualChar != null)
				{
					Deck[visualChar.orig.Idx] = visualChar;
				}
			}
		}
	}
}
