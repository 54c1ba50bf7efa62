/*
 * Msg turns each code into the text shown to the player through a single switch. Most codes have
 * their own sentence, while UNHANDLED and any value without a case fall to one generic line that
 * carries the code's number. Nothing here is kept between calls.
 */
namespace MELNERIO
{
	/// <summary>
	/// The game server's error codes (the "Err" of every answer) and the message shown for each.
	/// </summary>
	public static class MELNERIOError
	{
		/// <summary>
		/// The values are grouped by hundreds: general results below 100, resources, items and
		/// dungeons from 100, friends from 200, guilds from 300, and diamonds, sales, gifts and
		/// coupons from 400.
		/// </summary>
		public enum CODE
		{
			SUCCESS = 0,
			UNHANDLED = 1,
			TIMEOUT = 2,
			RELOGIN_ERROR = 3,
			RESULT_NOT_READY_YET = 4,
			USER_BANNED = 5,

			NOT_ENOUGH_GOLD = 100,
			NOT_ENOUGH_AP = 101,
			NOT_ENOUGH_HNP = 102,
			NOT_ENOUGH_TICKET = 103,
			NOT_ENOUGH_MASTER_ORB = 104,
			NOT_ENOUGH_CUBIC_ENERGY = 105,
			EXCEED_MASTER_ORB_LIMIT = 106,
			MASTER_ORB_DUNGEON_NOT_CLEAR_YET = 107,
			CHAR_INVENTORY_FULL = 108,
			PERIOD_ITEM_NOT_EXPIRED = 109,
			INVALID_EQUIP_RECIPE = 110,

			FRIEND_ALREADY = 200,
			FRIEND_ALREADY_ACCEPT_WAITING = 201,
			FRIEND_NOT_FOUND = 202,
			FRIEND_NOTHING_TO_TAKE = 203,

			GUILD_HELPER_FULL = 300,
			NEED_ONE_HELPER = 301,
			INVALID_GUILD_GREETING_LENGTH = 302,
			INVALID_GUILD_INTRO_LENGTH = 303,
			GUILD_LEADER_ONLY = 304,
			GUILD_NOT_JOINED = 305,

			NOT_ENOUGH_DIAMOND = 400,
			ITEM_NOT_ON_SALE = 401,
			PURCHASE_NOT_PAID = 402,
			GIFT_NOT_RECEIVABLE = 403,
			COUPON_NOT_VERIFIED = 404,
		}

		/// <summary>
		/// Any int cast to CODE is accepted, members or not; for example (CODE)999 reaches the
		/// default and reads "A problem occurred on the server. (999)".
		/// </summary>
		public static string Msg(CODE code)
		{
			switch (code)
			{
				case CODE.SUCCESS: return "Done.";
				// The texts of TIMEOUT and RELOGIN_ERROR only announce a restart or a new sign-in;
				// Msg itself returns the text and does neither.
				case CODE.TIMEOUT: return "The server took too long to answer. The game will restart.";
				case CODE.RELOGIN_ERROR: return "Your session has ended. Signing in again.";
				case CODE.RESULT_NOT_READY_YET: return "The server is still working on your last request. Try again?";
				case CODE.USER_BANNED: return "This account has been blocked.";
				case CODE.NOT_ENOUGH_GOLD: return "Not enough gold.";
				case CODE.NOT_ENOUGH_AP: return "Not enough action points.";
				case CODE.NOT_ENOUGH_HNP: return "Not enough honor points.";
				case CODE.NOT_ENOUGH_TICKET: return "Not enough tickets.";
				case CODE.NOT_ENOUGH_MASTER_ORB: return "Not enough master orbs.";
				case CODE.NOT_ENOUGH_CUBIC_ENERGY: return "Not enough cubic energy.";
				case CODE.EXCEED_MASTER_ORB_LIMIT: return "You cannot hold more master orbs.";
				case CODE.MASTER_ORB_DUNGEON_NOT_CLEAR_YET: return "Clear this dungeon first to use master orbs in it.";
				case CODE.CHAR_INVENTORY_FULL: return "Your hero inventory is full.";
				case CODE.PERIOD_ITEM_NOT_EXPIRED: return "The item you already have is still in effect.";
				case CODE.INVALID_EQUIP_RECIPE: return "This recipe cannot be used.";
				case CODE.FRIEND_ALREADY: return "You are already friends.";
				case CODE.FRIEND_ALREADY_ACCEPT_WAITING: return "A friend request is already waiting.";
				case CODE.FRIEND_NOT_FOUND: return "No such player was found.";
				case CODE.FRIEND_NOTHING_TO_TAKE: return "Your friend has sent you nothing to take.";
				case CODE.GUILD_HELPER_FULL: return "The guild has no room for another helper.";
				case CODE.NEED_ONE_HELPER: return "The guild needs at least one helper.";
				case CODE.INVALID_GUILD_GREETING_LENGTH: return "The guild greeting is too long or too short.";
				case CODE.INVALID_GUILD_INTRO_LENGTH: return "The guild introduction is too long or too short.";
				case CODE.GUILD_LEADER_ONLY: return "Only the guild leader can do this.";
				case CODE.GUILD_NOT_JOINED: return "You are not in a guild.";
				case CODE.NOT_ENOUGH_DIAMOND: return "Not enough diamonds.";
				case CODE.ITEM_NOT_ON_SALE: return "This item is not on sale.";
				case CODE.PURCHASE_NOT_PAID: return "The payment was not completed, so nothing was bought.";
				case CODE.GIFT_NOT_RECEIVABLE: return "This gift has expired or was already received.";
				// Reads the same as INVALID_COUPON in MELNERIOCouponError, so both servers' coupon
				// refusals look alike to the player.
				case CODE.COUPON_NOT_VERIFIED: return "This coupon code is not valid or has already been used.";
				// UNHANDLED has no case of its own and ends here, showing "(1)"; the number lets
				// two unlisted codes be told apart.
				default: return "A problem occurred on the server. (" + (int)code + ")";
			}
		}
	}
}
