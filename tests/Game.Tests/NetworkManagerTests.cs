using System.Collections.Generic;
using MELNERIO;
using Newtonsoft.Json.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// NetworkManager's calls for the events and the shop's sales, answered by the server stand-in
	/// from its state, each callback getting the parsed result.
	/// </summary>
	public class NetworkManagerTests
	{
		[Fact]
		public void TheEventListAndTheShopsSalesComeParsedToTheirCallbacks()
		{
			SignInTests.SignInAsGuest();
			List<EventInfo> events = null;
			Dictionary<int, ShopData.ShopItemData> sales = null;
			NetworkManager.Instance.RequestEventList(list => events = list);
			EngineHost.Run(0.5f);
			NetworkManager.Instance.RequestShopItemSaleList(dic => sales = dic);
			EngineHost.Run(0.5f);

			Assert.Equal(2, events.Count);
			Assert.Equal(new[] { 1101, 1301 }, sales.Keys);
			Assert.Equal(90, sales[1101].Price);
			Assert.Equal(ShopData.SALE_TYPE.DIAMOND, sales[1301].SaleType);
		}

		[Fact]
		public void TheStepEventsDrawCostsDiamondsAndItsRewardWaitsForItsPoints()
		{
			SignInTests.SignInAsGuest();
			JObject stepEvent = (JObject)TestServer.Server.State.Player["StepEvent"];
			StepEventInfo info = null;
			int rewards = 0;
			NetworkManager.Instance.RequestStepEventInfo(result => info = result);
			EngineHost.Run(0.5f);
			NetworkManager.Instance.RequestStepEventRewardReceive(1, () => rewards++);
			EngineHost.Run(0.5f);
			Assert.NotNull(info);
			Assert.Equal(1, rewards);
			Assert.Equal(16000, (int)TestServer.Server.State.User["Gold"]);

			// A reward is taken once, and one whose points are not reached is refused (no callback).
			NetworkManager.Instance.RequestStepEventRewardReceive(1, () => rewards++);
			EngineHost.Run(0.5f);
			NetworkManager.Instance.RequestStepEventRewardReceive(2, () => rewards++);
			EngineHost.Run(0.5f);
			Assert.Equal(1, rewards);
			Commands.Run("click MessagePopup/02_OK");

			List<ServiceCommon.HalloweenGachaResult> draw = null;
			NetworkManager.Instance.RequestHalloweenGacha(1, result => draw = result);
			EngineHost.Run(0.5f);
			Assert.Equal(2, draw.Count);
			Assert.Equal(220, (int)TestServer.Server.State.User["Diamond"]);
			Assert.Equal(5, (int)stepEvent["Points"]);
		}
	}
}
