using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The equipment management (RenewalPrefab/EquipManagementPopup, in EquipManagementPopup): a
	/// piece of the player's equipment in one phase, chosen by its tab. Reinforce, enchant and break
	/// show what the phase costs (EquipReinforce's gold; an enchant scroll with its EquipEnchant's
	/// stones) and gives, and the action button sends the phase's request when the player has the
	/// goods; craft shows the recipe of what the equipment upgrades into (panelCraft).
	/// </summary>
	public class PopupEquipManagement : MonoBehaviour
	{
		public enum EPHASE
		{
			REINFORCE,
			ENCHANT,
			BREAK,
			CRAFT,
		}

		private static readonly string[] Requests = { "reinforceEquipment", "enchantEquipment", "breakEquipment" };

		/// <summary>
		/// What a phase takes (gold, items by key) and what it does to the equipment.
		/// </summary>
		private class Cost
		{
			public int Gold;
			public readonly Dictionary<Item.Key, int> Items = new Dictionary<Item.Key, int>();
			public string Result = string.Empty;
		}

		/// <summary>
		/// The craft phase's recipe, made the first time that phase shows.
		/// </summary>
		public PopupBlackSmithEquipment panelCraft;

		private ulong _isn;
		private EPHASE _phase;
		/// <summary>Which of the held enchant scrolls the enchant phase uses; Next goes on to another.</summary>
		private int _scrollIndex;
		private int _scrollID;

		private void Awake()
		{
			foreach (Transform tab in transform.Find("Tabs"))
			{
				EPHASE phase = (EPHASE)Enum.Parse(typeof(EPHASE), tab.name);
				EventDelegate.Add(tab.GetComponent<UIButton>().onClick, () => Initialize(_isn, phase));
			}
			EventDelegate.Add(transform.Find("BtnAction").GetComponent<UIButton>().onClick, OnActionClick);
			EventDelegate.Add(transform.Find("BtnNextScroll").GetComponent<UIButton>().onClick, () =>
			{
				_scrollIndex++;
				Initialize(_isn, _phase);
			});
		}

		public void Initialize(ulong ISN, EPHASE phase)
		{
			_isn = ISN;
			_phase = phase;
			Item.Equipment equip = SelfInfo.Instance.ItemInven.GetEquipment(ISN);
			BaseData.Equipment baseEquip = Singleton<BaseData>.Instance.GetEquipment(equip.ID);

			transform.Find("Title").GetComponent<UILabel>().text = transform.Find("Tabs/" + phase + "/Label").GetComponent<UILabel>().text;
			transform.Find("Item/Icon").GetComponent<UITexture>().mainTexture = Util.GetEquipmentTexture(baseEquip.ImageName);
			transform.Find("Item/Name").GetComponent<UILabel>().text = baseEquip.GetName;
			transform.Find("Item/ReinforceLv").GetComponent<UILabel>().text = equip.ReinforceLv > 0 ? "+" + equip.ReinforceLv : string.Empty;
			transform.Find("Item/Enchant").GetComponent<UILabel>().text = equip.EnchantID == -1 ? _Lang.Str(10007) : Singleton<BaseData>.Instance.GetEquipEnchant(equip.EnchantID).GetDesc;

			bool isCraft = phase == EPHASE.CRAFT;
			foreach (string part in new[] { "Cost", "Result", "BtnAction" })
			{
				transform.Find(part).gameObject.SetActive(!isCraft);
			}
			transform.Find("BtnNextScroll").gameObject.SetActive(phase == EPHASE.ENCHANT);
			if (panelCraft != null)
			{
				panelCraft.gameObject.SetActive(isCraft);
			}
			if (isCraft)
			{
				ShowCraft(equip, baseEquip);
				return;
			}

			Cost cost = GetCost(equip, baseEquip);
			transform.Find("Cost").GetComponent<UILabel>().text = cost == null ? string.Empty : CostText(cost);
			transform.Find("Result").GetComponent<UILabel>().text = cost == null ? DGWMsg.CANNOT_USE_ON_BUTTON : cost.Result;
			transform.Find("BtnAction/Label").GetComponent<UILabel>().text = transform.Find("Title").GetComponent<UILabel>().text;
		}

		/// <summary>
		/// The recipe of what the equipment upgrades into, with this piece as its base equipment.
		/// </summary>
		private void ShowCraft(Item.Equipment equip, BaseData.Equipment baseEquip)
		{
			if (panelCraft == null)
			{
				panelCraft = ResourceLoader.CreatePrefab("RenewalPrefab/PopupBlackSmithEquipment", transform).GetComponent<PopupBlackSmithEquipment>();
			}
			BaseData.Equipment upgrade = Singleton<BaseData>.Instance.GetEquipment(baseEquip.UpgradeCraftID[0]);
			panelCraft.gameObject.SetActive(upgrade != null);
			if (upgrade != null)
			{
				PopupBlackSmithEquipment.RecipeEquipISN = equip.ReinforceLv >= 10 ? _isn : 0;
				panelCraft.Initialize(upgrade.ID, upgrade);
			}
		}

		/// <summary>
		/// What the phase takes and does; null when it cannot be done on this equipment (reinforced
		/// as far as its grade goes, no enchant scroll held).
		/// </summary>
		private Cost GetCost(Item.Equipment equip, BaseData.Equipment baseEquip)
		{
			BaseData baseData = Singleton<BaseData>.Instance;
			Cost cost = new Cost();
			switch (_phase)
			{
			case EPHASE.REINFORCE:
				BaseData.Reinforcement row = baseData.GetEquipReinforceRow(equip.ReinforceLv + 1, baseEquip.Grade);
				if (row == null)
				{
					return null;
				}
				cost.Gold = row.Gold;
				cost.Result = string.Format("+{0} > +{1}", equip.ReinforceLv, equip.ReinforceLv + 1);
				break;
			case EPHASE.ENCHANT:
				List<int> scrolls = new List<int>();
				foreach (Item item in SelfInfo.Instance.ItemInven.GetInven().Values)
				{
					if (item.Type == Item.ETYPE.ENCHANT_SCROLL && baseData.GetEquipEnchantByScroll(item.ID) != null)
					{
						scrolls.Add(item.ID);
					}
				}
				if (scrolls.Count == 0)
				{
					return null;
				}
				scrolls.Sort();
				_scrollID = scrolls[_scrollIndex % scrolls.Count];
				BaseData.EquipEnchant enchant = baseData.GetEquipEnchantByScroll(_scrollID);
				cost.Items[new Item.Key(0, Item.ETYPE.ENCHANT_SCROLL, _scrollID)] = 1;
				cost.Items[new Item.Key(0, Item.ETYPE.ENCHANT_STONE, enchant.StoneID)] = enchant.StoneCnt;
				cost.Result = enchant.GetDesc;
				break;
			case EPHASE.BREAK:
				List<string> gained = new List<string>();
				for (int i = 0; i < baseEquip.EquipRecipeID.Length; i++)
				{
					if (i != baseEquip.CreateRecipeEquipIndex && baseEquip.EquipRecipeID[i] != -1)
					{
						gained.Add(string.Format("{0} x{1}", baseData.GetEquipRecipe(baseEquip.EquipRecipeID[i]).GetName, BreakCount(baseEquip.RecipeQuantity[i])));
					}
				}
				cost.Result = string.Join("\n", gained.ToArray());
				break;
			}
			return cost;
		}

		/// <summary>
		/// What breaking gives back of a material the recipe takes count of: half, rounded up.
		/// </summary>
		public static int BreakCount(int count)
		{
			return (count + 1) / 2;
		}

		/// <summary>
		/// A line a good: what it takes, and in brackets what the player holds.
		/// </summary>
		private static string CostText(Cost cost)
		{
			List<string> lines = new List<string>();
			if (cost.Gold > 0)
			{
				lines.Add(string.Format("Gold {0} ({1})", Util.GetNumberStr(cost.Gold), Util.GetNumberStr(SelfInfo.Instance.UserInfo.Gold)));
			}
			foreach (KeyValuePair<Item.Key, int> item in cost.Items)
			{
				string name = Singleton<BaseData>.Instance.GetItem(item.Key.Type, item.Key.ID).GetName;
				lines.Add(string.Format("{0} x{1} ({2})", name, item.Value, SelfInfo.Instance.ItemInven.GetItemCount(item.Key)));
			}
			return string.Join("\n", lines.ToArray());
		}

		private void OnActionClick()
		{
			Item.Equipment equip = SelfInfo.Instance.ItemInven.GetEquipment(_isn);
			Cost cost = GetCost(equip, Singleton<BaseData>.Instance.GetEquipment(equip.ID));
			if (cost == null)
			{
				MessagePopup.OK(DGWMsg.CANNOT_USE_ON_BUTTON, _Lang.Str(55));
				return;
			}
			if (cost.Gold > SelfInfo.Instance.UserInfo.Gold)
			{
				MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.NOT_ENOUGH_GOLD), _Lang.Str(55));
				return;
			}
			foreach (KeyValuePair<Item.Key, int> item in cost.Items)
			{
				if (SelfInfo.Instance.ItemInven.GetItemCount(item.Key) < item.Value)
				{
					MessagePopup.OK(DGWMsg.NOT_ENOUGH_EQUIP_REINFORCE, _Lang.Str(55));
					return;
				}
			}
			HTTPRequest req = new HTTPRequest(Requests[(int)_phase]);
			req.EncodeUInt64("ISN", _isn);
			if (_phase == EPHASE.ENCHANT)
			{
				req.EncodeInt("ScrollID", _scrollID);
			}
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnActionResponse);
		}

		private void OnActionResponse(HTTPResponse res, params object[] param)
		{
			SelfInfo.Instance.UpdateForEquipManagement(res);
			Util.UpdateMainBar();
			UpdateInventory();
			if (SelfInfo.Instance.ItemInven.GetEquipment(_isn) == null)
			{
				PopupBase.GetPopup(PopupUINo.kEquipManagementPopup).ClosePopup();
				return;
			}
			Initialize(_isn, _phase);
		}

		/// <summary>
		/// The equipment this one was the base of has been crafted: this one is gone.
		/// </summary>
		private void OnEquipmentCrafted()
		{
			UpdateInventory();
			PopupBase.GetPopup(PopupUINo.kEquipManagementPopup).ClosePopup();
		}

		/// <summary>
		/// The inventory, when it is open, shows the items as they are now.
		/// </summary>
		public static void UpdateInventory()
		{
			GameObject inven = GameObject.Find("ItemInvenList");
			if (inven != null)
			{
				inven.SendMessage("UpdateList", false, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
