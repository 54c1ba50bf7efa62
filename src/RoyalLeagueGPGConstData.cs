/*
 * Holds achievement identifier strings as compile-time constants in a static class.
 */
using UnityEngine;

public static class RoyalLeagueGPGConstData
{
	/// <summary>
	/// As const fields, these values are compiled into every caller, so callers must be rebuilt
	/// after a change.
	/// </summary>
	public const string achievement_welcome_to_royalleague = "YOUR_ACHIEVEMENT_ID_WELCOME";
	public const string achievement_achievement1 = "YOUR_ACHIEVEMENT_ID_1";
	public const string achievement_achievement2 = "YOUR_ACHIEVEMENT_ID_2";
	public const string achievement_achievement3 = "YOUR_ACHIEVEMENT_ID_3";
	public const string achievement_achievement4 = "YOUR_ACHIEVEMENT_ID_4";
}
