/*
 * Holds fixed English texts as const strings in one static class with no state or methods, so any
 * screen can read them without setup.
 */
namespace MELNERIO
{
	/// <summary>
	/// Texts the screens show in their popups and labels; {0} is filled by the caller.
	/// </summary>
	public static class DGWMsg
	{
		/// <summary>
		/// The ASK_ texts end in a question and read as yes-or-no prompts.
		/// </summary>
		public const string ASK_BUY_DIAMOND = "Not enough diamonds. Go to the shop?";
		public const string ASK_BUY_GOLD = "Not enough gold. Go to the shop?";
		public const string ASK_GO_SHOP = "Go to the shop?";
		/// <summary>
		/// Its {0} is a composite-format slot, so passing this text to string.Format with no
		/// argument throws FormatException.
		/// </summary>
		public const string ITEM_GOT = "You got {0}.";
		public const string ITEM_SENT_TO_MAILBOX = "{0} was sent to your mailbox.";
		public const string GIFT_TIME_LEFT = "{0} left";
		/// <summary>
		/// Offers two routes in one question, unlike the single-route prompts before it.
		/// </summary>
		public const string ASK_BUY_OR_DAILY_RECIPE = "No dungeon drops this material. Buy it in the shop or get it from the daily recipe?";
		public const string ASK_MOVETODUNGEON = "Go to the dungeon where it drops?";
		public const string NOTOPEN_DUNGEON = "The dungeon where it drops is not open yet.";
		public const string HASENOUGHRECIPE = "You already have enough of this material.";
		public const string ASK_FRIEND = "Send a friend request to {0}?";
		/// <summary>
		/// These four guild prompts each take a member's name as {0}.
		/// </summary>
		public const string ASK_DEPORT_FROM_GUILD = "Expel {0} from the guild?";
		public const string ASK_TRANSFER_LEADER_OF_GUILD = "Make {0} the guild leader?";
		public const string ASK_SET_HELPER_OF_GUILD = "Make {0} a guild helper?";
		public const string ASK_UNSET_HELPER_OF_GUILD = "Remove {0} from the guild helpers?";
		/// <summary>
		/// From here on no text has a placeholder, so each is shown as it stands.
		/// </summary>
		public const string BANNEDWORD_CHAT = "Your message contained a banned word and was not sent.";
		public const string CANNOT_SEARCH_GUILD = "No such guild was found.";
		public const string CANNOT_USE_ON_BUTTON = "Not available";
		public const string EMPTY_DUNGEON_CUBIC = "You have no dungeon cubic to open.";
		public const string FACECHAR_CHANGE = "Your profile hero has been changed.";
		public const string INVENTORY_ALMOST_FULL = "Your inventory is almost full.";
		/// <summary>
		/// Ends in a question even though its name has no ASK_ prefix.
		/// </summary>
		public const string INVENTORY_FULL = "Your inventory is full. Go to the inventory?";
		public const string NOT_ENOUGH_EQUIP_REINFORCE = "Not enough materials to reinforce this equipment.";
		public const string SALE_ATLEAST_ONE_ITEM = "Choose at least one item to sell.";
		public const string SELL_ITEM_COMPLETE = "The items have been sold.";
	}
}
