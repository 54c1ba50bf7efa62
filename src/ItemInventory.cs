using System;
using System.Collections.Generic;

namespace MELNERIO
{
	/// <summary>
	/// The items a player holds, keyed by Item.Key: each piece of equipment by its ISN, every
	/// other item as one stack per type and id. A piece of equipment or a stack takes one slot.
	/// Also the equipment being crafted, with when each is done.
	/// </summary>
	public class ItemInventory
	{
		public enum EEQUIP_STATE { NONE, CREATING, COMPLETE }

		private readonly Dictionary<Item.Key, Item> _inven = new Dictionary<Item.Key, Item>();
		private readonly Dictionary<int, DateTime> _equipCreate = new Dictionary<int, DateTime>();

		public Item this[Item.Key key]
		{
			get { return _inven[key]; }
		}

		public Dictionary<Item.Key, Item> GetInven()
		{
			return _inven;
		}

		/// <summary>
		/// Replaces everything with the items of a list: [{ISN, Type, ID, Cnt, ReinforceLv,
		/// EnchantID, OwnerCSN}]; equipment has an ISN, other items ISN 0.
		/// </summary>
		public void Load(HTTPResponse[] items)
		{
			_inven.Clear();
			foreach (HTTPResponse item in items)
				AddFromResponse(item);
		}

		/// <summary>Adds one item of the list shape that Load reads.</summary>
		public void AddFromResponse(HTTPResponse item)
		{
			Item.ETYPE type = (Item.ETYPE)item.DecodeInt("Type");
			if (type == Item.ETYPE.EQUIPMENT)
			{
				int enchantID = item.IsEmpty("EnchantID") ? -1 : item.DecodeInt("EnchantID");
				AddEquipment(new Item.Equipment(item.DecodeUInt64("ISN"), item.DecodeInt("ID"), item.DecodeInt("ReinforceLv"), enchantID, item.DecodeUInt64("OwnerCSN")));
			}
			else
			{
				AddItem(type, item.DecodeInt("ID"), item.DecodeInt("Cnt"));
			}
		}

		public void AddEquipment(Item.Equipment equipment)
		{
			_inven[equipment.ItemKey] = equipment;
		}

		public void AddItem(Item.ETYPE type, int id, int count)
		{
			Item.Key key = new Item.Key(0, type, id);
			Item item;
			if (_inven.TryGetValue(key, out item))
				item.Count += count;
			else
				_inven.Add(key, new Item(key, count));
		}

		public void RemoveItem(ulong isn)
		{
			_inven.Remove(new Item.Key(isn, Item.ETYPE.EQUIPMENT));
		}

		/// <summary>Takes count from a stack; the stack goes when nothing is left.</summary>
		public void RemoveItem(Item.Key key, int count)
		{
			Item item;
			if (!_inven.TryGetValue(key, out item))
				return;
			item.Count -= count;
			if (item.Count <= 0)
				_inven.Remove(key);
		}

		public void RemoveItem(Item.ETYPE type, int id, int count)
		{
			RemoveItem(new Item.Key(0, type, id), count);
		}

		public Item.Equipment GetEquipment(ulong isn)
		{
			Item item;
			return _inven.TryGetValue(new Item.Key(isn, Item.ETYPE.EQUIPMENT), out item) ? item as Item.Equipment : null;
		}

		/// <summary>How many pieces of the equipment with this id the player holds.</summary>
		public int GetEquipmentCount(int equipID)
		{
			int count = 0;
			foreach (Item item in _inven.Values)
			{
				if (item is Item.Equipment && item.ID == equipID)
					count++;
			}
			return count;
		}

		public int GetItemCount(Item.Key key)
		{
			Item item;
			return _inven.TryGetValue(key, out item) ? item.Count : 0;
		}

		/// <summary>The slots in use.</summary>
		public int GetInventoryItemCount()
		{
			return _inven.Count;
		}

		public int GetCapacity(int userLv)
		{
			return Singleton<BaseData>.Instance.GetUserItemInventoryCap(userLv);
		}

		public int GetItemSlotLeft(int userLv)
		{
			return GetCapacity(userLv) - GetInventoryItemCount();
		}

		public bool IsFull(int userLv)
		{
			return GetItemSlotLeft(userLv) <= 0;
		}

		/// <summary>Records equipment being crafted, done at completeTime (UTC).</summary>
		public void SetEquipCreate(int equipID, DateTime completeTime)
		{
			_equipCreate[equipID] = completeTime;
		}

		/// <summary>NONE when the equipment is not being crafted; COMPLETE once its time has come.</summary>
		public EEQUIP_STATE CheckEquipCreateCompletion(int equipID)
		{
			DateTime completeTime;
			if (!_equipCreate.TryGetValue(equipID, out completeTime))
				return EEQUIP_STATE.NONE;
			return ServerTime.Now >= completeTime ? EEQUIP_STATE.COMPLETE : EEQUIP_STATE.CREATING;
		}
	}
}
