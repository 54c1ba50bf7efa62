using System.Collections.Generic;
using MELNERIO;

namespace OtherUserInfo
{
	/// <summary>
	/// Another user's battle deck, as an arena opponent.
	/// </summary>
	public class BriefInfo
	{
		public SelfInfo.CharDeck CharDeck;
		public List<int> TeamEffectID = new List<int>();

		/// <summary>
		/// Reads the deck at path (index, 0) of the answer: six slots, each a hero {CSN, ID, Lv, EXP,
		/// GeniiID, ReinforceLv} or empty. Its heroes are kept apart from the player's own. In the
		/// arena (isPvP) the deck's team effects count, as they do for the player's deck.
		/// </summary>
		public void OnBriefInfoGetResponse(HTTPResponse res, int index, bool isPvP)
		{
			HTTPResponse[] slots = res.DecodeArr(index, 0);
			ulong[] csns = new ulong[SelfInfo.CharDeck.SLOT_COUNT];
			Dictionary<ulong, SelfInfo.Character> heroes = new Dictionary<ulong, SelfInfo.Character>();
			for (int i = 0; i < slots.Length && i < csns.Length; i++)
			{
				if (slots[i].IsEmpty("ID"))
					continue;
				SelfInfo.Character hero = new SelfInfo.Character(slots[i].DecodeInt("ID"), slots[i].DecodeInt("Lv"), slots[i].DecodeInt64("EXP"), slots[i].DecodeInt("GeniiID"), slots[i].DecodeInt("ReinforceLv"));
				hero.CSN = slots[i].DecodeUInt64("CSN");
				csns[i] = hero.CSN;
				heroes[hero.CSN] = hero;
			}
			CharDeck = new SelfInfo.CharDeck(csns, heroes);
			TeamEffectID = isPvP ? Singleton<BaseData>.Instance.GetAvailableTeamEffectKeyList(CharDeck.GetDeckIDArray(), csns, false) : new List<int>();
		}
	}
}
