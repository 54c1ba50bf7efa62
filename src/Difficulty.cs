namespace MELNERIO
{
	/// <summary>
	/// The dungeons' difficulties under the names some screens use: the same values as
	/// BaseData.PvEDungeon.EDIFFICULTY, in its order.
	/// </summary>
	public static class Difficulty
	{
		public static class eDifficulty
		{
			public const BaseData.PvEDungeon.EDIFFICULTY Normal = BaseData.PvEDungeon.EDIFFICULTY.EASY;
			public const BaseData.PvEDungeon.EDIFFICULTY Hard = BaseData.PvEDungeon.EDIFFICULTY.NORMAL;
			public const BaseData.PvEDungeon.EDIFFICULTY VeryHard = BaseData.PvEDungeon.EDIFFICULTY.HARD;
			public const BaseData.PvEDungeon.EDIFFICULTY Helldom = BaseData.PvEDungeon.EDIFFICULTY.NIGHTMARE;
			public const BaseData.PvEDungeon.EDIFFICULTY Fury = BaseData.PvEDungeon.EDIFFICULTY.HELL;
		}
	}
}
