namespace MELNERIO
{
	/// <summary>
	/// The player's items after the equipment is managed (reinforced, enchanted, broken, crafted).
	/// </summary>
	public partial class SelfInfo
	{
		/// <summary>
		/// {DeltaGold, Spent: [{Type, ID, Cnt}], Removed: [ISN], Changed: the equipment as it is
		/// now, Items: [what was made or gained]}; a removed piece of equipment comes off its hero.
		/// </summary>
		public void UpdateForEquipManagement(HTTPResponse res)
		{
			ApplyGoodsDelta(res);
			foreach (HTTPResponse spent in res.DecodeArr("Spent"))
				ItemInven.RemoveItem((Item.ETYPE)spent.DecodeInt("Type"), spent.DecodeInt("ID"), spent.DecodeInt("Cnt"));
			foreach (HTTPResponse removed in res.DecodeArr("Removed"))
			{
				Item.Equipment equip = ItemInven.GetEquipment(removed.DecodeUInt64());
				Character owner = equip == null ? null : GetCharFromCharInven(equip.OwnerCSN);
				if (owner != null)
					owner.SetEquipISN(Singleton<BaseData>.Instance.GetEquipment(equip.ID).Part, 0);
				ItemInven.RemoveItem(removed.DecodeUInt64());
			}
			if (!res.IsEmpty("Changed"))
				ItemInven.AddFromResponse(new HTTPResponse(res.GetData("Changed")));
			AddItems(res.DecodeArr("Items"));
		}
	}
}
