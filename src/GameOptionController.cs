/*
 * Keeps game settings in two caches keyed by STATUS, backed by WELRILIOPlayerPrefs with the enum
 * name as the storage key, and applies their side effects through ProcessThings. Awake runs
 * ProcessThings for every STATUS value, so the stored frame rate, screen-sleep and BGM settings
 * take effect at start. Each setter writes storage first, then the cache, then reapplies the
 * effect, so the effect always reads the new value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELNERIO
{
	public class GameOptionController : MonoSingleton<GameOptionController>
	{
		/// <summary>
		/// GAME_OPTION_NUM and BGM_SOUND share the value 4, SOUND_OPTION_NUM and GAME_INFO share 6,
		/// and NUM is 7, so each shared pair addresses the same cache entry.
		/// </summary>
		public enum STATUS {
			FPS = 0,
			SHAKE_ALARM,
			SCREEN_ON,
			GAME_ALARM,
			GAME_OPTION_NUM,

			BGM_SOUND = GAME_OPTION_NUM,
			EFFECT_SOUND,
			SOUND_OPTION_NUM,
			GAME_INFO = SOUND_OPTION_NUM,

			NUM,
		}

		private Dictionary<STATUS, int> intDic;
		private Dictionary<STATUS, bool> boolDic;

		public Dictionary<STATUS, bool> GameSettingBooleanDictionary
		{
			get
			{
				return boolDic;
			}
		}

		void Awake()
		{
			Initialize();
		}

		void Initialize()
		{
			intDic = new Dictionary<STATUS, int>();
			boolDic = new Dictionary<STATUS, bool>();

			// Runs i from 0 to 6, reaching every distinct value once; calls to ProcessThings for
			// values with no case do nothing.
			for (int i = 0; i < (int)STATUS.NUM; i++)
				ProcessThings((STATUS)i);
		}

		public void SetSettingBooleanToDictionary(STATUS stat, bool value)
		{
			boolDic[stat] = value;
		}

		public void SetSettingBoolean(STATUS stat, bool value)
		{
	        WELRILIOPlayerPrefs.SetInt(stat.ToString(), value ? 1 : 0);
			boolDic[stat] = value;
			ProcessThings(stat);
		}

		public void SetSettingInt(STATUS stat, int value)
		{
	        WELRILIOPlayerPrefs.SetInt(stat.ToString(), value);
			intDic[stat] = value;
			ProcessThings(stat);
		}

		public bool GetSettingBoolean(STATUS stat)
		{
			if (!boolDic.ContainsKey(stat))
			{
				// An unset boolean defaults to 1, so every option starts switched on.
				boolDic.Add(stat, WELRILIOPlayerPrefs.GetInt(stat.ToString(), 1) == 1 ? true : false);
			}

			return boolDic[stat];
		}

		public int GetSettingInt(STATUS stat)
		{
			if (!intDic.ContainsKey(stat)) {
				// An unset integer defaults to 1, which for FPS means 30 frames per second.
				intDic.Add(stat, WELRILIOPlayerPrefs.GetInt(stat.ToString(), 1));
			}

			return intDic[stat];
		}

		public void ProcessThings(STATUS stat)
		{	// 해당 세팅과 관련된 일을 수행함.
			switch (stat)
			{
				case STATUS.FPS:
					// Values other than 0, 1 and 2 leave the current target frame rate unchanged.
					switch (GetSettingInt(STATUS.FPS))
					{
						case 0:
							Application.targetFrameRate = 15;
							break;
						case 1:
							Application.targetFrameRate = 30;
							break;
						case 2:
							Application.targetFrameRate = 60;
							break;
					}
					break;
				case STATUS.SCREEN_ON:
					// -1 is SleepTimeout.NeverSleep and -2 is SleepTimeout.SystemSetting.
					if (GetSettingBoolean(STATUS.SCREEN_ON))
						Screen.sleepTimeout = -1;
					else
						Screen.sleepTimeout = -2;
					break;
				// This case matches the BGM setting, because GAME_OPTION_NUM has the same value as
				// BGM_SOUND.
				case STATUS.GAME_OPTION_NUM: // BGM,
					BGMControlCenter.Instance.SetBGMOnOff(GetSettingBoolean(STATUS.GAME_OPTION_NUM));
					break;
			}
		}

		/// <summary>
		/// Copies the server's "On" flag into the user info.
		/// </summary>
		void OnUpdateKakaoMsgRecevie(HTTPResponse res, params object[] param)
		{
	        SelfInfo.Instance.UserInfo.KakaoMessageReceive = res.DecodeBool("On");
		}

	}
}
