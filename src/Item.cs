using System;

namespace MELNERIO
{
	/// <summary>
	/// A stack of items the player (or another user) holds; equipment is one item per ISN.
	/// </summary>
	public class Item
	{
		/// <summary>EQUIP is the same kind as EQUIPMENT; ETC marks an empty inventory slot.</summary>
		public enum ETYPE { EQUIPMENT = 1, EQUIP = EQUIPMENT, ENCHANT_SCROLL = 2, ENCHANT_STONE = 3, EQUIP_RECIPE = 4, ETC = 6 }

		/// <summary>The equip dungeons' act ids are 500 + WEAPON, ARMOR, HELMET.</summary>
		public enum EPART { WEAPON, ARMOR, HELMET, ACCESSORY, MATERIAL, NONE }

		/// <summary>Image name prefix of each ETYPE; the item id follows it.</summary>
		public static readonly string[] ItemImagePrefixes = { "", "equip_", "scroll_", "stone_", "recipe_", "", "" };
		public static readonly string[] ItemPartNames = { "Weapon", "Armor", "Helmet", "Accessory", "Material", "All" };

		/// <summary>
		/// Equipment is told apart by ISN; other items (ISN 0) by type and id.
		/// </summary>
		public class Key
		{
			public ulong ISN;
			public ETYPE Type;
			public int ID;

			public Key(ulong isn, ETYPE type, int id = 0)
			{
				ISN = isn;
				Type = type;
				ID = id;
			}

			public override bool Equals(object obj)
			{
				Key other = obj as Key;
				return other != null && other.ISN == ISN && other.Type == Type && (ISN != 0 || other.ID == ID);
			}

			public override int GetHashCode()
			{
				return ISN != 0 ? ISN.GetHashCode() ^ (int)Type : ((int)Type << 24) ^ ID;
			}
		}

		/// <summary>
		/// One piece of equipment: its reinforce level, enchant (-1 none) and wearer (CSN 0 none).
		/// </summary>
		public class Equipment : Item
		{
			public int ReinforceLv;
			public int EnchantID = -1;
			public ulong OwnerCSN;

			/// <summary>The ten stats in BaseData.Character.ESTAT order, reinforcement included.</summary>
			public readonly Func<int>[] Stats;

			public Equipment(ulong isn, int id, int reinforceLv, int enchantID, ulong ownerCSN)
				: base(new Key(isn, ETYPE.EQUIPMENT, id), 1)
			{
				ReinforceLv = reinforceLv;
				EnchantID = enchantID;
				OwnerCSN = ownerCSN;
				Stats = new Func<int>[]
				{
					() => Reinforced(BaseData.Reinforcement.ESTAT.ATTACK, Base.Attack),
					() => Reinforced(BaseData.Reinforcement.ESTAT.DEFENSE, Base.Defense),
					() => Reinforced(BaseData.Reinforcement.ESTAT.HP, Base.MaxHP),
					() => Base.CounterAttack,
					() => Base.CriticalTrigger,
					() => Base.EvasionTrigger,
					() => Base.Accuracy,
					() => Base.CriticalRange,
					() => Base.SkillAccuracy,
					() => Base.SkillResist,
				};
			}

			private BaseData.Equipment Base { get { return Singleton<BaseData>.Instance.GetEquipment(ID); } }

			private int Reinforced(BaseData.Reinforcement.ESTAT stat, int value)
			{
				float factor = Singleton<BaseData>.Instance.GetEquipReinforceStat(ReinforceLv, Base.Grade, stat);
				return (int)Math.Round((1f + factor) * value, MidpointRounding.AwayFromZero);
			}

			public bool IsEquipped()
			{
				return OwnerCSN != 0;
			}
		}

		public Key ItemKey;
		public int Count;

		public Item(Key key, int count)
		{
			ItemKey = key;
			Count = count;
		}

		public int ID { get { return ItemKey.ID; } }
		public ETYPE Type { get { return ItemKey.Type; } }
	}
}
