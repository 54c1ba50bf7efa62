using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The lobby's top bar (UIPrefab/FixedUI), over every screen: the player's gold, diamonds and
	/// honour points, the action points or, in ticket mode, the tickets of one kind, and the mark
	/// of new mail.
	/// </summary>
	public partial class FixedUI : MonoSingleton<FixedUI>
	{
		public enum InfoType
		{
			kGold,
			kDiamond,
			kHonorPoint,
		}

		private enum PART
		{
			GOLD = 1,
			DIAMOND = 2,
			HONOR_POINT = 3,
			AP_ICON = 4,
			AP = 5,
			NEW_MAIL = 6,
		}

		private Dictionary<int, GameObject> _parts;
		private bool _isTicketMode;
		private int _ticketKey = -1;

		private void Awake()
		{
			_parts = UI.GetUIChildList<GameObject>(gameObject);
		}

		/// <summary>
		/// Ticket mode (isTicketMode) shows the tickets of ticketKey (DungeonTicketManager's key);
		/// else the action points.
		/// </summary>
		public void ChangeAPMode(bool isTicketMode, int ticketKey = -1)
		{
			_isTicketMode = isTicketMode;
			_ticketKey = ticketKey;
			UpdateUIData();
		}

		/// <summary>
		/// The icon of the ticket that enters a dungeon of the act.
		/// </summary>
		public string GetTicketIconName(int actID)
		{
			if (BaseData.Act.IsHades(actID))
			{
				return "InfiniteDungeonticket";
			}
			if (BaseData.Act.IsDaily(actID))
			{
				return "DailyDungeonTicket";
			}
			if (BaseData.Act.IsArena(actID))
			{
				return "ArenaTicket";
			}
			if (BaseData.Act.IsHonor(actID))
			{
				return "HonorDungeonTicket";
			}
			if (BaseData.Act.IsEquip(actID))
			{
				return "ProtectorStone";
			}
			if (BaseData.Act.IsGuildBattle(actID))
			{
				return "GuildBattleTicket";
			}
			return "ap";
		}

		public void UpdateUIData()
		{
			SelfInfo.User user = SelfInfo.Instance.UserInfo;
			foreach (InfoType type in Enum.GetValues(typeof(InfoType)))
			{
				UpdateUISingleData(type, 0);
			}
			if (_isTicketMode)
			{
				DungeonTicketManager tickets = MonoSingleton<DungeonTicketManager>.Instance;
				DungeonTicketManager.TicketData ticket = tickets.GetTicketData(_ticketKey);
				Part<UISprite>(PART.AP_ICON).spriteName = GetTicketIconName(_ticketKey);
				Part<UILabel>(PART.AP).text = tickets.GetTicketCount(_ticketKey) + "/" + (ticket != null ? ticket.MaxTicket : 0);
			}
			else
			{
				Part<UISprite>(PART.AP_ICON).spriteName = "ap";
				Part<UILabel>(PART.AP).text = user.TotalAP + "/" + Singleton<BaseData>.Instance.GetUserMaxActionPointCap(user.Lv);
			}
			GiftList gifts = SelfInfo.Instance.Gifts;
			Part<GameObject>(PART.NEW_MAIL).SetActive(gifts.HasGiftNew || gifts.HasSpecialGiftNew);
		}

		/// <summary>
		/// Shows one of the goods with change added (what a choice on the screen would spend is a
		/// negative change).
		/// </summary>
		public void UpdateUISingleData(InfoType type, long change)
		{
			SelfInfo.User user = SelfInfo.Instance.UserInfo;
			switch (type)
			{
			case InfoType.kGold:
				Part<UILabel>(PART.GOLD).text = Util.GetNumberStr(user.Gold + change);
				break;
			case InfoType.kDiamond:
				Part<UILabel>(PART.DIAMOND).text = Util.GetNumberStr(user.Diamond + change);
				break;
			case InfoType.kHonorPoint:
				Part<UILabel>(PART.HONOR_POINT).text = Util.GetNumberStr(user.HNP + change);
				break;
			}
		}

		/// <summary>
		/// Mail has come: marks the gift box new.
		/// </summary>
		public void SetNewMail()
		{
			SelfInfo.Instance.Gifts.HasGiftNew = true;
			UpdateUIData();
		}

		private T Part<T>(PART part) where T : UnityEngine.Object
		{
			GameObject go;
			_parts.TryGetValue((int)part, out go);
			return UI.GetAs<T>(go);
		}
	}
}
