using System.Collections.Generic;
using MELNERIO;

namespace OtherUserInfo
{
	/// <summary>
	/// What is known of a friend in detail: their name, deck, heroes (by CSN) and items.
	/// </summary>
	public class DetailInfo
	{
		public string Nick;
		public SelfInfo.CharDeck CharDeck;
		public Dictionary<ulong, SelfInfo.Character> CharInven = new Dictionary<ulong, SelfInfo.Character>();
		public ItemInventory ItemInven;
	}
}
