/*
 * Holds the player's garrisons as parsed from server responses: each Garrison, keyed by gsn, holds
 * GarrisonLocationInfo entries keyed by lsn with building serial, grade and acquire times.
 * SetGarrisonDetailInfo fills these dictionaries and records each working hero's location and slot
 * on its character. The query methods read the same dictionaries to count building types and to
 * count locations whose next acquire time has passed. CalculateGarrisonRewardGoods applies a
 * signed reward amount to a currency or to inventory items. ClearGarrisonData is needed before
 * parsing again, since adding a gsn that is already present throws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// An empty NextAcquireTime means nothing is pending, and GetGarrisonFullBuildingCount skips
	/// that location.
	/// </summary>
	public class GarrisonLocationInfo
	{
		public int Lsn { get; set; }
		public int Bsn { get; set; }
		public int CurrentBulidingGrade { get; set; }
		public string LastAcquireTime { get; set; }
		public string NextAcquireTime { get; private set; }

		public void SetAcquireTime(string acquireTime)
		{
			NextAcquireTime = acquireTime;
		}

		public void ClearNextAcquireTime()
		{
			NextAcquireTime = string.Empty;
		}
	}

	public class Garrison
	{
		public string Name { get; set; }
		public int Gsn { get; set; }
		public int Type { get; private set; }
		public Dictionary<int, GarrisonLocationInfo> LocationInfo { get; set; }	// key=lsn, value=LocationInfo

		public Garrison()
		{
			LocationInfo = new Dictionary<int, GarrisonLocationInfo>();
		}
	}

	/// <summary>
	/// Filled by Decode&lt;WorkingHero&gt; in SetGarrisonDetailInfo; lsn and csn tie a hero to a
	/// location and a character.
	/// </summary>
	public class WorkingHero
	{
		public ulong usn { get; private set; }
		public int gsn { get; private set; }
		public int lsn { get; private set; }
		public int bsn { get; private set; }
		public ulong csn { get; private set; }
	}

	public class GarrisonManager : MonoSingleton<GarrisonManager>
	{
		private bool _initGarrisonDetailInfo = false;
		private string _garrisonName = string.Empty;
		private int _garrisonFullBuildingCount;
		private Dictionary<int, Garrison> _garrisonDictionary;
		private List<ulong> _garrisonWorkingHeroes;
		private readonly short IRON_ORE_ID = 20;
		private readonly short WHETSTONE_ID = (short)510;
		/// <summary>
		/// Built once in the constructor; CalculateGarrisonRewardGoods uses them to remove items
		/// and to flag added items as new.
		/// </summary>
		private Item.Key _ironOreItemKey;
		private Item.Key _whetstoneItemKey;

		public bool InitGarrisonDetailInfo
		{
			get { return _initGarrisonDetailInfo; }
		}

		public string GarrisonName
		{
			get { return _garrisonName; }
		}

		public GarrisonManager()
		{
			_ironOreItemKey = new Item.Key(0, Item.ETYPE.EQUIP_RECIPE, IRON_ORE_ID);
			_whetstoneItemKey = new Item.Key(0, Item.ETYPE.ENCHANT_STONE, WHETSTONE_ID);

			_garrisonDictionary = new Dictionary<int, Garrison>();
			_garrisonWorkingHeroes = new List<ulong>();
		}

		/// <summary>
		/// Requires gsn to be present, because the indexer throws otherwise, and lsn to be new in
		/// that garrison, because Add throws on a duplicate.
		/// </summary>
		public GarrisonLocationInfo AddLocation(int gsn, int lsn)
		{
			GarrisonLocationInfo locationInfo = new GarrisonLocationInfo();
			locationInfo.Lsn = lsn;
			_garrisonDictionary[gsn].LocationInfo.Add(lsn, locationInfo);
			Debug.LogWarning("SelfInfoGarrison : AddLocation - Gsn " + gsn + ",Lsn " + lsn);
			return locationInfo;
		}

		public void AddBuilding(int gsn, int lsn, int bsn, int currentBuildingGrade)
		{
			if (!_garrisonDictionary.ContainsKey(gsn))
			{
				Debug.LogError("SelfInfoGarrison : AddBuilding - No Location in Gsn " + gsn);
				return;
			}
			// The gsn is checked, but the lsn must already exist through AddLocation, or the
			// indexer throws.
			GarrisonLocationInfo location = _garrisonDictionary[gsn].LocationInfo[lsn];
			location.Bsn = bsn;
			location.CurrentBulidingGrade = currentBuildingGrade;
			Debug.LogWarning("SelfInfoGarrison : AddBuilding - Gsn " + gsn + ",Lsn " + lsn + ",Bsn " + bsn);
		}

		public void SetGarrisonName(string garrisonName)
		{
			_garrisonName = garrisonName;
		}

		public Garrison GetGarrison(int gsn)
		{
			if (!_garrisonDictionary.ContainsKey(gsn)) return null;
			return _garrisonDictionary[gsn];
		}

		/// <summary> 가장 첫번째 Gsn을 GetEnumerator에서 로드해서 사용 한다. USE AT GarrisonBuildingListPopup
		/// </summary>
		/// <returns>가장 첫번째 Gsn</returns>
		public int GetFirstGsn()
		{
			// Returns -1 when empty; otherwise the first garrison in Dictionary enumeration order,
			// which Dictionary does not define as insertion order.
			if (_garrisonDictionary.Count <= 0) return -1;

			IDictionaryEnumerator garrisonIterator = _garrisonDictionary.GetEnumerator();
			garrisonIterator.MoveNext();
			var garrison = garrisonIterator.Value as Garrison;
			return garrison.Gsn;
		}

		public GarrisonLocationInfo GetGarrisonLocationInformation(int gsn, int lsn)
		{
			Garrison garrison = GetGarrison(gsn);
			if (garrison == null) return null;
			if (!garrison.LocationInfo.ContainsKey(lsn)) return null;
			return garrison.LocationInfo[lsn];
		}

		/// <summary> 건설된 건물 타입 갯수 획득함 </summary>
		public Dictionary<int, int> GetGarrisonBuildingTypeCount(int gsn)
		{
			Garrison garrison = GetGarrison(gsn);
			if (garrison == null) return null;

			Dictionary<int, int> buildingTypeCountInGarrison = new Dictionary<int, int>();
			IDictionaryEnumerator locationIterator = garrison.LocationInfo.GetEnumerator();
			GarrisonLocationInfo location = null;
			BaseData.GarrisonBuildingInfoData data = null;
			while (locationIterator.MoveNext())
			{
				location = locationIterator.Value as GarrisonLocationInfo;
				// Bsn 0 marks an empty slot. Example: buildings of types 1, 1 and 3 give {1: 2, 3:
				// 1}.
				if (location.Bsn == 0) continue;
				data = Singleton<BaseData>.Instance.GetGarrisonBuildingData(location.Bsn);
				if (!buildingTypeCountInGarrison.ContainsKey(data.BuildingType)) buildingTypeCountInGarrison.Add(data.BuildingType, 0);
				buildingTypeCountInGarrison[data.BuildingType]++;
			}

			return buildingTypeCountInGarrison;
		}

		/// <summary>
		/// Emptying the dictionary lets SetGarrisonDetailInfo add the same gsn values again without
		/// a duplicate-key failure.
		/// </summary>
		public void ClearGarrisonData()
		{
			_initGarrisonDetailInfo = false;
			_garrisonName = string.Empty;
			_garrisonDictionary.Clear();
		}

		public void SetGarrisonInfo(HTTPResponse res)
		{
			_garrisonFullBuildingCount = res.DecodeInt();
		}

		public int GetGarrisonFullBuildingCount()
		{
			int fullCount = 0;
			string leftAcquireTime = string.Empty;
			System.DateTime leftAcquireTimeUtcDateTime;
			System.TimeSpan leftAcquireTimeDateTime;
			Garrison garrison = null;
			GarrisonLocationInfo location = null;
			IDictionaryEnumerator garrisonIterator = _garrisonDictionary.GetEnumerator();
			IDictionaryEnumerator locationIterator = null;
			while (garrisonIterator.MoveNext())
			{
				garrison = garrisonIterator.Value as Garrison;
				locationIterator = garrison.LocationInfo.GetEnumerator();
				while (locationIterator.MoveNext())
				{
					location = locationIterator.Value as GarrisonLocationInfo;
					leftAcquireTime = location.NextAcquireTime;
					if (string.IsNullOrEmpty(leftAcquireTime)) continue;
					leftAcquireTimeUtcDateTime = System.DateTime.Parse(leftAcquireTime).ToUniversalTime();
					// A one-second grace is added. With a next time of 12:00:00 the location
					// counts from 12:00:01 onward; at 12:00:00.5 it still has 500 ms left and is
					// not counted.
					leftAcquireTimeDateTime = leftAcquireTimeUtcDateTime.AddMilliseconds(1000) - ServerTime.Now;
					if (leftAcquireTimeDateTime.TotalMilliseconds <= 0) fullCount++;
				}
			}

			return fullCount;
		}

		public void SetGarrisonDetailInfo(HTTPResponse res)
		{
			// A literal "none" under "Garrison" means no garrison, and the method returns without
			// setting _initGarrisonDetailInfo.
			if (!res.IsEmpty("Garrison"))
			{
				string garrisonEmptyString = res.DecodeStr("Garrison");
				if (string.Compare(garrisonEmptyString, "none") == 0) return;
			}

			int gsn;
			Garrison garrison;
			GarrisonLocationInfo location;
			HTTPResponse[] garrisonList;
			HTTPResponse[] locationList;
			HTTPResponse[] heroList;
			HTTPResponse garrisonHash;
			HTTPResponse locationHash = null;
			int lsn;
			int bsn;
			int currentBuildingGrade;
			string lastAcquireTime = string.Empty;
			string nextAcquireTime = string.Empty;
			WorkingHero workingHero = null;
			SelfInfo.Character character = null;
			Dictionary<int, int> workingHeroCountOfLocation = new Dictionary<int, int>();
			garrisonList = res.DecodeArr();
			for (int garrisonLoop = 0; garrisonLoop < garrisonList.Length; ++garrisonLoop)
			{
				garrisonHash = garrisonList[garrisonLoop];

				// Overwritten for each garrison, so the last one in the list supplies the name.
				_garrisonName = garrisonHash.DecodeStr("Name");

				gsn = garrisonHash.DecodeInt("Gsn");
				garrison = new Garrison();
				garrison.Gsn = gsn;
				_garrisonDictionary.Add(gsn, garrison);

				locationList = garrisonHash.DecodeArr("LocationInfo", 0);
				for (int locationLoop = 0; locationLoop < locationList.Length; ++locationLoop)
				{
					locationHash = locationList[locationLoop];

					lsn = locationHash.DecodeInt("lsn");
					location = AddLocation(gsn, lsn);

					bsn = GetDecodingInt(locationHash, "bsn");
					location.Bsn = bsn;

					currentBuildingGrade = GetDecodingInt(locationHash, "current_building_grade");
					location.CurrentBulidingGrade = currentBuildingGrade;

					lastAcquireTime = locationHash.DecodeStr("last_acquire_time");
					if (!locationHash.IsEmpty("last_acquire_time"))
					{
						// A year part of "0000" is treated as unset and stored as an empty string.
						string timeKeyword = lastAcquireTime.Split('-')[0];
						if (string.Compare(timeKeyword, "0000") == 0) lastAcquireTime = string.Empty;
					}

					nextAcquireTime = locationHash.DecodeStr("next_acquire_time");
					if (!locationHash.IsEmpty("next_acquire_time"))
					{
						string timeKeyword = nextAcquireTime.Split('-')[0];
						if (string.Compare(timeKeyword, "0000") == 0) nextAcquireTime = string.Empty;
					}

					location.LastAcquireTime = lastAcquireTime;
					location.SetAcquireTime(nextAcquireTime);
				}

				heroList = garrisonHash.DecodeArr("HeroList", 0);
				for (int heroLoop = 0; heroLoop < heroList.Length; ++heroLoop)
				{
					workingHero = heroList[heroLoop].Decode<WorkingHero>();
					// Gives per-location slot numbers in list order: the first hero at an lsn gets
					// 0, the second 1, and so on; counts are cleared for each garrison.
					if (!workingHeroCountOfLocation.ContainsKey(workingHero.lsn)) workingHeroCountOfLocation.Add(workingHero.lsn, 0);
					else workingHeroCountOfLocation[workingHero.lsn]++;
					character = SelfInfo.Instance.GetCharFromCharInven(workingHero.csn);
					character.SetBuildingLsn(workingHero.lsn);
					character.SetBuildingHeroSlotNo(workingHeroCountOfLocation[workingHero.lsn]);
				}
				workingHeroCountOfLocation.Clear();
			}
			// Set only after every garrison has parsed; an exception part way through leaves it
			// false.
			_initGarrisonDetailInfo = true;
		}

		public void CalculateGarrisonRewardGoods(int type, int value)
		{
			// For items the sign chooses between add and remove and the absolute value is the
			// count; currencies receive the signed value unchanged. Unknown types are ignored.
			bool isMinusValue = (value < 0);
			int rewardValue = Mathf.Abs(value);
			switch ((BaseData.RewardGoodsType)type)
			{
				case BaseData.RewardGoodsType.kRewardGold:
					MonoSingleton<UserGoodsManagementBridge>.Instance.CalculateGoods(TableCode.GoodsType.kGoodsGold, value);
					break;
				case BaseData.RewardGoodsType.kRewardDiamond:
					MonoSingleton<UserGoodsManagementBridge>.Instance.CalculateGoods(TableCode.GoodsType.kGoodsPremium, value);
					break;
				case BaseData.RewardGoodsType.kRewardHonorPoint:
					MonoSingleton<UserGoodsManagementBridge>.Instance.CalculateGoods(TableCode.GoodsType.kGoodsHonor, value);
					break;
				case BaseData.RewardGoodsType.kRewardIronOre:
					if (isMinusValue)
						SelfInfo.Instance.ItemInven.RemoveItem(_ironOreItemKey, rewardValue);
					else
					{
						SelfInfo.Instance.ItemInven.AddItem(Item.ETYPE.EQUIP_RECIPE, IRON_ORE_ID, rewardValue);
						SelfInfo.Instance.SetNewItem(_ironOreItemKey);
					}
					break;
				case BaseData.RewardGoodsType.kRewardWhetstone:
					if (isMinusValue)
					{
						SelfInfo.Instance.ItemInven.RemoveItem(_whetstoneItemKey, rewardValue);
					}
					else
					{
						SelfInfo.Instance.ItemInven.AddItem(Item.ETYPE.ENCHANT_STONE, WHETSTONE_ID, rewardValue);
						SelfInfo.Instance.SetNewItem(_whetstoneItemKey);
					}
					break;
			}
		}

		/// <summary>
		/// Returns defaultValue when the key is empty instead of decoding it.
		/// </summary>
		private int GetDecodingInt(HTTPResponse res, string key, int defaultValue = 0)
		{
			int returnValue = defaultValue;
			if (!res.IsEmpty(key)) returnValue = res.DecodeInt(key);
			return returnValue;
		}
	}
}
