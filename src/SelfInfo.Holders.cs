using System;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	public partial class SelfInfo
	{
		/// <summary>The player's daily missions by id.</summary>
		public class DailyMissionList
		{
			private readonly Dictionary<int, DailyMission> _missions = new Dictionary<int, DailyMission>();

			/// <summary>Reads [{ID, Point, IsReceived, NextResetTime}].</summary>
			public void InitData(HTTPResponse res)
			{
				_missions.Clear();
				foreach (HTTPResponse mission in res.DecodeArr())
				{
					DailyMission data = new DailyMission();
					data.ID = mission.DecodeInt("ID");
					data.Point = mission.DecodeInt("Point");
					data.IsReceived = mission.DecodeInt("IsReceived");
					data.NextResetTime = DateTime.Parse(mission.DecodeStr("NextResetTime")).ToUniversalTime();
					_missions[data.ID] = data;
				}
			}

			public DailyMission GetDailyMission(int id)
			{
				DailyMission mission;
				return _missions.TryGetValue(id, out mission) ? mission : null;
			}

			/// <summary>True when an arena mission has reached its goal and its reward is not taken.</summary>
			public bool IsArenaMissoionNoticeMarkCheck()
			{
				foreach (DailyMission mission in _missions.Values)
				{
					BaseData.DailyMission table = Singleton<BaseData>.Instance.GetDailyMission(mission.ID);
					if (table != null && table.ContentsType == BaseData.DailyMission.CONTENTS_TYPE.ARENA
						&& mission.IsReceived == 0 && mission.Point >= table.GoalQty)
						return true;
				}
				return false;
			}
		}

		/// <summary>The player's arena record.</summary>
		public class PvPArena
		{
			public class PVPUser
			{
				public int Win;
				public int Lose;
				public int ConsecutiveWin;
				public int TotalPlayCount;
			}

			public PVPUser PVPUserInfo = new PVPUser();

			/// <summary>Reads {Win, Lose, ConsecutiveWin} under the given keys; the play count is their sum.</summary>
			public void UpdatePVPUserInfo(HTTPResponse res, params object[] keys)
			{
				if (res.IsEmpty(keys))
					return;
				PVPUserInfo.Win = res.DecodeInt(keys, "Win");
				PVPUserInfo.Lose = res.DecodeInt(keys, "Lose");
				PVPUserInfo.ConsecutiveWin = res.DecodeInt(keys, "ConsecutiveWin");
				PVPUserInfo.TotalPlayCount = PVPUserInfo.Win + PVPUserInfo.Lose;
			}
		}

		/// <summary>
		/// Items bought for a time that give a lasting effect (repeated battle ...): which shop item
		/// gives which effect, and until when each effect lasts.
		/// </summary>
		public class ItemBuffManager
		{
			public enum Type { None = -1, BattleRepeat = 0 }

			private readonly Dictionary<int, Type> _shopItemTypes = new Dictionary<int, Type>();
			private readonly Dictionary<Type, DateTime> _expireTimes = new Dictionary<Type, DateTime>();

			/// <summary>Reads [{ShopID, Type, ExpireTime}].</summary>
			public void InitData(HTTPResponse res)
			{
				_expireTimes.Clear();
				foreach (HTTPResponse item in res.DecodeArr())
				{
					Type type = (Type)item.DecodeInt("Type");
					_shopItemTypes[item.DecodeInt("ShopID")] = type;
					_expireTimes[type] = DateTime.Parse(item.DecodeStr("ExpireTime")).ToUniversalTime();
				}
			}

			public Type GetItemType(int shopID)
			{
				Type type;
				return _shopItemTypes.TryGetValue(shopID, out type) ? type : Type.None;
			}

			public bool HasBuff(Type type)
			{
				DateTime expire;
				return _expireTimes.TryGetValue(type, out expire) && ServerTime.Now < expire;
			}
		}

		/// <summary>The player's friends, friend requests and the users looked at.</summary>
		public partial class FriendList
		{
			/// <summary>Raised when a scene switch reports friend requests.</summary>
			public bool HasNew;
			/// <summary>The friend whose deck helps in the next battle (0 for none).</summary>
			public ulong TogetherUsn;
			public bool UsedDeck;
			/// <summary>The user whose details are being looked at (0 for none).</summary>
			public ulong VisitUsn;
			public Dictionary<ulong, OtherUserInfo.Friend> GameFriendsDic = new Dictionary<ulong, OtherUserInfo.Friend>();
			public Dictionary<ulong, OtherUserInfo.WaitAccept> WaitAcceptUserDic = new Dictionary<ulong, OtherUserInfo.WaitAccept>();
			public Dictionary<string, OtherUserInfo.SNSFriend> SNSFriendsDic = new Dictionary<string, OtherUserInfo.SNSFriend>();
			/// <summary>The decks of the friends who may help in battle, by USN.</summary>
			public Dictionary<ulong, OtherUserInfo.BriefInfo> BrifeInfoDic = new Dictionary<ulong, OtherUserInfo.BriefInfo>();

			private readonly Dictionary<ulong, OtherUserInfo.DetailInfo> _detailInfoDic = new Dictionary<ulong, OtherUserInfo.DetailInfo>();
			private readonly Dictionary<string, KeyValuePair<ulong, OtherUserInfo.Base>> _searchedUser = new Dictionary<string, KeyValuePair<ulong, OtherUserInfo.Base>>();

			public int GetWaitAcceptCount()
			{
				return WaitAcceptUserDic.Count;
			}

			public bool findMyFriendByNick(string nick)
			{
				foreach (OtherUserInfo.Friend friend in GameFriendsDic.Values)
				{
					if (friend.Nick == nick)
						return true;
				}
				return false;
			}

			public bool findWaitAcceptByNick(string nick)
			{
				foreach (OtherUserInfo.WaitAccept wait in WaitAcceptUserDic.Values)
				{
					if (wait.Nick == nick)
						return true;
				}
				return false;
			}

			public Dictionary<string, KeyValuePair<ulong, OtherUserInfo.Base>> GetSearchedUser()
			{
				return _searchedUser;
			}

			public void SetSearchedUser(string nick, KeyValuePair<ulong, OtherUserInfo.Base> user)
			{
				_searchedUser[nick] = user;
			}

			public OtherUserInfo.DetailInfo GetDetailInfo(ulong usn)
			{
				OtherUserInfo.DetailInfo info;
				return _detailInfoDic.TryGetValue(usn, out info) ? info : null;
			}

			public void SetDetailInfo(ulong usn, OtherUserInfo.DetailInfo info)
			{
				_detailInfoDic[usn] = info;
			}

			/// <summary>The friends whose decks are not known yet (all of them with all set).</summary>
			public List<ulong> GetWillBriefRequestUSNList(bool all)
			{
				List<ulong> result = new List<ulong>();
				foreach (ulong usn in GameFriendsDic.Keys)
				{
					if (all || !BrifeInfoDic.ContainsKey(usn))
						result.Add(usn);
				}
				return result;
			}

			public OtherUserInfo.Friend GetFriend(ulong usn)
			{
				OtherUserInfo.Friend friend;
				return GameFriendsDic.TryGetValue(usn, out friend) ? friend : null;
			}

			/// <summary>
			/// The battle-ready screen's helper button: asks for the decks of the friends (those not
			/// known yet unless all is set), then turns the friend's deck on for the next battle and
			/// has the screen pick the friend who helps.
			/// </summary>
			public void GetBriefUserInfo(bool all)
			{
				HTTPRequest req = new HTTPRequest("briefuserinfoget");
				req.EncodeList("InfoUSNs", GetWillBriefRequestUSNList(all));
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnBriefUserInfoGetResponse);
			}

			private void OnBriefUserInfoGetResponse(HTTPResponse res, params object[] param)
			{
				SelfInfo.Instance.SetBriefUserInfo(res);
				UsedDeck = true;
				Notify("SetFriendHelperBtn", null);
			}

			/// <summary>Asks a user to be friends; the answer's [1] is the user {Nick, Lv, FaceCharID, LoginTime, MemberNo}.</summary>
			public void SendRequest(ulong usn, string nick)
			{
				HTTPRequest req = new HTTPRequest("friendrequest");
				req.EncodeUInt64("FriendUSN", usn);
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnFriendRequestResponse, usn);
			}

			private void OnFriendRequestResponse(HTTPResponse res, params object[] param)
			{
				SelfInfo.Instance.RequestFriend(res);
				WaitAcceptUserDic[(ulong)param[0]] = new OtherUserInfo.WaitAccept(res.DecodeStr(1, "Nick"), res.DecodeInt(1, "Lv"), res.DecodeInt(1, "FaceCharID"), res.DecodeStr(1, "LoginTime"), res.DecodeInt64(1, "MemberNo"), 0);
			}

			/// <summary>Accepts a friend request: the user becomes a friend.</summary>
			public void AcceptWait(ulong usn)
			{
				SendFriendRequest("friendaccept", usn, OnAcceptWaitResponse);
			}

			private void OnAcceptWaitResponse(HTTPResponse res, params object[] param)
			{
				ulong usn = (ulong)param[0];
				OtherUserInfo.WaitAccept wait;
				if (!WaitAcceptUserDic.TryGetValue(usn, out wait))
					return;
				WaitAcceptUserDic.Remove(usn);
				OtherUserInfo.Friend friend = new OtherUserInfo.Friend();
				friend.Nick = wait.Nick;
				friend.Lv = wait.Lv;
				friend.FaceCharID = wait.FaceCharID;
				friend.LastLoggedInTime = wait.LastLoggedInTime;
				GameFriendsDic[usn] = friend;
				Notify("OnFriendListChanged", usn);
			}

			public void RejectWait(ulong usn)
			{
				SendFriendRequest("friendreject", usn, (res, param) =>
				{
					WaitAcceptUserDic.Remove((ulong)param[0]);
					Notify("OnFriendListChanged", param[0]);
				});
			}

			public void EndRelationship(ulong usn)
			{
				SendFriendRequest("frienddelete", usn, (res, param) =>
				{
					GameFriendsDic.Remove((ulong)param[0]);
					BrifeInfoDic.Remove((ulong)param[0]);
					Notify("OnEndRelationship", param[0]);
				});
			}

			/// <summary>
			/// Takes the action points a friend sent ({AddedAP}): the friend has none left to give,
			/// then method on receiver is called to show the friend's points again.
			/// </summary>
			public void ReceiveAP(ulong usn, GameObject receiver, string method)
			{
				ReceiveFromFriend("friendapreceive", usn, receiver, method, () => GetFriend(usn).AP = 0);
			}

			/// <summary>Takes the honor points a friend sent ({DeltaHNP}), as ReceiveAP.</summary>
			public void ReceiveHNP(ulong usn, GameObject receiver, string method)
			{
				ReceiveFromFriend("friendhnpreceive", usn, receiver, method, () => GetFriend(usn).HonorPoint = 0);
			}

			private static void ReceiveFromFriend(string type, ulong usn, GameObject receiver, string method, Action taken)
			{
				SendFriendRequest(type, usn, (res, param) =>
				{
					SelfInfo.Instance.ApplyGoodsDelta(res);
					Util.UpdateMainBar();
					taken();
					if (receiver != null)
						receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
				});
			}

			private static void SendFriendRequest(string type, ulong usn, HTTPHandlerBase.CallbackOnComplete callback)
			{
				HTTPRequest req = new HTTPRequest(type);
				req.EncodeUInt64("FriendUSN", usn);
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, callback, usn);
			}

			/// <summary>
			/// Looks at another user: asks the server for their name, deck, heroes and items
			/// ({Nick, Deck: [CSN by slot], Chars: [hero], Items: [item]}), kept as their DetailInfo
			/// and shown in their expedition's view.
			/// </summary>
			public void Visit(ulong usn)
			{
				VisitUsn = usn;
				HTTPRequest req = new HTTPRequest("uservisit");
				req.EncodeUInt64("USN", usn);
				NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnUserVisitResponse, usn);
			}

			private void OnUserVisitResponse(HTTPResponse res, params object[] param)
			{
				OtherUserInfo.DetailInfo info = new OtherUserInfo.DetailInfo();
				info.Nick = res.DecodeStr("Nick");
				info.ItemInven = new ItemInventory();
				info.ItemInven.Load(res.DecodeArr("Items"));
				foreach (HTTPResponse hero in res.DecodeArr("Chars"))
				{
					Character character = SelfInfo.Instance.ReadCharacter(hero);
					character.EquipInven = info.ItemInven;
					info.CharInven[character.CSN] = character;
				}
				info.CharDeck = new CharDeck(res.Decode<ulong[]>("Deck"), info.CharInven);
				SetDetailInfo((ulong)param[0], info);
				ContentsViewBase.GetView<FriendExpedition>(ViewNo.kFriendExpeditionView).Show(info);
			}

			/// <summary>
			/// The friend to bring into battle by default: the one logged in most recently (0 when the
			/// player has no friend).
			/// </summary>
			public ulong GetAutoTogetherFriendUsn()
			{
				ulong usn = 0;
				DateTime latest = DateTime.MinValue;
				foreach (KeyValuePair<ulong, OtherUserInfo.Friend> pair in GameFriendsDic)
				{
					if (usn == 0 || pair.Value.LastLoggedInTime > latest)
					{
						usn = pair.Key;
						latest = pair.Value.LastLoggedInTime;
					}
				}
				return usn;
			}
		}
	}
}
