using UnityEngine;

namespace MELNERIO
{
	public partial class FixedUI
	{
		/// <summary>The time to the next ticket, in ticket mode.</summary>
		private const int TICKET_TIME = 7;

		private int _shownTicketCount = -1;

		/// <summary>
		/// In ticket mode, the time until the next ticket comes back (none when the tickets are full
		/// or come back at a daily reset), and the count again once one has come back.
		/// </summary>
		private void Update()
		{
			UILabel timeLabel = UI.GetAs<UILabel>(_parts.ContainsKey(TICKET_TIME) ? _parts[TICKET_TIME] : null);
			if (timeLabel == null)
				return;
			DungeonTicketManager tickets = MonoSingleton<DungeonTicketManager>.Instance;
			DungeonTicketManager.TicketData ticket = _isTicketMode ? tickets.GetTicketData(_ticketKey) : null;
			if (ticket == null)
			{
				timeLabel.text = string.Empty;
				return;
			}
			if (ticket.TicketAmount != _shownTicketCount)
			{
				_shownTicketCount = ticket.TicketAmount;
				UpdateUIData();
			}
			System.DateTime next = tickets.GetNextUpdateTime(_ticketKey);
			timeLabel.text = ticket.TicketAmount >= ticket.MaxTicket || next == default(System.DateTime)
				? string.Empty : Util.GetTimeString(System.Math.Max(0L, (next - ServerTime.Now).Ticks), true, 2);
		}
	}
}
