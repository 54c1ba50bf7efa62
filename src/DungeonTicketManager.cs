///<summary>
/// 모든 던전 입장권에 대한 데이터를 담당
///</summary>
using UnityEngine;
using System.Collections.Generic;
namespace MELNERIO
{
	/// <summary>
	/// Keeps one TicketData per numeric ticket key and applies regeneration lazily: every read or
	/// use first runs TicketRegen, which credits the tickets earned since TicketUpdatedTime and
	/// advances that timestamp in place.
	/// </summary>
	public class DungeonTicketManager : MonoSingleton<DungeonTicketManager>
	{
		/// <summary>
		/// 입장권 수급데이터
		/// </summary>
		public class TicketData
		{
			private int _ticketAmount;						// 입장권 수급 갯수
			public int TicketAmount
			{
				get { return _ticketAmount; }
				set { _ticketAmount = value; }
			}

			/// <summary>
			/// Stored after ToUniversalTime; the regen methods measure elapsed time by subtracting
			/// it from ServerTime.Now.
			/// </summary>
			private System.DateTime _ticketUpdatedTime;		// 입장권 수급 시간
			public System.DateTime TicketUpdatedTime
			{
				get { return _ticketUpdatedTime; }
				set { _ticketUpdatedTime = value; }
			}

			private int _maxTicket;							// 입장권 최대 보유개수
			public int MaxTicket
			{
				get { return _maxTicket; }
				set { _maxTicket = value; }
			}

			/// <summary>
			/// Zero means no regen config is attached, and TicketRegen then returns null without
			/// changing anything.
			/// </summary>
			private int _ticketType = 0;							// 입장권 종류
			public int TicketType
			{
				get { return _ticketType; }
				set { _ticketType = value; }
			}
		}

		/// <summary>
		/// Number of tickets credited per finished interval for time-regen tickets.
		/// </summary>
		private const int DEFAULT_TIMEREGEN_QUANTITY = 1;

		public const int DEFAULT_USED_TICKET_QUANTITY = 1;

		#region PushAlarmConst
		/// <summary>
		/// Shared by AddPushAlarm and RemovePushAlarm so that resuming cancels exactly the alarms
		/// scheduled on pause.
		/// </summary>
		private const int ARENA_PUSH_ID = 100000010;
		private const int EQUIP_PUSH_ID = 100000020;
		#endregion

		/// <summary>
		/// Keys are the numeric ticket keys assigned in SetAllDungeonTicketData, such as 300 for
		/// PvP and 500 for Equip.
		/// </summary>
		private Dictionary<int, TicketData> _dungeonTickets = new Dictionary<int, TicketData>();		// 던전 입장권

		public DungeonTicketManager()
		{
		}

		/// <summary>
		/// Builds a fresh TicketData from the sub-dictionary under decodeKey and stores it under
		/// dungeonTicketKey, replacing any earlier entry; a missing key only logs and leaves the
		/// old entry in place.
		/// </summary>
		private void SetTicketData(HTTPResponse res, string decodeKey, int dungeonTicketKey, BaseData.DungeonList dungeon)
		{
			if(res.IsEmpty(decodeKey))
			{
				Debug.LogError("[DungeonTicketManager] SetTicketData Res[" + decodeKey + "] Is NULL");
				return;
			}

			var dic = res.DecodeDic(decodeKey);
			var data = new TicketData();
			int val = 0;

			val = dic["ticketAmount"].DecodeInt();
			data.TicketAmount = val;

			val = dic["maxTicket"].DecodeInt();
			data.MaxTicket = val;

			string date = dic["updatedTime"].DecodeStr();
			data.TicketUpdatedTime = System.DateTime.Parse(date).ToUniversalTime();

			val = 0;
			// DungeonList.None keeps TicketType at 0, which turns regeneration off for that key.
			if(dungeon != BaseData.DungeonList.None)
			{
				var config = Singleton<BaseData>.Instance.GetDungeonConfigData(dungeon);
				val = config.TicketType;
			}
			data.TicketType = val;

			// Together with the next line this inserts or overwrites, so a repeated response never
			// adds a duplicate key.
			if(!_dungeonTickets.ContainsKey(dungeonTicketKey))
			{
				_dungeonTickets.Add(dungeonTicketKey, null);
			}
			_dungeonTickets[dungeonTicketKey] = data;
		}

		/// <summary>
		/// Fixed mapping from response keys to ticket keys; AddPushAlarm relies on PvP being 300
		/// and Equip being 500.
		/// </summary>
		public void SetAllDungeonTicketData(HTTPResponse res)
		{
			SetTicketData(res, "Daily", 200, BaseData.DungeonList.DailyDungeon);
			SetTicketData(res, "Hades", 100, BaseData.DungeonList.HadesDungeon);
			SetTicketData(res, "PvP", 300, BaseData.DungeonList.PvPArena);
			SetTicketData(res, "Honor", 400, BaseData.DungeonList.HonorDungeon);
			SetTicketData(res, "Equip", 500, BaseData.DungeonList.EquipDungeon);
			SetTicketData(res, "Sandbag1", 600, BaseData.DungeonList.SandbagBoss1);
			SetTicketData(res, "Sandbag2", 601, BaseData.DungeonList.SandbagBoss2);
			SetTicketData(res, "Sandbag3", 602, BaseData.DungeonList.SandbagBoss3);
			SetTicketData(res, "Sandbag4", 603, BaseData.DungeonList.SandbagBoss4);
		}

		#region TicketRegenFunctions
		/// <summary>
		/// Returns either 0 or the whole regenValue (the ticket maximum), never a per-day multiple,
		/// and always reports ServerTime.Now as the new update time.
		/// </summary>
		private void DailyReset(int standardHour, System.DateTime lastUpdateTime, int regenValue
			, out int regenTicket, out System.DateTime updatedTime)
		{
			regenTicket = 0;
			updatedTime = ServerTime.Now;
			// An hour outside 0-23 yields no regeneration.
			if(standardHour < 0 || 23 < standardHour)
			{
				return;
			}

			System.DateTime serverTime = ServerTime.Now;

			// standardHour시에 리셋
			if(lastUpdateTime.Hour < standardHour)
			{
				// Shifting times before standardHour back one day makes each reset day run from
				// standardHour to standardHour. Example with standardHour 5: last update 03:00 on
				// day 10 counts as day 9, and now 06:00 on day 10 gives a gap of 1, so tickets
				// refill; at 04:00 on day 10 the gap is 0.
				lastUpdateTime = lastUpdateTime.AddDays(-1);
			}
			if(serverTime.Hour < standardHour)
			{
				serverTime = serverTime.AddDays(-1);
			}
			// Truncating both times to midnight makes TotalDays a whole count of reset boundaries
			// crossed.
			lastUpdateTime = new System.DateTime(lastUpdateTime.Year, lastUpdateTime.Month, lastUpdateTime.Day, 0, 0, 0);
			serverTime = new System.DateTime(serverTime.Year, serverTime.Month, serverTime.Day, 0, 0, 0);

			int dayGap = (int)(serverTime - lastUpdateTime).TotalDays;
			if(dayGap <= 0)
			{
				return;
			}

			// 갭 데이 체크
			regenTicket = regenValue;
		}

		private void TimeRegen(int regenTime, System.DateTime lastUpdateTime, int regenValue
			, out int regenTicket, out System.DateTime updatedTime)
		{
			int seconds = (int)(ServerTime.Now - lastUpdateTime).TotalSeconds;
			// Example: regenTime 600, regenValue 1, 1250 seconds elapsed gives floor(1249 / 600) =
			// 2 tickets; with exactly 600 seconds elapsed it gives floor(599 / 600) = 0.
			regenTicket = (int)Mathf.Floor(Mathf.Max(seconds - 1, 0) / (float)regenTime) * regenValue;    // 현재 초에서 입장권업이 아직 안 끝났을 수도 있으므로 -1 해줌

			if(regenTicket > 0)
			{
				// Backdates the new timestamp by the leftover seconds (1250 % 600 = 50 in the
				// example), so progress toward the next ticket is kept.
				updatedTime = ServerTime.Now.AddSeconds(-(seconds % regenTime));
			}
			else
			{
				updatedTime = lastUpdateTime;
			}
		}
		#endregion

		/// <summary>
		/// Precondition: the key must exist, since the indexer is used directly and every public
		/// caller checks ContainsKey first. Mutates the stored TicketData and returns that same
		/// object, or null when regen is off or the regen type is unknown.
		/// </summary>
		private TicketData TicketRegen(int dungeonTicketKey)
		{
			// 데이터 받아오기
			TicketData data = _dungeonTickets[dungeonTicketKey];
			int ticketType = data.TicketType;
			if(ticketType == 0)
			{
				return null;
			}


			// 재생산 타입에 따라 계산
			System.DateTime updatedTime = data.TicketUpdatedTime;
			BaseData.TicketType ticketData = Singleton<BaseData>.Instance.GetTicketType(data.TicketType);
			int regenType = ticketData.RegenType;
			int regenTime = ticketData.Time;

			int maxTicket = 0;
			int regenTicket = 0;
			System.DateTime newUpdatedTime;
			// For daily reset, the table's Time is the reset hour and the regen value is the full
			// MaxTicket; for time regen, Time is the interval in seconds and each interval adds
			// DEFAULT_TIMEREGEN_QUANTITY.
			switch((BaseData.TicketType.Regen)regenType)
			{
			case BaseData.TicketType.Regen.kDailyReset: //매일리셋
				maxTicket = data.MaxTicket;
				DailyReset(regenTime, updatedTime, maxTicket, out regenTicket, out newUpdatedTime);
				break;

			case BaseData.TicketType.Regen.kTimeRegen: //시간마다 수급
				maxTicket = DEFAULT_TIMEREGEN_QUANTITY;
				TimeRegen(regenTime, updatedTime, maxTicket, out regenTicket, out newUpdatedTime);
				break;

			default:
				return null;
			}

			// 계산된 값 반영
			int ticketAmount = data.TicketAmount;
			int dataMaxTicket = data.MaxTicket;
			// Regen is applied only while below the maximum and is then clamped, for example 3 + 4
			// with max 5 becomes 5. At or above max, as after AddTicket, the amount is kept and
			// the timestamp does not move.
			if(ticketAmount < dataMaxTicket)
			{
				ticketAmount += regenTicket;
				if(ticketAmount > dataMaxTicket)
				{
					ticketAmount = dataMaxTicket;
				}

				// 변경여부 확인
				if(ticketAmount != data.TicketAmount)
				{
				    // The timestamp advances only when tickets were actually added; otherwise
				    // elapsed time keeps accumulating from the old timestamp.
				    data.TicketUpdatedTime = newUpdatedTime;
				}
			}
			data.TicketAmount = ticketAmount;
			
			return data;
		}

		/// <summary>
		/// 수급을 계산하고 리턴
		/// </summary>
		public TicketData GetTicketData(int dungeonTicketKey)
		{
			// Also returns null for a known key when TicketRegen returns null.
			if(!_dungeonTickets.ContainsKey(dungeonTicketKey))
			{
				return null;
			}

			return TicketRegen(dungeonTicketKey);
		}

		/// <summary>
		/// 수급을 계산하고 TicketAmount 리턴
		/// </summary>
		public int GetTicketCount(int dungeonTicketKey)
		{
			// Reads the stored amount directly, so a key with regen turned off still reports its
			// count here.
			if(!_dungeonTickets.ContainsKey(dungeonTicketKey))
			{
				return 0;
			}

			TicketRegen(dungeonTicketKey);
			return _dungeonTickets[dungeonTicketKey].TicketAmount;
		}

		/// <summary>
		/// A consumeValue of 0 or less returns true for any known key.
		/// </summary>
		public bool HasEnoughTicket(int dungeonTicketKey, int consumeValue)
		{
			if(!_dungeonTickets.ContainsKey(dungeonTicketKey))
			{
				return false;
			}

			int ticketCount = GetTicketCount(dungeonTicketKey);
			if(ticketCount < consumeValue)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 수급을 생산하고 입장권 사용 여부를 리턴
		/// </summary>
		public bool UseTicket(int dungeonTicketKey, int consumeValue)
		{
			// Unlike HasEnoughTicket, a key whose regen is turned off cannot be used.
			if(!_dungeonTickets.ContainsKey(dungeonTicketKey))
			{
				return false;
			}

			TicketData data = TicketRegen(dungeonTicketKey);
			if(data == null)
			{
				return false;
			}

			// 개수 체크
			if(data.TicketAmount < consumeValue)
			{
				return false;
			}

			// 사용전 maxTicket인지 체크
			if(data.TicketAmount >= data.MaxTicket)
			{
				// At max, the regen clock was idle, so it restarts from this use and the next
				// ticket is timed from now rather than from a stale timestamp.
				data.TicketUpdatedTime = ServerTime.Now;
			}
			data.TicketAmount -= consumeValue;

			return true;
		}
		/// <summary>
		/// Returns default(DateTime) for an unknown key, for regen turned off, and for daily reset.
		/// For time regen it returns the next credit moment plus a margin: with updatedTime
		/// 12:00:00 and Time 600 it returns 12:10:01.100. At that point 601 seconds have elapsed,
		/// which TimeRegen counts as one ticket.
		/// </summary>
		public System.DateTime GetNextUpdateTime(int dungeonTicketKey)
		{
			System.DateTime defaultTime = new System.DateTime();
			if(!_dungeonTickets.ContainsKey(dungeonTicketKey))
			{
				return defaultTime;
			}

			TicketData data = TicketRegen(dungeonTicketKey);
			if(data == null)
			{
				return defaultTime;
			}
			System.DateTime updatedTime = data.TicketUpdatedTime;
			BaseData.TicketType ticketData = Singleton<BaseData>.Instance.GetTicketType(data.TicketType);
			int regenType = ticketData.RegenType;
			int regenTime = ticketData.Time;

			System.DateTime tmp;
			switch((BaseData.TicketType.Regen)regenType)
			{
			case BaseData.TicketType.Regen.kDailyReset: //매일리셋
				return defaultTime;

			case BaseData.TicketType.Regen.kTimeRegen: //시간마다 수급
				tmp = updatedTime.AddSeconds(regenTime);
				return tmp.AddMilliseconds(1100);    // 갭이슈 때문에 특별히 +100해서 리턴

			default:
				return defaultTime;
			}
		}

		/// <summary>
		/// 입장권 보충
		/// </summary>
		public void AddTicket(int dungeonTicketKey, int ticketCnt)
		{
			// No clamp to MaxTicket and no key check; the amount may exceed the maximum, after
			// which TicketRegen adds nothing until the amount falls below it.
			_dungeonTickets[dungeonTicketKey].TicketAmount += ticketCnt;
		}

		/// <summary>
		/// Requires a non-null result from GetTicketData, which AddPushAlarm checks before calling.
		/// </summary>
		private int GetFullChargeRemainTotalTime(int dungeonTicketKey)
		{
			TicketData data = GetTicketData(dungeonTicketKey);

			BaseData.TicketType ticketData = Singleton<BaseData>.Instance.GetTicketType(data.TicketType);
			int leftTicket = data.MaxTicket - data.TicketAmount;
			int leftTicketTimeF = ticketData.Time;

            // Milliseconds for the missing tickets' intervals plus 300 seconds; for example max 5,
            // amount 2, Time 600 gives (3 × 600 + 300) × 1000 = 2,100,000.
            return ((leftTicket * leftTicketTimeF) + 300) * 1000;
		}

		public void AddPushAlarm()
		{
			int ticketType = 300;
			// An alarm is scheduled only for the PvP (300) and Equip (500) keys, and only while
			// their count is below max.
			if (GetTicketData(ticketType) != null && GetTicketCount(ticketType) < GetTicketData(ticketType).MaxTicket)
				MonoSingleton<LocalPushManager>.Instance.AddPushAlarm(_Lang.Str(3164), _Lang.Str(3167), GetFullChargeRemainTotalTime(ticketType), ARENA_PUSH_ID);

			ticketType = 500;
			if (GetTicketData(ticketType) != null && GetTicketCount(ticketType) < GetTicketData(ticketType).MaxTicket)
				MonoSingleton<LocalPushManager>.Instance.AddPushAlarm(_Lang.Str(3163), _Lang.Str(3166), GetFullChargeRemainTotalTime(ticketType), EQUIP_PUSH_ID);
		}

		public void RemovePushAlarm()
		{
			MonoSingleton<LocalPushManager>.Instance.RemovePushAlarm(ARENA_PUSH_ID);
			MonoSingleton<LocalPushManager>.Instance.RemovePushAlarm(EQUIP_PUSH_ID);
		}

		/// <summary>
		/// Unity calls this on pause and resume: pausing schedules the full-charge alarms and
		/// resuming removes them.
		/// </summary>
		void OnApplicationPause(bool paused)
		{
			if(paused)
			{
				AddPushAlarm();
			}
			else
			{
				RemovePushAlarm();
			}
		}
	}
}
