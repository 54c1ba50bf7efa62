/*
 * Fetches the data each game screen needs from the server when the player switches screens, and
 * applies the reply. SendViewChangeMessage stores the caller's callback and, when bundle downloads
 * are enabled, may run a version check first. GetRequestData then builds a "sceneswitch" request
 * from the screen's pending data names, and can add the newest known gift ID.
 * OnSceneSwitchResponse applies the reply to SelfInfo and updates friend, gift and admin-popup
 * state. It trims the pending lists so data already fetched is not requested again, then calls the
 * stored callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	public class NetHandler : MonoSingleton<NetHandler>
	{
		#region Variables
		/// <summary>
		/// Pending data per screen. Entries are removed once a reply has delivered them, across all
		/// keys. For example, after the LOBBY reply, CHAR_EQUIP drops from HEADQUARTER and
		/// BATTLEMANAGEMENT, which are then removed entirely, while BATTLEPREP keeps CHAR_PIECE.
		/// </summary>
		private Dictionary<REQUEST_KEY, List<SelfInfo.ELOGIN_RESPONSE_TYPE>> _viewNeedData = new	Dictionary<REQUEST_KEY, List<SelfInfo.ELOGIN_RESPONSE_TYPE>>()
		{
			#region lobby
			{
				REQUEST_KEY.LOBBY, new List<SelfInfo.ELOGIN_RESPONSE_TYPE>()
				{
					SelfInfo.ELOGIN_RESPONSE_TYPE.ITEM_INVEN, SelfInfo.ELOGIN_RESPONSE_TYPE.EQUIP_CREATE, SelfInfo.ELOGIN_RESPONSE_TYPE.CHAR_EXPLORES, SelfInfo.ELOGIN_RESPONSE_TYPE.CHAR_LIBRARY,
					SelfInfo.ELOGIN_RESPONSE_TYPE.DAILY_MISSION, SelfInfo.ELOGIN_RESPONSE_TYPE.ACHIEVEMENTS, SelfInfo.ELOGIN_RESPONSE_TYPE.MERCENARY_INFO, SelfInfo.ELOGIN_RESPONSE_TYPE.PERIOD_ITEMS,
					SelfInfo.ELOGIN_RESPONSE_TYPE.PACKAGE_ITEMS, SelfInfo.ELOGIN_RESPONSE_TYPE.LEGEND_POTION, SelfInfo.ELOGIN_RESPONSE_TYPE.LIMITED_ITEMS, SelfInfo.ELOGIN_RESPONSE_TYPE.CHAR_EQUIP,
					SelfInfo.ELOGIN_RESPONSE_TYPE.FREE_TICKETS, SelfInfo.ELOGIN_RESPONSE_TYPE.MASTER_ORBS, SelfInfo.ELOGIN_RESPONSE_TYPE.HONOR_NEXT, SelfInfo.ELOGIN_RESPONSE_TYPE.EQUIP_NEXT,
					SelfInfo.ELOGIN_RESPONSE_TYPE.GARRISON_INFO, SelfInfo.ELOGIN_RESPONSE_TYPE.ALL_RANKING_FLAG
				}
			},
			#endregion lobby


			#region 영웅조각
			{
				REQUEST_KEY.PIECEOFHERO, new List<SelfInfo.ELOGIN_RESPONSE_TYPE>()
				{
					SelfInfo.ELOGIN_RESPONSE_TYPE.CHAR_PIECE
				}
			},
			#endregion 영웅조각


			#region 연구소
			{
				REQUEST_KEY.HEADQUARTER, new List<SelfInfo.ELOGIN_RESPONSE_TYPE>()
				{
					SelfInfo.ELOGIN_RESPONSE_TYPE.CHAR_EQUIP
				}
			},
			#endregion 연구소
		
			
			#region 전투 관리
			{
				REQUEST_KEY.BATTLEMANAGEMENT, new List<SelfInfo.ELOGIN_RESPONSE_TYPE>()
				{
					SelfInfo.ELOGIN_RESPONSE_TYPE.CHAR_EQUIP
				}
			},
			#endregion 전투 관리
			

			#region 게임 준비창
			{
				REQUEST_KEY.BATTLEPREP, new List<SelfInfo.ELOGIN_RESPONSE_TYPE>()
				{
					SelfInfo.ELOGIN_RESPONSE_TYPE.CHAR_EQUIP, SelfInfo.ELOGIN_RESPONSE_TYPE.CHAR_PIECE, SelfInfo.ELOGIN_RESPONSE_TYPE.FREE_TICKETS
				}
			},
			#endregion 게임 준비창

			#region 아이템 상점
			{
				REQUEST_KEY.ITEMSHOP, new List<SelfInfo.ELOGIN_RESPONSE_TYPE>()
				{
					SelfInfo.ELOGIN_RESPONSE_TYPE.LIMITED_ITEMS
				}
			},
			#endregion 아이템 상점
			
			#region 임무
			{
				REQUEST_KEY.MISSION, new List<SelfInfo.ELOGIN_RESPONSE_TYPE>()
				{
					SelfInfo.ELOGIN_RESPONSE_TYPE.ACHIEVEMENTS, SelfInfo.ELOGIN_RESPONSE_TYPE.DAILY_MISSION
				}
			},
			#endregion 임무
		};

		/// <summary>
		/// Admin popup ID to (Title, URL). It stays null until the first reply that carries popups.
		/// </summary>
		public Dictionary<ulong, KeyValuePair<string, string>> adminPopupDic { get; private set; }

		/// <summary>
		/// Holds one callback at a time, so a second scene switch before the first reply replaces
		/// it.
		/// </summary>
		private ResponseDelegate _sceneChangeResponse = null;

		private const float REFRESH_GIFT_INTERVAL = 60f;
		/// <summary>
		/// While false, requests omit the GSN field. RefreshGiftCheck clears it for
		/// REFRESH_GIFT_INTERVAL seconds.
		/// </summary>
		private bool _isGiftCheck = true;

		/// <summary>
		/// Starts as DateTime's default value, so the first switch with bundle downloads enabled
		/// always validates the version.
		/// </summary>
		private DateTime lastVersionCheckTime;
		#endregion Variables
		

		#region Method

		/// <summary>
		/// Scene을 전환하면서 필요한 데이터를 가져온다.
		/// </summary>
		/// <param name="response"></param>
		/// <param name="param"></param>
		public void SendViewChangeMessage(ResponseDelegate response, params object[] param)
		{
			// Blocks input until the switch completes. param[0] must be a REQUEST_KEY, and the
			// whole param array is passed on to the response handler.
			MonoSingleton<EventBlocker>.Instance.SetEventBlocker(true, true);
			_sceneChangeResponse = response;
			if (Singleton<RGConfigHandler>.Instance.configData.downloadBundle == true)
			{
				TimeSpan c = DateTime.Now - lastVersionCheckTime;
				// Version validation runs at most once per ten minutes. Otherwise the request is
				// sent directly.
				if (c.TotalMinutes > 10)
				{
					lastVersionCheckTime = DateTime.Now;
					DGWABLoader.Instance.ValidateVersionInfo(
						() =>
						{
							Debug.Log("ValidationSuccess");
							HTTPRequest request = GetRequestData((REQUEST_KEY)param[0]);
							NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnSceneSwitchResponse, param);
						});
				}
				else
				{
					HTTPRequest request = GetRequestData((REQUEST_KEY)param[0]);
					NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnSceneSwitchResponse, param);
				}
			}
			else
			{
				HTTPRequest request = GetRequestData((REQUEST_KEY)param[0]);
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(request, OnSceneSwitchResponse, param);
			}
		}

		public IEnumerator RefreshGiftCheck()
		{
			// Each running coroutine sets the flag back to true after its own 60-second wait.
			_isGiftCheck = false;
			yield return new UnityEngine.WaitForSeconds(REFRESH_GIFT_INTERVAL);
			_isGiftCheck = true;
		}

		/// <summary>
		/// 필요한 요청 정보를 담아 Request를 만들어준다.
		/// </summary>
		/// <param name="requestKey"></param>
		/// <returns></returns>
		private HTTPRequest GetRequestData(REQUEST_KEY requestKey)
		{
			MonoSingleton<EventBlocker>.Instance.SetEventBlocker(true, true);
			HTTPRequest req = new HTTPRequest("sceneswitch");

			// SceneID에 따라 해당 화면에 필요한 정보 요청
			req.EncodeInt("SceneID", (int)requestKey);

			// Keys already fully served are no longer in the dictionary, so only SceneID and any
			// names already in RequestDataList are sent for them.
			if (_viewNeedData.ContainsKey(requestKey))
			{
				for (int i = 0; i < _viewNeedData[requestKey].Count; ++i)
				{
					// Names are added to the shared RequestDataList, which OnSceneSwitchResponse
					// reads and then clears.
					SelfInfo.Instance.RequestDataList.Add(_viewNeedData[requestKey][i].ToString());
				}
			}

			// GetData를 요청!
			req.EncodeList("GetDataList", SelfInfo.Instance.RequestDataList);

			if (_isGiftCheck == true)
			{
				List<string> simpleGiftList = DGWPlayerPrefs.GetList(DGWConst.GIFT_LIST_KEY);
				List<string> specialGiftList = DGWPlayerPrefs.GetList(DGWConst.SPECIAL_GIFT_LIST_KEY);

				simpleGiftList.AddRange(specialGiftList);
				// The IDs are strings, so Sort orders them as text. The last entry is converted to
				// ulong and sent as GSN, or 0 is sent if both lists are empty.
				simpleGiftList.Sort();
				req.EncodeUInt64("GSN", simpleGiftList.Count > 0 ? Convert.ToUInt64(simpleGiftList[simpleGiftList.Count - 1]) : 0);				
			}

			return req;
		}

		public void RemoveAdminPopup(ulong ID)
		{
			// Works before any popup has arrived, and ignores unknown IDs.
			if (adminPopupDic != null && adminPopupDic.ContainsKey(ID))
			{
				adminPopupDic.Remove(ID);
			}
		}

		#endregion Method

		#region HTTP Response
		/// <summary>
		/// Scene을 전환하면서 데이터를 받았다.
		/// </summary>
		/// <param name="res"></param>
		/// <param name="param"></param>
		private void OnSceneSwitchResponse(HTTPResponse res, params object[] param)
		{
			// Applied before the null check, so SetDataForView also receives a null reply.
			SelfInfo.Instance.SetDataForView(res);
			// 해당 정보에 대해 처리 완료.
			List<REQUEST_KEY> removeKeyList = new List<REQUEST_KEY>(_viewNeedData.Keys);

			for (int i = 0; i < removeKeyList.Count; ++i)
			{
				// Drops every entry whose name was in this request, for every screen, not just the
				// one requested.
				_viewNeedData[removeKeyList[i]].RemoveAll(x => SelfInfo.Instance.RequestDataList.IndexOf(x.ToString()) != -1);

				// 하나라도 다 처리했으면 Dictionary에서 제거
				if (_viewNeedData[removeKeyList[i]].Count == 0)
				{
					_viewNeedData.Remove(removeKeyList[i]);
				}
			}

			SelfInfo.Instance.RequestDataList.Clear();
			if (res != null)
			{
				// Only checked while no new friend is already flagged. A "Cnt" value above zero in
				// the reply's first dictionary sets the flag.
				if (SelfInfo.Instance.FriendListInfo != null && !SelfInfo.Instance.FriendListInfo.HasNew)
					foreach(var resFriend in res.DecodeDic(1))
						if(resFriend.Key == "Cnt" && resFriend.Value.DecodeInt() > 0)
							SelfInfo.Instance.FriendListInfo.HasNew = true;

				Dictionary<string, HTTPResponse> GiftDic = res.DecodeDic(2);

				if (GiftDic.ContainsKey("HasNewSimpleGift") == true)
				{
					if (GiftDic["HasNewSimpleGift"].DecodeBool() == true)
					{
						SelfInfo.Instance.Gifts.IsGetGift = true;
						SelfInfo.Instance.Gifts.HasGiftNew = true;
					}
					else
					{
						// When no new gift is reported, GSN is left out of requests for the next
						// minute.
						StartCoroutine(RefreshGiftCheck());
					}
				}

				if (GiftDic.ContainsKey("HasNewSpecialGift") == true)
				{
					if (GiftDic["HasNewSpecialGift"].DecodeBool() == true)
					{
						SelfInfo.Instance.Gifts.IsGetGift = true;
						SelfInfo.Instance.Gifts.HasSpecialGiftNew = true;
					}
					else
					{
						StartCoroutine(RefreshGiftCheck());
					}
				}

				HTTPResponse[] popupList = res.DecodeArr(3);

				if (res.DecodeArrCnt(3) > 0)
				{
					List<ulong> seenADMReadIDDic = SelfInfo.Instance.GetSeenAdminPopupIDs();

					if (adminPopupDic == null)
						adminPopupDic = new Dictionary<ulong, KeyValuePair<string, string>>();

					for (int i = 0; i < popupList.Length; ++i)
					{
						ulong iD = popupList[i].DecodeUInt64("PISN");

						// Popups already seen are skipped. A repeated PISN overwrites the earlier
						// entry.
						if (seenADMReadIDDic.IndexOf(iD) == -1)
						{
							adminPopupDic[iD] = new KeyValuePair<string, string>(popupList[i].DecodeStr("Title"), popupList[i].DecodeStr("URL"));
						}
					}
				}
				Debug.LogWarning("Step 6");
				// The callback is called and cleared only when a reply exists. After a null reply
				// it stays stored until the next switch.
				if (_sceneChangeResponse != null)
					_sceneChangeResponse(res);
				_sceneChangeResponse = null;
			}
		}
		#endregion HTTP Response
	}
}
