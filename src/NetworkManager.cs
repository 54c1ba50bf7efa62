/*
 * Wraps game server endpoints in typed request methods. Each method builds an HTTPRequest for an
 * endpoint name, adds any int fields, and passes it to GameHTTPHandler_Clone.instance.SendRequest
 * with an anonymous handler. That handler decodes the response into model objects and passes them
 * to the caller's delegate. The methods share no state, so they can be called in any order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ServiceCommon;
using static MELNERIO.ShopData;

namespace MELNERIO
{
	public class NetworkManager : Singleton<NetworkManager>
	{
		public delegate void ReceiveNextPvPArena( DateTime? at );
		public void RequestNextPvPArena( ReceiveNextPvPArena Callback )
		{
			HTTPRequest req = new HTTPRequest( "pvparenagetNext" );
			
			GameHTTPHandler_Clone.instance.SendRequest(req, delegate(HTTPResponse res, object[] param){
				string atStr = res.DecodeStr( "at" );
				// A missing or empty "at" gives null, otherwise Convert.ToDateTime parses it with
				// the current culture and throws on text it cannot parse. The Nullable cast lets
				// the conditional operator give null and a date one common type.
				Callback( string.IsNullOrEmpty( atStr ) ? null : (Nullable<DateTime>)Convert.ToDateTime( atStr ) );
			});
		}

		public delegate void ReceiveArenaRewardList( List<ArenaReward> arenaRewardList );
		public void RequestArenaRewardList( ReceiveArenaRewardList Callback )
		{
			HTTPRequest req = new HTTPRequest( "arena/reward/list" );
			
			GameHTTPHandler_Clone.instance.SendRequest(req, delegate(HTTPResponse res, object[] param){
				List<ArenaReward> arenaRewardList = new List<ArenaReward>();
				// The response root is read as an array, and each element becomes its own
				// ArenaReward. An empty array still calls back, with an empty list.
				foreach ( var resEnum in res.DecodeArr() )
				{
					var info = new ArenaReward();
					info.Decode( resEnum );
					
					arenaRewardList.Add( info );
				}
				Callback( arenaRewardList );
			});
		}
		
		public delegate void ReceiveArenaRewardGet();
		/// <summary>
		/// The response body is not read, so the callback only signals that the request came back.
		/// </summary>
		public void RequestArenaRewardGet( ReceiveArenaRewardGet Callback )
		{
			HTTPRequest req = new HTTPRequest( "arena/reward/get" );
			
			GameHTTPHandler_Clone.instance.SendRequest(req, delegate(HTTPResponse res, object[] param){
				Callback();
			});
		}

		public delegate void ReceiveEventList( List<EventInfo> eventList );
		public void RequestEventList( ReceiveEventList Callback )
		{
			HTTPRequest req = new HTTPRequest( "event/list" );
			
			GameHTTPHandler_Clone.instance.SendRequest(req, delegate(HTTPResponse res, object[] param){
				List<EventInfo> eventList = new List<EventInfo>();
				
				foreach ( var itemRes in res.DecodeArr() )
				{
					var info = new EventInfo();
					info.Decode( itemRes );
					
					eventList.Add( info );
				}
				Callback( eventList );
			});
		}

		public delegate void ReceiveStepEventInfo( StepEventInfo info );
		public void RequestStepEventInfo( ReceiveStepEventInfo Callback )
		{
			HTTPRequest req = new HTTPRequest( "event/halloween/info" );
			
			GameHTTPHandler_Clone.instance.SendRequest(req, delegate(HTTPResponse res, object[] param)
			{
				var info = new StepEventInfo();
				// The whole response is decoded into one StepEventInfo, with no key lookup.
				info.Decode( res );
				Callback( info );
			});
		}
		
		public delegate void RecevieStepEventRewardReceive();
		public void RequestStepEventRewardReceive( int rewardId, RecevieStepEventRewardReceive Callback )
		{
			HTTPRequest req = new HTTPRequest( "event/halloween/receiveReward" );
			// The reward to claim is sent as an int field named "rewardId".
			req.EncodeInt( "rewardId", rewardId );

			GameHTTPHandler_Clone.instance.SendRequest(req, delegate(HTTPResponse res, object[] param)
			{
				Callback();
			});
		}
		
		public delegate void ReceiveHalloweenGacha( List<HalloweenGachaResult> result );
		public void RequestHalloweenGacha( int shopId, ReceiveHalloweenGacha Callback )
		{
			HTTPRequest req = new HTTPRequest( "event/halloween/run" );
			req.EncodeInt( "shopId", shopId );
			
			GameHTTPHandler_Clone.instance.SendRequest(req, delegate(HTTPResponse res, object[] param)
			{
				var result = new List<HalloweenGachaResult>();
				// Unlike the list endpoints above, this one reads the array under the "result" key
				// and decodes each entry with the generic Decode.
				foreach ( var enumData in res.DecodeArr( "result" ) )
					result.Add( enumData.Decode<HalloweenGachaResult>() );
				
				Callback( result );
			});
		}
		
		public delegate void ReceiveShopItemSaleList( Dictionary<int, ShopItemData> result );
		public void RequestShopItemSaleList( ReceiveShopItemSaleList Callback )
		{
			HTTPRequest req = new HTTPRequest( "currentShopSaleList" );

			GameHTTPHandler_Clone.instance.SendRequest(req, delegate(HTTPResponse res, object[] param)
			{
				var shopItemDic = new Dictionary<int, ShopItemData>();
				var shopItemResList = res.DecodeDic();
				// The response root is a dictionary keyed by shop id, walked with a non-generic
				// enumerator.
				System.Collections.IDictionaryEnumerator iter = (System.Collections.IDictionaryEnumerator)shopItemResList.GetEnumerator();
				while( iter.MoveNext() )
				{
					// Keys are converted to int, so "12" becomes 12. Two keys that convert to the
					// same number, such as "7" and "07", make Add throw on the second one.
					var shopId = System.Convert.ToInt32( iter.Key );
					var shopItemRes = iter.Value as HTTPResponse;
					var shopItem = shopItemRes.Decode<ShopItemData>();
					shopItemDic.Add( shopId, shopItem );
				}
				Callback( shopItemDic );
			});
		}
	}
}
