/*
 * Keeps a capped, keyed store of pop-up news entries and saves it as a JSON array under the
 * "NewsData" prefs key after most changes. Entries hold their show and end times as strings, which
 * are parsed back with Convert.ToDateTime whenever they are compared with ServerTime.Now. While
 * the game is in the lobby, a coroutine polls every 3.5 seconds and opens at most one due, unshown
 * entry per tick. On pause, entries still in the future become local push alarms, and on resume
 * those alarms are cancelled; pushID ties each entry to its alarm. Load and
 * BlackSmithCompleteReset rebuild the dictionary from prefs and cancel the alarms stored with each
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace MELNERIO
{
	public class PopUpNewsData : MonoSingleton<PopUpNewsData>
	{
		/// <summary>
		/// After Invalid (-1) the values count up from 0, so BlackSmithComplete's explicit 3
		/// matches its position and the members after it run from 4 to 11.
		/// </summary>
		public enum Type
		{
			Invalid = -1,
			Mission_APRecharge,
			DailyDungeon,
			Mission_Hades,
			BlackSmithComplete = 3,
			ExploreComplete,
			HonorPointReceive,
			NewChronicle,
			AchievementComp,
			DailyMissionComp,
			Gift,
			BeadFull,
			GarrisonLocationWorkComplete
		}

		/// <summary>
		/// Save writes a list of these with JsonWriter, and Load reads them back as an array with
		/// JsonReader.
		/// </summary>
		public class SingleNews
		{
			public string idx = string.Empty;

			public PopUpNewsData.Type type = Type.Invalid;

			public string icon = "Icon";

			public string label = "Name";

			public string detail = "Detail";

			public string desc = "Nothing";

			public bool isNew = true;

			public bool isShown;

			public string okStr = _Lang.Str(94);

			public string cancelStr = _Lang.Str(628);

			/// <summary>
			/// showTime and endTime are written with DateTime.ToString and parsed with
			/// Convert.ToDateTime at every comparison, so both steps rely on the same culture's
			/// date format.
			/// </summary>
			public string showTime;

			public string endTime;

			/// <summary>
			/// Zero means no local push alarm is linked; any nonzero value is passed to
			/// RemovePushAlarm on removal, on load and on resume.
			/// </summary>
			public int pushID;

			/// <summary>
			/// For DailyMissionComp and BeadFull entries, param[0] is read as an int id by the
			/// expiry cleanup methods below.
			/// </summary>
			public object[] param;

			public SingleNews()
			{
			}
		}

		/// <summary>
		/// The cap is checked before each insertion, and the entry with the earliest showTime is
		/// dropped first, so the count never exceeds 30 through AddNews or AddNewsAt.
		/// </summary>
		public readonly int MaxMessageNum = 30;

		private Dictionary<string, SingleNews> _newsList = new Dictionary<string, SingleNews>();

		/// <summary>
		/// Prevents a second polling coroutine from starting; it is cleared only when the coroutine
		/// exits after the Battle scene is reached.
		/// </summary>
		private bool coroutineActivate;

		public Dictionary<string, SingleNews> newsList
		{
			get
			{
				return _newsList;
			}
		}

		/// <summary>
		/// True if any entry has isNew set, whatever its show window; no method in this class
		/// clears isNew.
		/// </summary>
		public bool IsThereNewInfo
		{
			get
			{
				foreach (KeyValuePair<string, SingleNews> pair in GetNewsList())
				{
					if (pair.Value.isNew)
					{
						return true;
					}
				}
				return false;
			}
		}

		public PopUpNewsData()
		{
		}

		/// <summary>
		/// Only BlackSmithComplete and ExploreComplete receive a prefix; for example,
		/// (ExploreComplete, "7") gives "ExploreComplete_7", and every other type returns idx
		/// unchanged.
		/// </summary>
		public string AddPrefix(Type type, string idx)
		{
			string result;
			switch (type)
			{
			case Type.BlackSmithComplete:
				result = "BlackSmithComplete_" + idx;
				break;
			case Type.ExploreComplete:
				result = "ExploreComplete_" + idx;
				break;
			default:
				result = idx;
				break;
			}
			return result;
		}

		/// <summary>
		/// Starts the poll only from the Lobby scene and only when none is already running.
		/// </summary>
		public void OnShowNewsRoutine()
		{
			if (!coroutineActivate && SceneChanger.curScene == SceneList.Lobby)
			{
				StartCoroutine(CheckForNewsEveryTenSecond());
				coroutineActivate = true;
			}
		}

		/// <summary>
		/// A comparison for List.Sort that orders entries by ascending showTime; both times are
		/// offset from ServerTime.Now, so the order is the same as comparing the showTimes
		/// directly.
		/// </summary>
		private int PushDataSortByShowTime(SingleNews tempNewsA, SingleNews tempNewsB)
		{
			double totalMilliseconds = (Convert.ToDateTime(tempNewsA.showTime) - ServerTime.Now).TotalMilliseconds;
			double totalMilliseconds2 = (Convert.ToDateTime(tempNewsB.showTime) - ServerTime.Now).TotalMilliseconds;
			if (totalMilliseconds < totalMilliseconds2)
			{
				return -1;
			}
			if (totalMilliseconds > totalMilliseconds2)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Keeps only entries whose showTime is still in the future. All ordinary types pass, but
		/// for ExploreComplete, BlackSmithComplete and GarrisonLocationWorkComplete only the
		/// earliest of each type is kept. For example, pending explore completions at +5, +2 and +9
		/// minutes give a single entry at +2.
		/// </summary>
		private List<SingleNews> FilterNewsDataForAddPush()
		{
			List<SingleNews> list = new List<SingleNews>();
			Dictionary<Type, List<SingleNews>> dictionary = new Dictionary<Type, List<SingleNews>>();
			SingleNews singleNews = null;
			IDictionaryEnumerator enumerator = (IDictionaryEnumerator)_newsList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				singleNews = (enumerator.Value as SingleNews);
				TimeSpan timeSpan = Convert.ToDateTime(singleNews.showTime) - ServerTime.Now;
				if (timeSpan.TotalMilliseconds > 0.0)
				{
					if (singleNews.type != Type.ExploreComplete && singleNews.type != Type.BlackSmithComplete && singleNews.type != Type.GarrisonLocationWorkComplete)
					{
						list.Add(singleNews);
					}
					else
					{
						if (!dictionary.ContainsKey(singleNews.type))
						{
							dictionary.Add(singleNews.type, new List<SingleNews>());
						}
						dictionary[singleNews.type].Add(singleNews);
					}
				}
			}
			List<SingleNews> list2 = null;
			enumerator = (IDictionaryEnumerator)dictionary.GetEnumerator();
			while (enumerator.MoveNext())
			{
				list2 = (enumerator.Value as List<SingleNews>);
				// The ascending sort puts the soonest entry at index 0; each list has at least one
				// element because a list is created only when an entry is added to it.
				list2.Sort(PushDataSortByShowTime);
				list.Add(list2[0]);
			}
			return list;
		}

		/// <summary>
		/// Returns at once when the game alarm option is off. For each filtered entry, it chooses
		/// title and body text by type, then schedules an alarm delayed by the milliseconds left
		/// until showTime. It stores the returned id in pushID and saves.
		/// </summary>
		public void RegisterNewsPushAlarm()
		{
			if (!MonoSingleton<GameOptionController>.Instance.GetSettingBoolean(GameOptionController.STATUS.GAME_ALARM))
			{
				return;
			}
			SingleNews singleNews = null;
			string msg = string.Empty;
			string message = string.Empty;
			List<SingleNews> list = FilterNewsDataForAddPush();
			for (IEnumerator enumerator = list.GetEnumerator(); enumerator.MoveNext();)
			{
				singleNews = (enumerator.Current as SingleNews);
				switch (singleNews.type)
				{
				case Type.ExploreComplete:
					message = _Lang.Str(904);
					msg = _Lang.Str(1282);
					break;
				case Type.BlackSmithComplete:
					message = _Lang.Str(905);
					msg = _Lang.Str(1132);
					break;
				case Type.GarrisonLocationWorkComplete:
					message = _Lang.Str(4086);
					msg = singleNews.label;
					break;
				default:
					message = singleNews.label;
					msg = singleNews.desc;
					break;
				}
				TimeSpan timeSpan = Convert.ToDateTime(singleNews.showTime) - ServerTime.Now;
				// The cast to int truncates the millisecond delay, and the entry's previous pushID
				// is passed in with the new request.
				singleNews.pushID = MonoSingleton<LocalPushManager>.Instance.AddPushAlarm(message, msg, (int)timeSpan.TotalMilliseconds, singleNews.pushID);
			}
			Save();
		}

		/// <summary>
		/// Cancels the alarm for every entry with a nonzero pushID but leaves the pushID values in
		/// place.
		/// </summary>
		private void RemoveRegisterNewsPushAlarm()
		{
			SingleNews singleNews = null;
			IDictionaryEnumerator enumerator = (IDictionaryEnumerator)_newsList.GetEnumerator();
			while (enumerator.MoveNext())
			{
				singleNews = (enumerator.Value as SingleNews);
				if (singleNews.pushID != 0)
				{
					MonoSingleton<LocalPushManager>.Instance.RemovePushAlarm(singleNews.pushID);
				}
			}
		}

		/// <summary>
		/// Unity calls this on pause and resume, so alarms exist only while the app is in the
		/// background.
		/// </summary>
		private void OnApplicationPause(bool paused)
		{
			if (paused)
			{
				RegisterNewsPushAlarm();
			}
			else
			{
				RemoveRegisterNewsPushAlarm();
			}
		}

		/// <summary>
		/// Waits 3.5 seconds before each check. Once the Battle scene is reached, the loop makes
		/// one more call to CheckShowNewsImpartion, which does nothing in Battle, and then resets
		/// the flag so that OnShowNewsRoutine can start it again.
		/// </summary>
		private IEnumerator CheckForNewsEveryTenSecond()
		{
			bool isRoutine = true;
			while (isRoutine)
			{
				yield return new WaitForSeconds(3.5f);
				if (SceneChanger.curScene == SceneList.Battle)
				{
					isRoutine = false;
				}
				CheckShowNewsImpartion();
			}
			coroutineActivate = false;
			yield break;
		}

		/// <summary>
		/// Runs only when logged in, outside Battle, and with at least one isNew entry. It opens
		/// the first unshown entry whose [showTime, endTime] window contains now, marks it shown,
		/// saves, and refreshes the main bar and lobby; the break limits each tick to one popup.
		/// </summary>
		private void CheckShowNewsImpartion()
		{
			if (SelfInfo.Instance.IsLoggedIn() && IsThereNewInfo && SceneChanger.curScene != SceneList.Battle)
			{
				Dictionary<string, SingleNews> newsList = GetNewsList();
				if (newsList != null)
				{
					foreach (KeyValuePair<string, SingleNews> pair in newsList)
					{
						DateTime dateTime = Convert.ToDateTime(pair.Value.showTime);
						DateTime dateTime2 = Convert.ToDateTime(pair.Value.endTime);
						if (!pair.Value.isShown && dateTime <= ServerTime.Now && ServerTime.Now <= dateTime2)
						{
							Debug.Log(pair.Key + " is will show.");
							MonoSingleton<UIManager>.Instance.OpenNewsImpartion(pair.Value.label);
							pair.Value.isShown = true;
							Save();
							Util.UpdateMainBar(0);
							MonoSingleton<LobbyMain>.Instance.UpdateLobbyMain();
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// An index that already exists is ignored. The entry shows from now and ends 1000 years
		/// later, so ClearOldNews will not remove it in practice; pushID starts at 0.
		/// </summary>
		public void AddNews(Type actionID, string index, string icon, string label, string detail, string desc, string okStr, string cancelStr, params object[] param)
		{
			if (_newsList.ContainsKey(index))
			{
				return;
			}
			if (_newsList.Count >= MaxMessageNum)
			{
				RemoveLastNews();
			}
			SingleNews singleNews = new SingleNews();
			singleNews.type = actionID;
			singleNews.idx = index;
			singleNews.icon = icon;
			singleNews.label = label;
			singleNews.detail = detail;
			singleNews.desc = desc;
			singleNews.isNew = true;
			singleNews.isShown = false;
			singleNews.okStr = okStr;
			singleNews.cancelStr = cancelStr;
			singleNews.showTime = ServerTime.Now.ToString();
			singleNews.endTime = ServerTime.Now.AddYears(1000).ToString();
			singleNews.pushID = 0;
			singleNews.param = param;
			_newsList.Add(singleNews.idx, singleNews);
			Save();
		}

		/// <summary>
		/// Works like AddNews, but the caller sets the show window, and pushID keeps its field
		/// default of 0.
		/// </summary>
		public void AddNewsAt(Type actionID, string index, string icon, string label, string detail, string desc, string okStr, string cancelStr, DateTime showTime, DateTime endTime, params object[] param)
		{
			if (_newsList.ContainsKey(index))
			{
				return;
			}
			if (_newsList.Count >= MaxMessageNum)
			{
				RemoveLastNews();
			}
			Debug.Log("AddNews At : " + index);
			SingleNews singleNews = new SingleNews();
			singleNews.type = actionID;
			singleNews.idx = index;
			singleNews.icon = icon;
			singleNews.label = label;
			singleNews.detail = detail;
			singleNews.desc = desc;
			singleNews.isNew = true;
			singleNews.isShown = false;
			singleNews.okStr = okStr;
			singleNews.cancelStr = cancelStr;
			singleNews.showTime = showTime.ToString();
			singleNews.endTime = endTime.ToString();
			singleNews.param = param;
			_newsList.Add(singleNews.idx, singleNews);
			Save();
		}

		private void ResetNewsList()
		{
			_newsList = new Dictionary<string, SingleNews>();
		}

		/// <summary>
		/// Loads from prefs only when the dictionary reference is null, and otherwise returns it as
		/// it is.
		/// </summary>
		public Dictionary<string, SingleNews> GetNewsList()
		{
			if (_newsList == null)
			{
				Load();
			}
			return _newsList;
		}

		/// <summary>
		/// Unlike IsThereNewInfo, it counts an isNew entry only while now lies inside that entry's
		/// show window.
		/// </summary>
		public bool hasNewList()
		{
			int num = 0;
			IDictionaryEnumerator enumerator = (IDictionaryEnumerator)GetNewsList().GetEnumerator();
			while (enumerator.MoveNext())
			{
				SingleNews singleNews = enumerator.Value as SingleNews;
				DateTime dateTime = Convert.ToDateTime(singleNews.showTime);
				DateTime dateTime2 = Convert.ToDateTime(singleNews.endTime);
				if (singleNews.isNew && dateTime <= ServerTime.Now && ServerTime.Now <= dateTime2)
				{
					num++;
				}
			}
			return num > 0;
		}

		/// <summary>
		/// Returns a new list sorted by showTime with the newest first and leaves the dictionary
		/// unchanged.
		/// </summary>
		public List<SingleNews> GetSortedNewsList()
		{
			List<SingleNews> list = new List<SingleNews>();
			using (Dictionary<string, SingleNews>.Enumerator enumerator = _newsList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, SingleNews> current = enumerator.Current;
					list.Add(current.Value);
				}
			}
			list.Sort(delegate(SingleNews n1, SingleNews n2)
			{
				// Compares the showTimes as times (their text, month first, does not sort by time),
				// negated so the latest comes first.
				return -Convert.ToDateTime(n1.showTime).CompareTo(Convert.ToDateTime(n2.showTime));
			});
			return list;
		}

		/// <summary>
		/// Marks every entry that is visible now as shown, so the poll will not open it, and saves
		/// once at the end.
		/// </summary>
		public void SetAllItemShown()
		{
			foreach (KeyValuePair<string, SingleNews> pair in _newsList)
			{
				DateTime dateTime = Convert.ToDateTime(pair.Value.showTime);
				DateTime dateTime2 = Convert.ToDateTime(pair.Value.endTime);
				if (!pair.Value.isShown && dateTime <= ServerTime.Now && ServerTime.Now <= dateTime2)
				{
					pair.Value.isShown = true;
				}
			}
			Save();
		}

		/// <summary>
		/// Needs a showTime strictly before now, parsed with DateTime.Parse; endTime is not
		/// checked.
		/// </summary>
		public bool HasNews(Type type)
		{
			foreach (KeyValuePair<string, SingleNews> pair in GetNewsList())
			{
				SingleNews value = pair.Value;
				if (value.type == type && DateTime.Parse(value.showTime) < ServerTime.Now)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// AddNews and AddNewsAt call this only when Count &gt;= MaxMessageNum, so list[0] exists
		/// there. It removes the entry with the earliest showTime.
		/// </summary>
		public void RemoveLastNews()
		{
			Debug.Log("RemoveLastNews");
			List<SingleNews> list = new List<SingleNews>();
			using (Dictionary<string, SingleNews>.Enumerator enumerator = _newsList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, SingleNews> current = enumerator.Current;
					list.Add(current.Value);
				}
			}
			list.Sort(delegate(SingleNews n1, SingleNews n2)
			{
				return Convert.ToDateTime(n1.showTime).CompareTo(Convert.ToDateTime(n2.showTime));
			});
			RemoveNews(list[0].idx);
		}

		/// <summary>
		/// Collects the ids of DailyMissionComp entries whose mission is missing, already received,
		/// or below its goal quantity. It then removes the key "DAILYMISSION_COMP" plus each id;
		/// ids are gathered first because RemoveNews changes the dictionary being iterated.
		/// </summary>
		public void RemoveExpiredDailyMissionNews()
		{
			List<int> list = new List<int>();
			foreach (KeyValuePair<string, SingleNews> pair in GetNewsList())
			{
				SingleNews value = pair.Value;
				if (value.type == Type.DailyMissionComp)
				{
					int num = (int)value.param[0];
					if (SelfInfo.Instance.DailyMissions.GetDailyMission(num) == null || SelfInfo.Instance.DailyMissions.GetDailyMission(num).IsReceived == 1 || SelfInfo.Instance.DailyMissions.GetDailyMission(num).Point < Singleton<BaseData>.Instance.GetDailyMission(num).GoalQty)
					{
						list.Add(num);
					}
				}
			}
			foreach (int current in list)
			{
				RemoveNews("DAILYMISSION_COMP" + current);
			}
		}

		/// <summary>
		/// Removes BeadFull entries whose hero now has fewer pieces than the character's
		/// PieceNumber, using the key "BEAD_FULL" plus the id; ids are collected before any
		/// removal.
		/// </summary>
		public void RemoveExpiredPieceOfHeroNews()
		{
			List<int> list = new List<int>();
			foreach (KeyValuePair<string, SingleNews> pair in GetNewsList())
			{
				SingleNews value = pair.Value;
				if (value.type == Type.BeadFull)
				{
					int num = (int)value.param[0];
					BaseData.Character character = Singleton<BaseData>.Instance.GetCharacter(num);
					if (SelfInfo.Instance.GetNumberPieceOfHero(num) < character.PieceNumber)
					{
						list.Add(num);
					}
				}
			}
			foreach (int current in list)
			{
				RemoveNews("BEAD_FULL" + current);
			}
		}

		/// <summary>
		/// Cancels the entry's alarm before removing it, saves even when idx is absent, and returns
		/// whether an entry was removed.
		/// </summary>
		public bool RemoveNews(string idx)
		{
			Debug.Log("RemoveNews: " + idx);
			bool result = false;
			if (_newsList.ContainsKey(idx))
			{
				if (_newsList[idx].pushID != 0)
				{
					MonoSingleton<LocalPushManager>.Instance.RemovePushAlarm(_newsList[idx].pushID);
				}
				_newsList.Remove(idx);
				result = true;
			}
			Save();
			return result;
		}

		/// <summary>
		/// Cancels every linked alarm, replaces the dictionary with an empty one and saves.
		/// </summary>
		public void RemoveAllNews()
		{
			Debug.Log("RemoveAllNews");
			foreach (KeyValuePair<string, SingleNews> pair in _newsList)
			{
				if (pair.Value.pushID != 0)
				{
					MonoSingleton<LocalPushManager>.Instance.RemovePushAlarm(pair.Value.pushID);
				}
			}
			ResetNewsList();
			Save();
		}

		/// <summary>
		/// Removes entries whose endTime is now or earlier; keys are gathered first, and each
		/// RemoveNews call saves separately.
		/// </summary>
		public void ClearOldNews()
		{
			Debug.Log("ClearOldNews - start");
			List<string> list = new List<string>();
			foreach (KeyValuePair<string, SingleNews> pair in _newsList)
			{
				DateTime dateTime = Convert.ToDateTime(pair.Value.endTime);
				if (dateTime <= ServerTime.Now)
				{
					Debug.Log(pair.Key + " is will remove.");
					list.Add(pair.Key);
				}
			}
			foreach (string current in list)
			{
				Debug.Log("ClearOldNews - deleted : " + current);
				RemoveNews(current);
			}
		}

		/// <summary>
		/// Writes all entries as one JSON array under the "NewsData" key, deleting any earlier
		/// value first.
		/// </summary>
		public void Save()
		{
			if (_newsList == null)
			{
				return;
			}
			Debug.Log("news Save");
			List<SingleNews> list = new List<SingleNews>();
			using (Dictionary<string, SingleNews>.Enumerator enumerator = GetNewsList().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, SingleNews> current = enumerator.Current;
					list.Add(current.Value);
				}
			}
			string value = JsonWriter.Serialize(list);
			if (DGWPlayerPrefs.HasKey("NewsData"))
			{
				DGWPlayerPrefs.DeleteKey("NewsData");
			}
			DGWPlayerPrefs.SetString("NewsData", value);
		}

		/// <summary>
		/// Starts from an empty dictionary, so a missing key leaves no news. Each stored alarm is
		/// cancelled, but the pushID values are kept on the loaded entries.
		/// </summary>
		public void Load()
		{
			ResetNewsList();
			if (!DGWPlayerPrefs.HasKey("NewsData"))
			{
				return;
			}
			string @string = DGWPlayerPrefs.GetString("NewsData", string.Empty);
			SingleNews[] array = JsonReader.Deserialize<SingleNews[]>(@string);
			SingleNews[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				SingleNews singleNews = array2[i];
				if (singleNews.pushID != 0)
				{
					MonoSingleton<LocalPushManager>.Instance.RemovePushAlarm(singleNews.pushID);
				}
				_newsList.Add(singleNews.idx, singleNews);
			}
		}

		/// <summary>
		/// Works like Load, but keeps a BlackSmithComplete entry only when its idx equals the type
		/// name followed by one of equipIDs; for example, id 12 matches "BlackSmithComplete12".
		/// Other types are always kept, and nothing is saved.
		/// </summary>
		public void BlackSmithCompleteReset(List<int> equipIDs)
		{
			ResetNewsList();
			if (!DGWPlayerPrefs.HasKey("NewsData"))
			{
				return;
			}
			string @string = DGWPlayerPrefs.GetString("NewsData", string.Empty);
			SingleNews[] array = JsonReader.Deserialize<SingleNews[]>(@string);
			SingleNews[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				SingleNews singleNews = array2[i];
				if (singleNews.pushID != 0)
				{
					MonoSingleton<LocalPushManager>.Instance.RemovePushAlarm(singleNews.pushID);
				}
				if (singleNews.type == Type.BlackSmithComplete)
				{
					for (int j = 0; j < equipIDs.Count; j++)
					{
						if (singleNews.idx == Type.BlackSmithComplete.ToString() + equipIDs[j].ToString())
						{
							_newsList.Add(singleNews.idx, singleNews);
							break;
						}
					}
				}
				else
				{
					_newsList.Add(singleNews.idx, singleNews);
				}
			}
		}
	}
}
