using System.Collections.Generic;

namespace MELNERIO
{
	public partial class ShopData
	{
		/// <summary>
		/// A purchase that gave heroes shows them in the summon direction popup, offering to buy
		/// the item's repeat (RepeatID; 0 for none); false when it gave none.
		/// </summary>
		private bool ShowHeroesBought(HTTPResponse res, ShopItemData item)
		{
			List<int> ids = new List<int>();
			List<int> geniis = new List<int>();
			foreach (HTTPResponse gained in res.DecodeArr(2))
			{
				foreach (HTTPResponse hero in gained.DecodeArr(0))
				{
					ids.Add(hero.DecodeInt("ID"));
					geniis.Add(hero.DecodeInt("GeniiID"));
				}
			}
			if (ids.Count == 0)
			{
				return false;
			}
			PopupBase.GetPopup<CharacterGetDirectionPopup>(PopupUINo.kCharacterGetDirectionPopup).OpenDirectionPopup(ids, item.RepeatID > 0 ? item.RepeatID : -1, geniis);
			return true;
		}
	}
}
