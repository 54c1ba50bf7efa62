using System.Collections.Generic;

namespace MELNERIO
{
	public partial class SelfInfo
	{
		/// <summary>The tutorials the player has cleared (TutorialProcessInfo.TutorialFlag names).</summary>
		public List<string> ClearedTutorials = new List<string>();

		/// <summary>The sign-in's section Tutorials: [flag name, ...].</summary>
		private void ReadClearedTutorials(HTTPResponse login)
		{
			ClearedTutorials.Clear();
			foreach (HTTPResponse name in login.DecodeArr("Tutorials"))
				ClearedTutorials.Add(name.DecodeStr());
		}

		/// <summary>
		/// {CSN, Lv, EXP, GeniiID, ReinforceLv, ReinforceProb, Transcendence}: the hero after an
		/// action on it, changed in place.
		/// </summary>
		public Character UpdateCharacter(HTTPResponse res)
		{
			Character character = GetCharFromCharInven(res.DecodeUInt64("CSN"));
			character.Lv = res.DecodeInt("Lv");
			character.EXP = res.DecodeInt64("EXP");
			character.GeniiID = res.DecodeInt("GeniiID");
			character.ReinforceLv = res.DecodeInt("ReinforceLv");
			character.ReinforceProb = res.DecodeInt("ReinforceProb");
			character.Transcendence = res.DecodeInt("Transcendence");
			return character;
		}

		/// <summary>[CSN, ...]: heroes spent as materials are gone, and what they wore is free.</summary>
		public void RemoveMaterialHeroes(HTTPResponse[] csns)
		{
			foreach (HTTPResponse csn in csns)
			{
				Character character = GetCharFromCharInven(csn.DecodeUInt64());
				for (int i = 0; character != null && i < Character.EQUIP_PART_COUNT; i++)
				{
					Item.Equipment equip = ItemInven.GetEquipment(character.GetEquipISN((Item.EPART)i));
					if (equip != null)
						equip.OwnerCSN = 0;
				}
				RemoveCharacter(csn.DecodeUInt64());
			}
		}
	}
}
