// Stand-in for the game's servers: the player's garrison (its name, locations, buildings, heroes at work and their rewards).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServerStandIn
{
	/// <summary>
	/// The garrison is the player's "Garrison" list, as garrison_detail_info answers it: [{Name, Gsn,
	/// LocationInfo: [[{lsn, bsn, current_building_grade, last_acquire_time (when the last work
	/// began), next_acquire_time (when the work is done; "" when idle)}]], HeroList: [[{usn, gsn, lsn,
	/// bsn, csn}]]}], and User.GarrisonName its name at sign-in. Costs, grades, build limits, work
	/// times and rewards come from the client's garrison tables, times from the servers' clock. A
	/// refusal is answered as the client reads it: result false, Bsn 0, a "0000" time, AcquireValue 0.
	/// </summary>
	public static partial class GameHandlers
	{
		private const string NoAcquireTime = "0000-00-00T00:00:00Z";
		private const int ENCHANT_STONE = 3;
		private const int IronOre = 70000, IronOreID = 20, Whetstone = 80000, WhetstoneID = 510;
		private static readonly Dictionary<int, string> GarrisonGoodsFields = new Dictionary<int, string> { { 2, "Diamond" }, { 3, "HNP" }, { 4, "Gold" } };

		/// <summary>
		/// {Gsn, GarrisonName}: {result}; the player's one garrison made with that name and no
		/// location, refused when there is one already or no name.
		/// </summary>
		private static JToken CreateGarrison(GameRequest req)
		{
			JObject player = Owned(req);
			string name = (string)req.Params["GarrisonName"] ?? string.Empty;
			int gsn = (int)req.Params["Gsn"];
			bool made = (player["Garrison"] ?? new JArray()).Count() == 0 && name.Length > 0 && GarrisonRows("Garrison", gsn, "ID").Any();
			if (made)
			{
				player["Garrison"] = new JArray(new JObject
				{
					{ "Name", name }, { "Gsn", gsn }, { "LocationInfo", new JArray { new JArray() } }, { "HeroList", new JArray { new JArray() } },
				});
				req.State.User["GarrisonName"] = name;
			}
			return new JObject { { "result", made } };
		}

		/// <summary>
		/// The garrisons, or {Garrison: "none"} before one is made.
		/// </summary>
		private static JToken GarrisonDetailInfo(GameRequest req)
		{
			JToken garrisons = Owned(req)["Garrison"];
			return garrisons != null && garrisons.Any() ? garrisons : new JObject { { "Garrison", "none" } };
		}

		/// <summary>
		/// {Gsn, Lsn}: {result}; the location opened for GarrisonLocation's cost, refused when it is
		/// open, past the garrison's MaxUnlockLocation or not paid for.
		/// </summary>
		private static JToken UnlockLocation(GameRequest req)
		{
			JObject garrison = GarrisonOf(req);
			int lsn = (int)req.Params["Lsn"];
			Dictionary<string, string> row = garrison == null ? null
				: GarrisonRows("GarrisonLocation", (int)garrison["Gsn"], "Gsn").FirstOrDefault(r => Tables.Int(r, "LocationIndex") == lsn);
			bool unlocked = row != null && LocationOf(garrison, lsn) == null
				&& Locations(garrison).Count < Tables.Int(GarrisonRows("Garrison", (int)garrison["Gsn"], "ID").First(), "MaxUnlockLocation")
				&& Pay(req, Tables.Int(row, "UnlockCostType"), Tables.Int(row, "UnlockCostValue"));
			if (unlocked)
			{
				Locations(garrison).Add(new JObject
				{
					{ "lsn", lsn }, { "bsn", 0 }, { "current_building_grade", 0 }, { "last_acquire_time", "" }, { "next_acquire_time", "" },
				});
			}
			return new JObject { { "result", unlocked } };
		}

		/// <summary>
		/// {Gsn, Lsn, Bsn, TargetGrade}: {Bsn, CurrentBuildingGrade}. Grade 1 builds Bsn on an empty
		/// location while the garrison's GarrisonBuildLimit for its type allows another; a higher grade
		/// is the next of an idle building up to its MaxGrade. Either pays the grade's upgrade cost.
		/// </summary>
		private static JToken UpgradeBuilding(GameRequest req)
		{
			JObject garrison = GarrisonOf(req);
			JObject location = garrison == null ? null : LocationOf(garrison, (int)req.Params["Lsn"]);
			int bsn = (int)req.Params["Bsn"], grade = (int)req.Params["TargetGrade"];
			Dictionary<string, string> gradeRow = GarrisonRows("GarrisonBuildingUpgrade", bsn, "Bsn").FirstOrDefault(r => Tables.Int(r, "BuildGrade") == grade);
			bool allowed = location != null && gradeRow != null;
			if (allowed && grade == 1)
			{
				allowed = (int)location["bsn"] == 0 && BuildingCount(garrison, BuildingType(bsn)) < BuildLimit((int)garrison["Gsn"], BuildingType(bsn));
			}
			else if (allowed)
			{
				allowed = (int)location["bsn"] == bsn && (int)location["current_building_grade"] == grade - 1 && !IsWorking(location)
					&& grade <= Tables.Int(GarrisonRows("GarrisonBuilding", bsn, "BuildingIndex").First(), "MaxGrade");
			}
			if (!allowed || !Pay(req, Tables.Int(gradeRow, "UpgradeCostType"), Tables.Int(gradeRow, "UpgradeCostValue")))
				return new JObject { { "Bsn", 0 }, { "CurrentBuildingGrade", 0 } };
			location["bsn"] = bsn;
			location["current_building_grade"] = grade;
			return new JObject { { "Bsn", bsn }, { "CurrentBuildingGrade", grade } };
		}

		/// <summary>
		/// {Gsn, Lsn, Bsn, WorkingHeroes}: {Bsn}; the building's heroes become these (in slot order),
		/// refused while it works, for more than its grade's ExtendHeroSlotCount, or for a hero the
		/// player lacks or who works at another location.
		/// </summary>
		private static JToken SetWorkingHero(GameRequest req)
		{
			JObject garrison = GarrisonOf(req);
			int lsn = (int)req.Params["Lsn"], bsn = (int)req.Params["Bsn"];
			JObject location = Building(garrison, lsn, bsn);
			List<ulong> heroes = ((JArray)req.Params["WorkingHeroes"] ?? new JArray()).Select(csn => (ulong)csn).ToList();
			JArray chars = (JArray)Owned(req)["Login"]["Chars"];
			bool allowed = location != null && !IsWorking(location) && heroes.Distinct().Count() == heroes.Count
				&& heroes.Count <= Tables.Int(GarrisonRows("GarrisonBuildingUpgrade", bsn, "Bsn").First(r => Tables.Int(r, "BuildGrade") == (int)location["current_building_grade"]), "ExtendHeroSlotCount")
				&& heroes.All(csn => chars.Any(c => (ulong)c["CSN"] == csn))
				&& !Heroes(garrison).Any(h => heroes.Contains((ulong)h["csn"]) && (int)h["lsn"] != lsn);
			if (!allowed)
				return new JObject { { "Bsn", 0 } };
			foreach (JToken hero in Heroes(garrison).Where(h => (int)h["lsn"] == lsn).ToList())
				hero.Remove();
			foreach (ulong csn in heroes)
				Heroes(garrison).Add(new JObject { { "usn", req.State.User["MemberNo"] }, { "gsn", garrison["Gsn"] }, { "lsn", lsn }, { "bsn", bsn }, { "csn", csn } });
			return new JObject { { "Bsn", bsn } };
		}

		/// <summary>
		/// {Gsn, Lsn, Bsn}: {AcquireTime}, when the building's work started now is done (its longest
		/// GarrisonBuildingAcquire's NeedCompleteMinute from now); refused while it works.
		/// </summary>
		private static JToken StartWorking(GameRequest req)
		{
			JObject location = Building(GarrisonOf(req), (int)req.Params["Lsn"], (int)req.Params["Bsn"]);
			if (location == null || IsWorking(location))
				return new JObject { { "AcquireTime", NoAcquireTime } };
			DateTime now = req.State.Now;
			location["last_acquire_time"] = now.ToString("o");
			location["next_acquire_time"] = now.AddMinutes(WorkMinutes((int)location["bsn"])).ToString("o");
			return new JObject { { "AcquireTime", location["next_acquire_time"] } };
		}

		/// <summary>
		/// {Gsn, Lsn, Bsn}: {result}; the building's work stops, with no reward.
		/// </summary>
		private static JToken CancelWorking(GameRequest req)
		{
			JObject location = Building(GarrisonOf(req), (int)req.Params["Lsn"], (int)req.Params["Bsn"]);
			bool stopped = location != null && IsWorking(location);
			if (stopped)
				location["next_acquire_time"] = "";
			return new JObject { { "result", stopped } };
		}

		/// <summary>
		/// {Gsn, Lsn, Bsn}: {AcquireType, AcquireValue, BuildingGradeAcquireType,
		/// BuildingGradeAcquireValue, HeroAcquireType, HeroAcquireValue}, given and the work ended: the
		/// GarrisonBuildingAcquire row of the highest IsInCompletable percent of the work time passed,
		/// the grade's PlusAquireValue, and the GarrisonBuildingHeroAddAcquire extras of that goods for
		/// the heroes at work (a grade's row whose PlaceCount is the number of its heroes). AcquireValue 0
		/// (nothing given) before the lowest percent is reached.
		/// </summary>
		private static JToken RequestAcquire(GameRequest req)
		{
			JObject garrison = GarrisonOf(req);
			int lsn = (int)req.Params["Lsn"], bsn = (int)req.Params["Bsn"];
			JObject location = Building(garrison, lsn, bsn);
			JObject answer = new JObject
			{
				{ "AcquireType", 0 }, { "AcquireValue", 0 }, { "BuildingGradeAcquireType", 0 }, { "BuildingGradeAcquireValue", 0 },
				{ "HeroAcquireType", 0 }, { "HeroAcquireValue", 0 },
			};
			if (location == null || !IsWorking(location))
				return answer;
			double passed = (req.State.Now - ((DateTime)location["last_acquire_time"]).ToUniversalTime()).TotalMinutes;
			int percent = (int)(passed / WorkMinutes(bsn) * 100);
			Dictionary<string, string> reached = GarrisonRows("GarrisonBuildingAcquire", bsn, "Bsn")
				.Where(r => Tables.Int(r, "IsInCompletable") <= percent).OrderBy(r => Tables.Int(r, "IsInCompletable")).LastOrDefault();
			if (reached == null)
				return answer;

			int type = Tables.Int(reached, "AcquireType");
			int gradeValue = Tables.Int(GarrisonRows("GarrisonBuildingUpgrade", bsn, "Bsn").First(r => Tables.Int(r, "BuildGrade") == (int)location["current_building_grade"]), "PlusAquireValue");
			int heroValue = 0;
			JArray chars = (JArray)Owned(req)["Login"]["Chars"];
			foreach (IGrouping<int, JToken> grade in Heroes(garrison).Where(h => (int)h["lsn"] == lsn).GroupBy(h => HeroGrade(chars, (ulong)h["csn"])))
			{
				Dictionary<string, string> extra = GarrisonRows("GarrisonBuildingHeroAddAcquire", bsn, "Bsn")
					.LastOrDefault(r => Tables.Int(r, "HeroGrade") == grade.Key && Tables.Int(r, "PlaceCount") == grade.Count());
				if (extra != null && Tables.Int(extra, "AddValueType") == type)
					heroValue += Tables.Int(extra, "AddValue");
			}
			answer["AcquireType"] = type;
			answer["BuildingGradeAcquireType"] = type;
			answer["HeroAcquireType"] = type;
			answer["AcquireValue"] = Tables.Int(reached, "AcquireValue");
			answer["BuildingGradeAcquireValue"] = gradeValue;
			answer["HeroAcquireValue"] = heroValue;
			Give(req, type, Tables.Int(reached, "AcquireValue") + gradeValue + heroValue);
			location["next_acquire_time"] = "";
			return answer;
		}

		private static List<Dictionary<string, string>> GarrisonRows(string table, int key, string column)
		{
			return Tables.Rows(table).Where(r => Tables.Int(r, column) == key).ToList();
		}

		private static JObject GarrisonOf(GameRequest req)
		{
			return (Owned(req)["Garrison"] ?? new JArray()).OfType<JObject>().FirstOrDefault(g => (int)g["Gsn"] == (int)req.Params["Gsn"]);
		}

		private static JArray Locations(JObject garrison)
		{
			return (JArray)garrison["LocationInfo"][0];
		}

		private static JArray Heroes(JObject garrison)
		{
			return (JArray)garrison["HeroList"][0];
		}

		private static JObject LocationOf(JObject garrison, int lsn)
		{
			return Locations(garrison).OfType<JObject>().FirstOrDefault(l => (int)l["lsn"] == lsn);
		}

		/// <summary>
		/// The location, when building bsn stands on it.
		/// </summary>
		private static JObject Building(JObject garrison, int lsn, int bsn)
		{
			JObject location = garrison == null ? null : LocationOf(garrison, lsn);
			return location != null && (int)location["bsn"] == bsn && bsn != 0 ? location : null;
		}

		private static bool IsWorking(JObject location)
		{
			return ((string)location["next_acquire_time"] ?? string.Empty).Length > 0;
		}

		private static int BuildingType(int bsn)
		{
			return Tables.Int(GarrisonRows("GarrisonBuilding", bsn, "BuildingIndex").First(), "BuildingType");
		}

		private static int BuildingCount(JObject garrison, int buildingType)
		{
			return Locations(garrison).Count(l => (int)l["bsn"] != 0 && BuildingType((int)l["bsn"]) == buildingType);
		}

		private static int BuildLimit(int gsn, int buildingType)
		{
			Dictionary<string, string> row = GarrisonRows("GarrisonBuildLimit", gsn, "Gsn").FirstOrDefault(r => Tables.Int(r, "BuildingType") == buildingType);
			return row == null ? 0 : Tables.Int(row, "MaxCount");
		}

		/// <summary>
		/// The work time of a building: the NeedCompleteMinute of its row with the highest percent.
		/// </summary>
		private static int WorkMinutes(int bsn)
		{
			return Tables.Int(GarrisonRows("GarrisonBuildingAcquire", bsn, "Bsn").OrderBy(r => Tables.Int(r, "IsInCompletable")).Last(), "NeedCompleteMinute");
		}

		private static int HeroGrade(JArray chars, ulong csn)
		{
			string id = (string)chars.First(c => (ulong)c["CSN"] == csn)["ID"];
			return Array.IndexOf(Grades, Tables.Rows("Character").First(r => r["ID"] == id)["Grade"]);
		}

		/// <summary>
		/// Takes the goods (2 diamonds, 3 honor, 4 gold; 0 is free) when the player has them.
		/// </summary>
		private static bool Pay(GameRequest req, int type, int value)
		{
			if (type == 0 || value == 0)
				return true;
			string field;
			if (!GarrisonGoodsFields.TryGetValue(type, out field) || (long)req.State.User[field] < value)
				return false;
			req.State.User[field] = (long)req.State.User[field] - value;
			return true;
		}

		/// <summary>
		/// Gives goods (by GarrisonGoodsFields), iron ore or whetstones.
		/// </summary>
		private static void Give(GameRequest req, int type, int value)
		{
			if (type == IronOre)
				AddStack(req, EQUIP_RECIPE, IronOreID, value);
			else if (type == Whetstone)
				AddStack(req, ENCHANT_STONE, WhetstoneID, value);
			else if (GarrisonGoodsFields.ContainsKey(type))
				req.State.User[GarrisonGoodsFields[type]] = (long)req.State.User[GarrisonGoodsFields[type]] + value;
		}
	}
}
