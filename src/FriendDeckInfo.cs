using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The helper deck of the next adventure battle: when no friend is picked to help, the guard
	/// deck (GuardDeck 1, the helper team) stands in.
	/// </summary>
	public class FriendDeckInfo : Singleton<FriendDeckInfo>
	{
		private const int GUARD_DECK_ID = 1;

		public SelfInfo.CharDeck CharDeck;

		/// <summary>
		/// Takes the guard deck's heroes as the helper deck (their CSNs are their slots from 1).
		/// </summary>
		public void InitializeWithGuardInfoInfo()
		{
			SelfInfo.Character[] guards = Singleton<BaseData>.Instance.GetGuardDeck(GUARD_DECK_ID).Character;
			ulong[] csns = new ulong[SelfInfo.CharDeck.SLOT_COUNT];
			Dictionary<ulong, SelfInfo.Character> heroes = new Dictionary<ulong, SelfInfo.Character>();
			for (int i = 0; i < csns.Length && i < guards.Length; i++)
			{
				if (guards[i] == null || guards[i].ID == -1)
					continue;
				csns[i] = (ulong)(i + 1);
				heroes[csns[i]] = guards[i];
			}
			CharDeck = new SelfInfo.CharDeck(csns, heroes);
		}
	}
}
