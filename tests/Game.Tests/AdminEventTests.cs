/*
 * One test signs in as a guest and asks SelfInfo's AdminEvents about two stages, comparing the
 * event checks, the item costs and the buffs for each.
 */
using System.Collections.Generic;
using MELNERIO;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The operators' events that sign-in gives, as the battle-ready screen and the battles read them.
	/// </summary>
	public class AdminEventTests
	{
		[Fact]
		public void TheSignedInPlayersEventsBuffAndDiscountTheStagesTheyCover()
		{
			SignInTests.SignInAsGuest();
			AdminEvent events = SelfInfo.Instance.AdminEvents;
			// Stage key (0, 2, EASY) is one that the signed-in events cover; key (1, 0, EASY) lies
			// outside them.
			BaseData.PvEDungeon.Key covered = new BaseData.PvEDungeon.Key(0, 2, BaseData.PvEDungeon.EDIFFICULTY.EASY);
			BaseData.PvEDungeon.Key other = new BaseData.PvEDungeon.Key(1, 0, BaseData.PvEDungeon.EDIFFICULTY.EASY);

			Assert.True(events.IsEventApplied(AdminEvent.Type.BATTLEITEM_COST, new object[] { covered }));
			Assert.False(events.IsEventApplied(AdminEvent.Type.BATTLEITEM_COST, new object[] { other }));
			Assert.Equal(new Dictionary<int, int> { { 1, 1000 }, { 2, 1000 }, { 3, 1000 } }, events.GetBattleItemCostValueDic(covered));
			Assert.Equal(new Dictionary<int, int> { { 0, 10 } }, events.GetBattleBuffStat(covered));
		}
	}
}
