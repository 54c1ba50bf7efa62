/*
 * Reads the admin-configured events from a server response and turns them into lookup tables,
 * yes/no checks and one display text. InitData stores the decoded top-level dictionary, whose keys
 * are Type values written as strings, and every other method reads it, so InitData must run first;
 * GetAllEvents also needs LoadEventName. Each Get...Event method clears and refills a static table
 * from its rows, adding up rows that share a key, and returns that same table. The stage-bound
 * getters also rebuild the shared stageTypeList that EventApplyChecker matches against, so a stage
 * check reflects whichever of those getters last ran with data.
 */
using UnityEngine;
using System.Collections.Generic;


namespace MELNERIO {
	/// <summary>
	/// Admin event.
	/// </summary> 
	public class AdminEvent {
		/// <summary>
		/// Each member's integer, turned into a string, is the response key its rows sit under;
		/// BATTLE_BUFF rows are read from key "1". The values also index eventName, which has no
		/// heading for 10; the ad types at 101 and 102 lie past its end, and GetAllEvents never
		/// indexes them.
		/// </summary>
		public enum Type
		{
			NONE								= 0,
			BATTLE_BUFF							= 1,
			CHAR_REINFORCE_PROB					= 2,
			EQUIP_REINFORCE_PROB				= 3,
			PVE_REWARD_PROB						= 4,
			CHAR_REINFORCE_EXP					= 5,
			REINFORCE_COST						= 6,
			DAILY_BONUS							= 7,
			BATTLEITEM_COST						= 8,
            SHOPITEM_PRICE                      = 9,
            PVP_HNP = 11,
            USERLV_UP = 12,
            CHAR_PIECE_PROB = 13,
            AP_COST = 14,
            AP_FREE_TICKET = 15,

            MONTHLY_BONUS = 16,

            SHOP_CHAR_TICKET_PROB = 17,

            
            
            FIRST_PURCHASE_AD = 101,
            PACKAGE_ITEM_AD = 102,
		}
		
		/// <summary>
		/// An item ID and count pair, set by the constructor and read-only afterwards; the
		/// attendance getters map each day to one of these.
		/// </summary>
		public class Reward
		{
			public int ItemID{ get; private set; }
			public int ItemCnt{ get; private set; }
			
			public Reward(int itemID, int itemCnt)
			{
				ItemID = itemID;
				ItemCnt = itemCnt;
			}
		}
		
		/// <summary>
		/// Headings indexed by Type value, filled by LoadEventName and shared by every instance; it
		/// stays null until that call, and GetAllEvents reads it for each section it writes.
		/// </summary>
		private static string[] eventName = null;
		/// <summary>
		/// The decoded response set by InitData; all getters reach it through GetResDataDic, so
		/// none of them can run before InitData.
		/// </summary>
		private Dictionary<string, HTTPResponse> rootDic;
		/// <summary>
		/// Holds entries of the form act_dungeon_difficulty_stageType built from each row's Stage
		/// and StageType. GetBattleBuffEvent, GetAPCostEvent, GetBattleItemCostEvent and
		/// GetDungeonRewardProbEvent each clear and refill it, but only when their own key is
		/// present, so EventApplyChecker matches against the rows of whichever of them last ran
		/// with data.
		/// </summary>
		private List<string> stageTypeList;
		
		/// <summary>
		/// These static tables are shared by all instances; each getter empties and refills its own
		/// table on every call and returns that same object, so a reference a caller keeps changes
		/// when the getter runs again.
		/// </summary>
		private static Dictionary<BaseData.PvEDungeon.Key, Dictionary<int, int>> battleBuffDic;	// key is 0 ~ 19 (ESTAT)
		private static Dictionary<int, int> charReinforceProbDic;		// -1 is all. over 0 is charID
		private static Dictionary<int, int> equipReinforceProbDic;		// -1 is all. over 0 is equipID
		private static Dictionary<int, int> charReinforceEXPDic;		// -1 is all. over 0 is charID
		private static int pvPHonorPoint;
		private static Dictionary<int, Dictionary<int, int>> reinforceCostDic; 			// -1 is all. over 0 is id, type is 0 exp, 1 gold
		private static Dictionary<int, int> shopItemPriceDic;
		private static Dictionary<int, Dictionary<int, int>> userRankUpDic;
		private static Dictionary<int, int> pieceOfHeroProbDic;		// -1 is all. over 0 is charID
		private static Dictionary<BaseData.PvEDungeon.Key, int> aPCostDic;
		private static Dictionary<BaseData.PvEDungeon.Key, Dictionary<int, int>> battleItemCostDic;
		private static Dictionary<BaseData.PvEDungeon.Key, Dictionary<BaseData.PvEDungeon.EREWARD, int>> dungeonRewardProbDic;

		/// <summary>
		/// event data init
		/// </summary>
		/// <param name="res">response</param>
		public void InitData(HTTPResponse res) {
			// Replaces the whole event set; tables built from an earlier response keep their
			// contents until their getter is called again.
			rootDic = res.DecodeDic();
		}

		/// <summary>
		/// load event names at dynamic text
		/// </summary>
		public void LoadEventName() {
			// Each entry's position is the Type value it labels in GetAllEvents, running from 0 to
			// 19. The strings are stored as they are now, so a later language change needs another
			// call.
			string[] event_nameary = {
				_Lang.Str(1019), //"★이벤트안내★",
				"*" + _Lang.Str(601) + "*",            // 포인트 2배 이벤트
				"*" + _Lang.Str(697) + "*",            // 영웅 강화율 획득 이벤트
				"*" + _Lang.Str(698) + "*",            // 장비 강화율 획득 이벤트
				"*" + _Lang.Str(316) + "*",            // 스테이지 아이템 획득 이벤트
				"*" + _Lang.Str(746) + "*",            // Act X 영웅 강화 경험치 대량증가 이벤트
				"*" + _Lang.Str(699) + "*",            // 영웅 강화 비용 할인 이벤트
				"*" + _Lang.Str(700) + "*",            // 일일 미션 보상 증가 이벤트
				"*" + _Lang.Str(845) + "*",            // 배틀 아이템 사용 비용 증가 이벤트
				"*" + _Lang.Str(882) + "*",         // 아이템 구매 가격 변경 이벤트
                string.Empty,                       // 10: no Type uses this value
                "*" + _Lang.Str(926) + "*",         // PvP 명예 포인트 획득량 증가
                "*" + _Lang.Str(955) + "*",         // 유저레벨 업 KeyItem 수량 조정
                "*" + _Lang.Str(785) + "*",         // 영웅 조각 획득량 증가 이벤트
                "*" + _Lang.Str(602) + "*",          // AP 소모량 감소 이벤트
                "*" + _Lang.Str(786) + "*",           // 모험 AP 반값 이벤트
                "*" + _Lang.Str(956) + "*",             // 강화ㆍ레벨업 비용 증가 이벤트
                "*" + _Lang.Str(603) + "*",                // AP 최후의 방어선 이벤트
                "*" + _Lang.Str(927) + "*",            // 스테이지 AP 반값 이벤트
                _Lang.Str(30)          // 기타
			};
			
			// Must run before GetAllEvents, which indexes this array by Type value for each
			// heading.
			eventName	= event_nameary;
		}

		/// <summary>
		/// get event res data dictionary
		/// </summary>
		/// <returns>디직 스트링, HTTP 레스폰스.</returns>
		private Dictionary<string, HTTPResponse> GetResDataDic(){
			return rootDic;
		}

		/// <summary>
		/// is any event
		/// </summary>
		/// <returns>true(has any event)</returns>
		public bool IsEventOn(){
			// The local name shadows the field but refers to the same dictionary.
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			
			// An empty response means no event.
			if(rootDic.Count <= 0){
				return false;
			}
			
			// Returns on the first key that counts as an event. The listed types never make this
			// true; the character ticket type counts only when IsEventApplied finds an entry
			// without a -1 probability; any other key, including numbers outside the enum, makes
			// it true at once.
			foreach(KeyValuePair<string, HTTPResponse> kvp in rootDic){
				if(kvp.Key == (((int)Type.DAILY_BONUS).ToString()) ||
				   kvp.Key == (((int)Type.SHOPITEM_PRICE).ToString()) ||
				   kvp.Key == (((int)Type.FIRST_PURCHASE_AD).ToString()) ||
				   kvp.Key == (((int)Type.PACKAGE_ITEM_AD).ToString()) ||
				   kvp.Key == (((int)Type.USERLV_UP).ToString()) ||
				   kvp.Key == (((int)Type.MONTHLY_BONUS).ToString())
				   ){
					//Treat Item Buy price Event as not Event
				}else if (kvp.Key == (((int)Type.SHOP_CHAR_TICKET_PROB).ToString()))
                {
                    if (IsEventApplied(Type.SHOP_CHAR_TICKET_PROB))
                        return true;
                }
                else{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// get all events context
		/// </summary>
		/// <returns>context</returns>
		public string GetAllEvents(){
			// Labels per stage type, with -1 for every stage type. The lookups into this and the
			// next two tables throw KeyNotFoundException when a row carries a stage type, act or
			// difficulty value missing from them.
			Dictionary<int, string> sTypeName = new Dictionary<int, string>()
			{
				{-1, _Lang.Str(317)},
				{(int) BaseData.PvEDungeon.ESTAGETYPE.NONE, _Lang.Str(31)},	// "모험 모드"},
				{(int) BaseData.PvEDungeon.ESTAGETYPE.ACT, _Lang.Str(32)},	// "하데스 모드"},
				{(int) BaseData.PvEDungeon.ESTAGETYPE.HADES, _Lang.Str(33)}	// "일일 던젼"}
			};
			
			// Act labels; ACT_HADES_SERVEN maps to an empty string, so such a row prints no act
			// name.
			Dictionary<int, string> actName = new Dictionary<int, string>()
			{
				{-1, _Lang.Str(318)},		// "모든 스테이지"},
				{(int) BaseData.Act.ActType.ActType_1, Singleton<BaseData>.Instance.GetActName((int) BaseData.Act.ActType.ActType_1)},
				{(int) BaseData.Act.ActType.ActType_2, Singleton<BaseData>.Instance.GetActName((int) BaseData.Act.ActType.ActType_2)},
				{(int) BaseData.Act.ActType.ActType_3, Singleton<BaseData>.Instance.GetActName((int) BaseData.Act.ActType.ActType_3)},
				{(int) BaseData.Act.ActType.ActType_4, Singleton<BaseData>.Instance.GetActName((int) BaseData.Act.ActType.ActType_4)},
				{(int) BaseData.Act.ActType.ACT_HADES_SERVEN, string.Empty},
				{(int) BaseData.Act.ActType.ACT_HADES_ALONSO, _Lang.Str(177)},	// "하데스 알론소편"},
				{(int) BaseData.Act.ActType.ACT_HADES_KAEL, _Lang.Str(178)},	// "하데스 카엘편"},
				{(int) BaseData.Act.ActType.ACT_HADES_CECILE, _Lang.Str(179)},	// "하데스 세실편"},
				{(int) BaseData.Act.ActType.ACT_HADES_LAURA, _Lang.Str(180)},	// "하데스 라우라편"},
				{(int) BaseData.Act.ActType.ACT_HADES_SIEG, _Lang.Str(181)},	// "하데스 시그편"},
				{(int) BaseData.Act.ActType.ACT_HADES_EPILOGUE, _Lang.Str(182)},	// "하데스 에필로그"},
				{(int) BaseData.Act.ActType.ACT_HADES_UNDERWORLD, _Lang.Str(183)}	// "하데스 지하세계"},
			};
			
			// Difficulty labels; rows whose difficulty is EDIFFICULTY.NONE print the same text as
			// the -1 entry.
			Dictionary<int, string> dificName = new Dictionary<int, string>()
			{
				{-1, _Lang.Str(480)},		//"모든 난이도"},
				{(int) BaseData.PvEDungeon.EDIFFICULTY.EASY, _Lang.Str(34)},	// "쉬움"},
				{(int) BaseData.PvEDungeon.EDIFFICULTY.NORMAL, _Lang.Str(35)},	// "보통"},
				{(int) BaseData.PvEDungeon.EDIFFICULTY.HARD, _Lang.Str(184)},	// "어려움"},
				{(int) BaseData.PvEDungeon.EDIFFICULTY.NIGHTMARE, _Lang.Str(36)},	// "악몽"},
				{(int) BaseData.PvEDungeon.EDIFFICULTY.HELL, _Lang.Str(37)}	// "지옥"}
			};
			
			Dictionary<string, HTTPResponse> rootDic = null;
			rootDic = GetResDataDic();
			
			HTTPResponse[] subArr = null;
			Dictionary<string, HTTPResponse> subDic = null;
			
			// The text grows section by section in a fixed Type order. Headings are wrapped in
			// bracketed hex colour tags: green for the heading, yellow for values and white for
			// the rest.
			string eventContext = string.Empty;
			
			// Each row holds Stage (an act_dungeon_difficulty string), StageBuff, Value and
			// StageType. Unlike GetBattleBuffEvent, rows for EXP are listed here as well.
			if(rootDic.ContainsKey(((int)Type.BATTLE_BUFF).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.BATTLE_BUFF] + "\n[FFFFFF]";
				subArr = null;
				subArr = rootDic[((int)Type.BATTLE_BUFF).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					BaseData.PvEDungeon.Key key = new BaseData.PvEDungeon.Key(subDic["Stage"].DecodeStr());
					
					int stBuff = subDic["StageBuff"].DecodeInt();
					string buffContext = string.Empty;
					
					// An EXP buff gets its own wording; stat -1 means every stat, and any other
					// value indexes CharStatNames, so it must lie inside that array.
					if(stBuff == (int) BaseData.PvEDungeon.ESTAT.EXP){
						buffContext = _Lang.Str(787) + " "
							+"[FFF600]"+ subDic["Value"].DecodeInt() +"% [FFFFFF]"+_Lang.Str(38)+"\n";
					}else{
						buffContext = ((int) stBuff == -1 ? _Lang.Str(481) : BaseData.Character.CharStatNames[stBuff])
							+" [FFF600]"+ subDic["Value"].DecodeInt() +"% [FFFFFF]"+_Lang.Str(38)+"\n";
					}
					
					string stageTypeStr = subDic["StageType"].DecodeStr();
					
					// StageType arrives as a string; a non-numeric value throws FormatException
					// here.
					eventContext += sTypeName[System.Convert.ToInt32(stageTypeStr)] + " ";
					
					// Stage type "-1" covers every stage, so only the buff follows the type label.
					// Otherwise act, dungeon and difficulty are printed; the dungeon is shown as
					// DungeonID + 1, so DungeonID 4 prints as 5, and Hades acts print no
					// difficulty.
					if (stageTypeStr == "-1") {
						eventContext += buffContext +"\n";
					}else{
						eventContext += actName[key.ActID] + " ";
						eventContext += (key.DungeonID == -1 ? _Lang.Str(317) + " " : _Lang.Str(39)+" "+(key.DungeonID + 1)+" ");
						eventContext += (BaseData.Act.IsHades(key.ActID) == true ? " " : (key.Difficulty == BaseData.PvEDungeon.EDIFFICULTY.NONE ? _Lang.Str(480) + " " : dificName[(int) key.Difficulty] + " "));
						eventContext += buffContext;
					}
				}
			}
			
			// Hero -1 means every hero; other IDs are named through GetCharacter. Each row starts
			// on its own line and one newline closes the section.
			if(rootDic.ContainsKey(((int)Type.CHAR_REINFORCE_PROB).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.CHAR_REINFORCE_PROB] + "[FFFFFF]";
				
				subArr = null;
				subArr = rootDic[((int)Type.CHAR_REINFORCE_PROB).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					eventContext += "\n";
					int charID = subDic["Hero"].DecodeInt();
					eventContext += ((int) charID == -1 ? _Lang.Str(482) : Singleton<BaseData>.Instance.GetCharacter(charID).Name) + " "
						+"[FFF600]"+ subDic["Value"].DecodeInt() +"% [FFFFFF]"+_Lang.Str(604);
				}
				
				eventContext += "\n";
			}
			
			// Same layout as the hero section, keyed by the Item field and named through
			// GetEquipment.
			if(rootDic.ContainsKey(((int)Type.EQUIP_REINFORCE_PROB).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.EQUIP_REINFORCE_PROB] + "[FFFFFF]";
				
				subArr = null;
				subArr = rootDic[((int)Type.EQUIP_REINFORCE_PROB).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					eventContext += "\n";
					int equipID = subDic["Item"].DecodeInt();
					eventContext += ((int) equipID == -1 ? _Lang.Str(483) : Singleton<BaseData>.Instance.GetEquipment(equipID).GetName) + " "
						+"[FFF600]"+ subDic["Value"].DecodeInt() +"% [FFFFFF]"+_Lang.Str(604);
				}
				
				eventContext += "\n";
			}
			
			// A Reward below 0 means every reward type; other values index RewardName. Unlike the
			// buff section, the difficulty is printed even for Hades acts.
			if(rootDic.ContainsKey(((int)Type.PVE_REWARD_PROB).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.PVE_REWARD_PROB] + "\n[FFFFFF]";
				
				subArr = null;
				subArr = rootDic[((int)Type.PVE_REWARD_PROB).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					BaseData.PvEDungeon.Key key = new BaseData.PvEDungeon.Key(subDic["Stage"].DecodeStr());
					int rewardType = subDic["Reward"].DecodeInt();
					string rewardStr = (rewardType < 0 ? _Lang.Str(605) : BaseData.PvEDungeon.RewardName[rewardType]);
					string rewardContext = rewardStr + " "+ _Lang.Str(319)+" "
						+"[FFF600]"+ subDic["Value"].DecodeInt() +"% [FFFFFF]"+_Lang.Str(604) + "\n";
					
					string stageTypeStr = subDic["StageType"].DecodeStr();
					
					eventContext += sTypeName[System.Convert.ToInt32(stageTypeStr)] + " ";
					
					if (stageTypeStr == "-1") {
						eventContext += rewardContext +"\n";
					}else{
						eventContext += actName[key.ActID] + " ";
						eventContext += (key.DungeonID == -1 ? _Lang.Str(317) + " " : _Lang.Str(39)+" "+(key.DungeonID + 1)+" ");
						eventContext += (key.Difficulty == BaseData.PvEDungeon.EDIFFICULTY.NONE ? _Lang.Str(480) + " " : dificName[(int) key.Difficulty] + " ");
						eventContext += rewardContext;
					}
				}
			}
			
			// One line per row: the hero's name, or Str(320) for -1, followed by the value.
			if(rootDic.ContainsKey(((int)Type.CHAR_REINFORCE_EXP).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.CHAR_REINFORCE_EXP] + "\n[FFFFFF]";
				
				subArr = null;
				subArr = rootDic[((int)Type.CHAR_REINFORCE_EXP).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					
					int charID = subDic["Hero"].DecodeInt();
					string charStr = ((int) charID == -1 ? _Lang.Str(320) + " " : Singleton<BaseData>.Instance.GetCharacter(charID).Name + " ");
					
					string context = "[FFF600]"+ subDic["Value"].DecodeInt() +"% [FFFFFF]"+_Lang.Str(38);
					
					eventContext += charStr + context + "\n";
				}
			}
			
			// ItemCategory 0 is worded with a character name and any other category with an
			// equipment name, Item -1 standing for all of them. Value is the percentage shown.
			if(rootDic.ContainsKey(((int)Type.REINFORCE_COST).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.REINFORCE_COST] + "\n[FFFFFF]";
				
				subArr = null;
				subArr = rootDic[((int)Type.REINFORCE_COST).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					
					int itemID = subDic["Item"].DecodeInt();
					
					int rewardID = subDic["ItemCategory"].DecodeInt();
					int rewardType = subDic["Value"].DecodeInt();
					
					string context;
					if(rewardID == 0){
						if(itemID == -1){
							context = _Lang.Str(788) + " [FFF600]"+ rewardType +"% [FFFFFF]"+_Lang.Str(40);
						}else{
							context = Singleton<BaseData>.Instance.GetCharacter(itemID).Name + " "+ _Lang.Str(321) + " " + "[FFF600]"+ rewardType +"% [FFFFFF]"+_Lang.Str(40);
						}
					}else{
						if(itemID == -1){
							context = _Lang.Str(789) + " [FFF600]"+ rewardType +"% [FFFFFF]"+_Lang.Str(40);
						}else{
							context = Singleton<BaseData>.Instance.GetEquipment(itemID).GetName + " "+ _Lang.Str(321) + " " + "[FFF600]"+ rewardType +"% [FFFFFF]"+_Lang.Str(40);
						}
					}
					
					eventContext += context + "\n";
				}
			}
			
			// BattleItem keys 0 to 3 have labels; any other key leaves the label empty.
			if(rootDic.ContainsKey(((int)Type.BATTLEITEM_COST).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.BATTLEITEM_COST] + "\n[FFFFFF]";
				
				subArr = null;
				subArr = rootDic[((int)Type.BATTLEITEM_COST).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					BaseData.PvEDungeon.Key key = new BaseData.PvEDungeon.Key(subDic["Stage"].DecodeStr());
					
					int battelItemKey = subDic["BattleItem"].DecodeInt();
					
					string stageTypeStr = subDic["StageType"].DecodeStr();
					eventContext += sTypeName[System.Convert.ToInt32(stageTypeStr)] + " ";
					
					string context = string.Empty;
					switch(battelItemKey){
					case 0:
						context = _Lang.Str(747); //레이드 힐
						break;
					case 1:
						context = _Lang.Str(748); //바스테트 무적
						break;
					case 2:
						context = _Lang.Str(749); //바스테트 회복
						break;
					case 3:
						context = _Lang.Str(750); //휜에의 가호
						break;
					}
					
					if (stageTypeStr == "-1") {
						eventContext += context +"\n";
					}else{
						eventContext += actName[key.ActID] + " ";
						eventContext += (key.DungeonID == -1 ? _Lang.Str(317) + " " : _Lang.Str(39)+" "+(key.DungeonID + 1)+" ");
						eventContext += (BaseData.Act.IsHades(key.ActID) == true ? " " : (key.Difficulty == BaseData.PvEDungeon.EDIFFICULTY.NONE ? _Lang.Str(480) + " " : dificName[(int) key.Difficulty] + " "));
						eventContext += context;
					}
				}
			}
			
			// All rows are added into one figure, as GetPvPHonorPointEvent does: values 5 and 10
			// print 15.
			if(rootDic.ContainsKey(((int)Type.PVP_HNP).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.PVP_HNP] + "\n[FFFFFF]";
				
				subArr = null;
				subArr = rootDic[((int)Type.PVP_HNP).ToString()].DecodeArr();
				
				int value = 0;
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					value += subDic["Value"].DecodeInt();
				}
				
				eventContext += _Lang.Str(1220)+" [FFF600]"+ value +"[FFFFFF] " + _Lang.Str(606) + "\n";
			}
			
			// Hero -1 with CharGrade -1 fills the format string with "★2"; hero -1 with a grade
			// prints that grade's star count; a specific hero prints its name.
			if(rootDic.ContainsKey(((int)Type.CHAR_PIECE_PROB).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.CHAR_PIECE_PROB] + "\n[FFFFFF]";
				
				subArr = rootDic[((int)Type.CHAR_PIECE_PROB).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = subArr[i].DecodeDic();
					
					int charID = subDic["Hero"].DecodeInt();
					int value = subDic["Value"].DecodeInt();
					
					int charGrade = subDic["CharGrade"].DecodeInt();
					
					if(charID == -1){
						if(charGrade == -1){
							eventContext += string.Format(_Lang.Str(1325), "★2") + " [FFF600]"+ value +"% [FFFFFF]" + _Lang.Str(604)+"\n";
						}else{
							eventContext += _Lang.Str(41) +" ★" + BaseData.GetGradeStarCount((BaseData.Character.EGRADE)charGrade) + " " + _Lang.Str(1089) + " [FFF600]"+ value +"% [FFFFFF]" + _Lang.Str(604)+"\n";
						}
					}else{
						eventContext += Singleton<BaseData>.Instance.GetCharacter(charID).Name + _Lang.Str(957) + " [FFF600]"+ value +"% [FFFFFF]" + _Lang.Str(604)+"\n";
					}
				}
			}
			
			// Same stage layout as the buff section, with Value printed as a percentage.
			if(rootDic.ContainsKey(((int)Type.AP_COST).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.AP_COST] + "\n[FFFFFF]";
				
				subArr = null;
				subArr = rootDic[((int)Type.AP_COST).ToString()].DecodeArr();
				for(int i=0; i<subArr.Length; ++i){
					subDic = null;
					subDic = subArr[i].DecodeDic();
					BaseData.PvEDungeon.Key key = new BaseData.PvEDungeon.Key(subDic["Stage"].DecodeStr());
					
					string stageTypeStr = subDic["StageType"].DecodeStr();
					int apCost = subDic["Value"].DecodeInt();
					
					eventContext += sTypeName[System.Convert.ToInt32(stageTypeStr)] + " ";
					
					string context = _Lang.Str(1090)+" [FFF600]"+ apCost +"% [FFFFFF]" + _Lang.Str(42)+"\n";
					
					if (stageTypeStr == "-1") {
						eventContext += context +"\n";
					}else{
						eventContext += actName[key.ActID] + " ";
						eventContext += (key.DungeonID == -1 ? _Lang.Str(317) + " " : _Lang.Str(39)+" "+(key.DungeonID + 1)+" ");
						eventContext += (BaseData.Act.IsHades(key.ActID) == true ? " " : (key.Difficulty == BaseData.PvEDungeon.EDIFFICULTY.NONE ? _Lang.Str(480) + " " : dificName[(int) key.Difficulty] + " "));
						eventContext += context;
					}
				}
			}

			// Only a heading; the rows under this key are not read.
			if(rootDic.ContainsKey(((int)Type.AP_FREE_TICKET).ToString())){
				eventContext += "[00FF00]"+ eventName[(int)Type.AP_FREE_TICKET] + "\n[FFFFFF]";
			}
            // Listed only when IsEventApplied finds an entry with no -1 probability, the same rule
            // IsEventOn applies.
            if (rootDic.ContainsKey(((int)Type.SHOP_CHAR_TICKET_PROB).ToString()))
            {
                if (IsEventApplied(Type.SHOP_CHAR_TICKET_PROB))
                {
                    eventContext += "[00FF00]" + eventName[(int)Type.SHOP_CHAR_TICKET_PROB] + "\n[FFFFFF]";
                }
            }
            


			// Returns an empty string when none of the handled keys is present.
			return eventContext;
		}

		/// <summary>
		/// Gets the battle buff event.
		/// 
		/// get battle buff stat
		/// </summary>
		/// <returns>
		/// The battle buff event.
		/// </returns>
		public Dictionary<BaseData.PvEDungeon.Key, Dictionary<int, int>> GetBattleBuffEvent(){

			// Created once, then emptied on every call so the table reflects only the current
			// response.
			if(battleBuffDic == null){
				battleBuffDic = new Dictionary<BaseData.PvEDungeon.Key, Dictionary<int, int>>();
			}
			battleBuffDic.Clear();

			string key = ((int) Type.BATTLE_BUFF).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){				
				// stageTypeList is cleared only when buff rows exist; with none it keeps what
				// another getter left there.
				if(stageTypeList == null){
					stageTypeList = new List<string>();
				}
				stageTypeList.Clear();
				
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				Dictionary<string,HTTPResponse> subDic = null;
				
				for(int i = 0; i < subArr.Length; i++){
					subDic = subArr[i].DecodeDic();
					
					// StageType is kept only for the stageTypeList entry; the table itself is
					// keyed by stage alone.
					int stageType = subDic["StageType"].DecodeInt();			// a_0, h_1, 1~3 dif_t
					int stageBuff = subDic["StageBuff"].DecodeInt();	// ESTAT
					// Rows for EXP or any higher stat value are dropped; only lower stats reach
					// the table.
					if(stageBuff >= (int)BaseData.PvEDungeon.ESTAT.EXP) {
						continue;
					}
					int stageValue = subDic["Value"].DecodeInt();	// %
					BaseData.PvEDungeon.Key stageKey = new BaseData.PvEDungeon.Key();
					// Stage is split on underscores into act, dungeon and difficulty: "2_4_3"
					// gives ActID 2, DungeonID 4 and difficulty value 3. Fewer than three parts
					// throws IndexOutOfRangeException, and non-numeric parts throw
					// FormatException.
					string[] stageAct = subDic["Stage"].DecodeStr().Split('_');
					stageKey.ActID = System.Convert.ToInt32(stageAct[0]);			// ActID, a_0
					stageKey.DungeonID = System.Convert.ToInt32(stageAct[1]);		// dataID, h_0, 1~3 
					stageKey.Difficulty = (BaseData.PvEDungeon.EDIFFICULTY)System.Convert.ToInt32(stageAct[2]);			// difficulty_type, a_0, h_1, 11~19 dif_t
								
					#region check and insert to stageTypeList
					// The stage string gets the stage type appended, so "2_4_3" with type 0 is
					// stored as "2_4_3_0"; duplicates are skipped, and EventApplyChecker splits
					// the entry back into four parts.
					if(!stageTypeList.Contains(subDic["Stage"].DecodeStr()+"_"+stageType.ToString())){
						stageTypeList.Add(subDic["Stage"].DecodeStr()+"_"+stageType.ToString());
					}
					#endregion
					// Rows for the same stage and stat add up: values 10 and 15 for one stat give
					// 25.
					if(battleBuffDic.ContainsKey(stageKey)){
						if(battleBuffDic[stageKey].ContainsKey(stageBuff)){
							battleBuffDic[stageKey][stageBuff]+=stageValue;
						}else{
							battleBuffDic[stageKey].Add(stageBuff, stageValue);
						}
					}else{
						battleBuffDic.Add(stageKey, new Dictionary<int, int>());
						battleBuffDic[stageKey].Add(stageBuff, stageValue);
					}
				}
			}
			
			return battleBuffDic;
		}

		/// <summary>
		///  get battle buff stat with selected dungeon infomation 
		/// </summary>
		/// <returns>
		/// The battle buff stat.
		/// </returns>
		public Dictionary<int, int> GetBattleBuffStat(BaseData.PvEDungeon.Key key){
			// Rebuilding the table also rebuilds stageTypeList, so EventApplyChecker below sees
			// the buff entries.
			battleBuffDic = GetBattleBuffEvent();
			
			// Sums each stat over every event stage that applies to key: an all-stage +10 and an
			// act-specific +5 for the same stat give 15. Returns an empty dictionary when nothing
			// applies.
			Dictionary<int, int> dic = new Dictionary<int, int>();
			foreach(var vc in battleBuffDic){
				if(EventApplyChecker(vc.Key, key)){
					foreach(var v in vc.Value){
						if(dic.ContainsKey(v.Key)){
							dic[v.Key]+= v.Value;
						}else{
							dic.Add(v.Key, v.Value);
						}	
					}
				}
			}
			
			return dic;
		}

		/// <summary>
		/// is applied this key(stage) with selected Key
		/// </summary>
		/// <returns>
		/// The apply checker.
		/// </returns>
		/// <param name="key">Key.</param>
		/// <param name="realKey">real_Key.</param>
		private bool EventApplyChecker(BaseData.PvEDungeon.Key key, object realKey = null){
			// Without a key, the dungeon currently selected in SelfInfo is checked; a non-null
			// realKey must be a Key or the cast throws.
			BaseData.PvEDungeon.Key k;
			if(realKey == null){
				k = SelfInfo.Instance.SelDungeonKey;
			}else{
				k = (BaseData.PvEDungeon.Key)realKey;
			}
			
			// Finds entries equal to key and tests whether they cover k; returns true on the first
			// that does, false when none does.
			foreach(string str in stageTypeList){
				string[] strs = str.Split('_');
				
				// Enum.Parse accepts the numeric text stored in the entry as well as a member
				// name, ignoring case.
				BaseData.PvEDungeon.EDIFFICULTY difficulty = (BaseData.PvEDungeon.EDIFFICULTY)System.Enum.Parse (typeof(BaseData.PvEDungeon.EDIFFICULTY), strs[2], true);
				BaseData.PvEDungeon.Key eventKey = new BaseData.PvEDungeon.Key(System.Convert.ToInt32(strs[0]), System.Convert.ToInt32(strs[1]), difficulty);
				int stageType = System.Convert.ToInt32(strs[3]);
				
				// Only entries whose act, dungeon and difficulty equal the event key are tested.
				if(key != eventKey){
					continue;
				}
				
				// A typed entry needs k's act to be of the matching kind (NONE with adventure
				// acts, ACT with Hades acts, HADES with daily acts) and equal to the entry's act
				// unless that is -1. Act 2, dungeon -1, difficulty NONE, type NONE covers every
				// dungeon and difficulty of act 2 when act 2 is an adventure act.
				if((stageType == (int) BaseData.PvEDungeon.ESTAGETYPE.NONE && BaseData.Act.IsAdventure(k.ActID) && (eventKey.ActID == -1 || eventKey.ActID == k.ActID))
				   || (stageType == (int) BaseData.PvEDungeon.ESTAGETYPE.ACT && BaseData.Act.IsHades(k.ActID) && (eventKey.ActID == -1 || eventKey.ActID == k.ActID))
				   || (stageType == (int) BaseData.PvEDungeon.ESTAGETYPE.HADES && BaseData.Act.IsDaily(k.ActID) && (eventKey.ActID == -1 || eventKey.ActID == k.ActID))){
					// A negative dungeon ID and EDIFFICULTY.NONE act as wildcards.
					if(eventKey.DungeonID < 0 || eventKey.DungeonID == k.DungeonID){
						if(eventKey.Difficulty == BaseData.PvEDungeon.EDIFFICULTY.NONE || eventKey.Difficulty == k.Difficulty){
							return true;
						}
					}
				}else if(stageType == -1){
					if(eventKey.ActID < 0 || eventKey.ActID == k.ActID){
						if(eventKey.DungeonID < 0 || eventKey.DungeonID == k.DungeonID){
							if(eventKey.Difficulty == BaseData.PvEDungeon.EDIFFICULTY.NONE || eventKey.Difficulty == k.Difficulty){
								return true;
							}
						}
					}
				}
				
				// While the battle started in PvP arena mode, a matching entry of type 3 or -1
				// applies whatever k is.
				if((stageType == 3 && PanelBattle.initialGameMode == PanelBattle.GameMode.PvPArena) ||
				   (stageType == -1 && PanelBattle.initialGameMode == PanelBattle.GameMode.PvPArena)){
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// determine whether check the event
		/// </summary>
		/// <returns>
		/// The event applied.
		/// </returns>
		/// <param name='eventType'>
		/// Event type.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		public bool IsEventApplied(AdminEvent.Type eventType, params object[] value){
			// value holds what each type needs: a Key for BATTLE_BUFF, PVE_REWARD_PROB,
			// BATTLEITEM_COST and AP_COST; an int ID for the hero, equipment, EXP and piece types;
			// an ID then a category for REINFORCE_COST; nothing for the rest. A missing or
			// mistyped argument throws on the cast.
			switch(eventType)
			{
				case AdminEvent.Type.BATTLE_BUFF:
				{
					if(GetBattleBuffEvent().Count <= 0){
						return false;
					}
					
					// GetBattleBuffEvent rebuilds the table and stageTypeList before
					// EventApplyChecker reads them.
					foreach(var kvp in GetBattleBuffEvent()){
						if(EventApplyChecker(kvp.Key, (BaseData.PvEDungeon.Key)value[0])){
							return true;
						}
					}
				}return false;
				case AdminEvent.Type.CHAR_REINFORCE_PROB:
				{
					if(GetCharReinforceProbEvent().Count <= 0){
						return false;
					}
					
					foreach(var kvp in GetCharReinforceProbEvent()){
						// An entry for -1 applies to every ID.
						if((kvp.Key == -1 || kvp.Key == (int)value[0])){
							return true;
						}
					}
				}return false;
				case AdminEvent.Type.EQUIP_REINFORCE_PROB:
				{
					if(GetEquipReinforceProbEvent().Count <= 0){
						return false;
					}
					
					foreach(var kvp in GetEquipReinforceProbEvent()){
						if((kvp.Key == -1 || kvp.Key == (int)value[0])){
							return true;
						}
					}
				}return false;
				case AdminEvent.Type.PVE_REWARD_PROB:
				{
					if(GetDungeonRewardProbEvent().Count <= 0){
						return false;
					}
					
					// GetDungeonRewardProbEvent refills stageTypeList with reward rows before each
					// check.
					foreach(var kvp in GetDungeonRewardProbEvent()){
						if(EventApplyChecker(kvp.Key, (BaseData.PvEDungeon.Key)value[0])){
							return true;
						}
					}
				}return false;
				case AdminEvent.Type.CHAR_REINFORCE_EXP:
				{
					if(GetCharReinforceEXPEvent().Count <= 0){
						return false;
					}
					
					foreach(var kvp in GetCharReinforceEXPEvent()){
						if((kvp.Key == -1 || kvp.Key == (int)value[0])){
							return true;
						}
					}
				}return false;
				case AdminEvent.Type.REINFORCE_COST:
				{
					if(GetReinforceCostEvent().Count <= 0){
						return false;
					}
					
					foreach(var kvp in GetReinforceCostEvent()){
						// Needs an entry for the ID or for -1 that also holds the requested
						// category.
						if(kvp.Key == -1 || kvp.Key == (int)value[0]){
							foreach(var kvp2 in kvp.Value){
								if(kvp2.Key == (int)value[1]){
									return true;
								}
							}
						}
					}
				}return false;
				case AdminEvent.Type.BATTLEITEM_COST:
				{
					if(GetBattleItemCostEvent().Count <= 0){
						return false;
					}
					
					foreach(var kvp in GetBattleItemCostEvent()){
						if(EventApplyChecker(kvp.Key, (BaseData.PvEDungeon.Key)value[0])){
							return true;
						}
					}
				}break;
				case AdminEvent.Type.SHOPITEM_PRICE:
				{
					// Any shop price row counts, whatever item it names.
					if(GetShopItemPriceEvent().Count <= 0){
						return false;
					}
					
					return true;
				}
				case AdminEvent.Type.PVP_HNP:
				{
					// The summed honor points must be positive; a total of zero or below counts as
					// no event.
					if(GetPvPHonorPointEvent() <= 0){
						return false;
					}
					
					return true;
				}
				case AdminEvent.Type.CHAR_PIECE_PROB:
				{
					if(GetPieceOfHeroProbEvent().Count <= 0){
						return false;
					}
					
					foreach(var kvp in GetPieceOfHeroProbEvent()){
						if((kvp.Key == -1 || kvp.Key == (int)value[0])){
							return true;
						}
					}
				}return false;
				case AdminEvent.Type.AP_COST:
				{
					if(GetAPCostEvent().Count <= 0){
						return false;
					}
					
					foreach(var kvp in GetAPCostEvent()){
						if(EventApplyChecker(kvp.Key, (BaseData.PvEDungeon.Key)value[0])){
							return true;
						}
					}
				}return false;
                case AdminEvent.Type.SHOP_CHAR_TICKET_PROB:
                {
                    // True when some entry's probabilities contain no -1. Entries have eight slots
                    // and unfilled ones are 0, so a short entry fails only on an explicit -1.
                    Dictionary<int, int[]> result = GetShopCharProbEvent();
                    if (result.Count == 0)
                        return false;
                    foreach (KeyValuePair<int,int[]> item in result)
                    {
                        bool bWork = true;
                        for (int i = 0; i <item.Value.Length; i++)
			            {
			                 if(item.Value[i] == -1)
                             {
                                bWork = false;
                                break;
                             }   
			            }
                        if (bWork)
                            return true;
                    }
                }return false;
				
				// These types never count as applied; types without a case, such as DAILY_BONUS,
				// reach the final false.
				case AdminEvent.Type.USERLV_UP:
				case AdminEvent.Type.FIRST_PURCHASE_AD:
					return false;
                case AdminEvent.Type.PACKAGE_ITEM_AD:
                    return false;
            }
			return false;
		}

		/// <summary>
		/// Gets the char reinforce prob event.
		/// 
		/// get probality for reinforce
		/// </summary>
		/// <returns>
		/// The char reinforce prob event.
		/// </returns>
		public Dictionary<int, int> GetCharReinforceProbEvent(){
			// Keyed by Hero, -1 being the every-hero entry; rows for the same hero add up.
			if(charReinforceProbDic == null){
				charReinforceProbDic = new Dictionary<int, int>();
			}
			charReinforceProbDic.Clear();
			
			string key = ((int) Type.CHAR_REINFORCE_PROB).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int charID = subDic["Hero"].DecodeInt();			// 0,   1~19
					int charValue = subDic["Value"].DecodeInt();	// 70%, EXP
					
					if(charReinforceProbDic.ContainsKey(charID)){
						charReinforceProbDic[charID] += charValue;
					}else{
						charReinforceProbDic.Add(charID, charValue);
					}
				}
			}
			return charReinforceProbDic;
		}

		/// <summary>
		/// Gets the char reinforce prob value.
		/// </summary>
		/// <returns>
		/// The char reinforce prob value.
		/// </returns>
		/// <param name='charID'>
		/// Char I.
		/// </param>
		public int GetCharReinforceProbValue(int charID){
			// Adds the every-hero entry to the hero's own: with -1 at 10 and hero 7 at 5, hero 7
			// gets 15 and hero 3 gets 10. No rows gives 0.
			int value = 0;
			
			if(GetCharReinforceProbEvent().Count <= 0){
				return 0;
			}
			
			foreach(KeyValuePair<int, int> kvp in GetCharReinforceProbEvent()){
				if(kvp.Key == -1 || kvp.Key == charID){
					value += kvp.Value;
				}
			}
			
			return value;
		}

		/// <summary>
		/// Gets the equip reinforce prob event.
		/// 
		/// get probality for reinforce
		/// </summary>
		/// <returns>
		/// The equip reinforce prob event.
		/// </returns>
		public Dictionary<int, int> GetEquipReinforceProbEvent(){
			// Same layout as the hero table, keyed by the Item field.
			if(equipReinforceProbDic == null){
				equipReinforceProbDic = new Dictionary<int, int>();
			}
			equipReinforceProbDic.Clear();
			
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			string key = ((int) Type.EQUIP_REINFORCE_PROB).ToString();	// TableType
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int equipID = subDic["Item"].DecodeInt();			// 0,   1~19
					int equipValue = subDic["Value"].DecodeInt();	// 70%, EXP
					
					if(equipReinforceProbDic.ContainsKey(equipID)){
						equipReinforceProbDic[equipID] += equipValue;
					}else{
						equipReinforceProbDic.Add(equipID, equipValue);
					}
				}
			}
			return equipReinforceProbDic;
		}

		/// <summary>
		/// Gets the char reinforce EXP event.
		/// 
		///  get exp for reinforce
		/// </summary>
		/// <returns>
		/// The char reinforce EXP event.
		/// </returns>
		public Dictionary<int, int> GetCharReinforceEXPEvent(){
			// Keyed by Hero; rows for the same hero are added together.
			if(charReinforceEXPDic == null){
				charReinforceEXPDic = new Dictionary<int, int>();
			}
			charReinforceEXPDic.Clear();
			
			string key = ((int) Type.CHAR_REINFORCE_EXP).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int charID = subDic["Hero"].DecodeInt();			// 0,   1~19
					int charValue = subDic["Value"].DecodeInt();	// 70%, EXP
					
					if(charReinforceEXPDic.ContainsKey(charID)){
						charReinforceEXPDic[charID] += charValue;
					}else{
						charReinforceEXPDic.Add(charID, charValue);
					}
				}
			}
			return charReinforceEXPDic;
		}

		/// <summary>
		/// Gets the char reinforce EXP value.
		/// </summary>
		/// <returns>
		/// The char reinforce EXP value.
		/// </returns>
		/// <param name='charID'>
		/// Char I.
		/// </param>
		public int GetCharReinforceEXPValue(int charID){
			// Same sum as GetCharReinforceProbValue, taken over the EXP table.
			int value = 0;
			
			if(GetCharReinforceEXPEvent().Count <= 0){
				return 0;
			}
			
			foreach(KeyValuePair<int, int> kvp in GetCharReinforceEXPEvent()){
				if(kvp.Key == -1 || kvp.Key == charID){
					value += kvp.Value;
				}
			}
			
			return value;
		}

		/// <summary>
		///  get PvP honor point
		/// </summary>
		/// <returns>
		/// The PvP honor point event. honor_point
		/// </returns>
		public int  GetPvPHonorPointEvent(){
			// Reset before summing, so the field never carries a total from an earlier call or
			// response.
			pvPHonorPoint = 0;
			
			string key = ((int) Type.PVP_HNP).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					pvPHonorPoint+=  subDic["Value"].DecodeInt();		// 0,   1~19
				}
			}
			
			return pvPHonorPoint;
		}

		/// <summary>
		///  get reinforce cost admin event
		/// </summary>
		/// <returns>
		/// The reinforce cost event.
		/// </returns>
		public Dictionary<int, Dictionary<int, int>> GetReinforceCostEvent(){
			// Outer key is the Item field (-1 for all), inner key ItemCategory; rows sharing both
			// add up.
			if(reinforceCostDic == null){
				reinforceCostDic = new Dictionary<int, Dictionary<int, int>>();
			}
			reinforceCostDic.Clear();
			
			string key = ((int) Type.REINFORCE_COST).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int itemID = subDic["Item"].DecodeInt();			// 0 or 1
					int itemCategory = subDic["ItemCategory"].DecodeInt();	// 0,   1~19
					int itemValue = subDic["Value"].DecodeInt();	// 70%, EXP
					
					if(reinforceCostDic.ContainsKey(itemID)){
						if(reinforceCostDic[itemID].ContainsKey(itemCategory)){
							reinforceCostDic[itemID][itemCategory] += itemValue;
						}else{
							reinforceCostDic[itemID].Add(itemCategory, itemValue);
						}
					}else{
						reinforceCostDic.Add(itemID, new Dictionary<int, int>());
						reinforceCostDic[itemID].Add(itemCategory, itemValue);
					}
				}
			}
			return reinforceCostDic;
		}

		/// <summary>
		/// Gets the reinforce cost value.
		/// 
		/// get reinforce cost Value
		/// </summary>
		/// <returns>
		/// The reinforce cost value.
		/// </returns>
		/// <param name='ID'>
		/// I.
		/// </param>
		/// <param name='type'>
		/// Type.
		/// </param>
		public int GetReinforceCostValue(int ID, int type){
			// Adds the category value from the ID's entry and the -1 entry: -1 with category 1 at
			// 20 and ID 5 with category 1 at 10 give 30 for (5, 1) and 0 for (5, 0).
			int value = 0;
			
			if(GetReinforceCostEvent().Count <= 0){
				return value;
			}
			
			foreach(KeyValuePair<int, Dictionary<int, int>> kvp in GetReinforceCostEvent()){
				if(kvp.Key == -1 || kvp.Key == ID){
					foreach(KeyValuePair<int, int> kvp2 in kvp.Value){
						if(kvp2.Key == type){
							value += kvp2.Value;
						}
					}
				}
			}
			
			return value;
		}

		/// <summary>
		/// Gets the shop item price event.
		/// 
		///  get shop item price event
		/// </summary>
		/// <returns>
		/// The shop item price event.
		/// </returns>
		public Dictionary<int, int> GetShopItemPriceEvent(){
			// Keyed by ShopItem; percentages for the same item add up.
			if(shopItemPriceDic == null){
				shopItemPriceDic = new Dictionary<int, int>();
			}
			shopItemPriceDic.Clear();
			
			string key = ((int) Type.SHOPITEM_PRICE).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int shopItemID = subDic["ShopItem"].DecodeInt();			// 0,   1~19
					int percent = subDic["Value"].DecodeInt();	// 70%, EXP
					
					if(shopItemPriceDic.ContainsKey(shopItemID)){
						shopItemPriceDic[shopItemID] += percent;
					}else{
						shopItemPriceDic.Add(shopItemID, percent);
					}
				}
			}
			
			return shopItemPriceDic;
		}

		/// <summary>
		/// Gets the user rank up event.
		/// 
		///  get user lv up reward probability
		/// </summary>
		/// <returns>
		/// The user rank up event.
		/// </returns>
		public Dictionary<int, Dictionary<int, int>> GetUserRankUpEvent(){
			// Maps Rank to ItemID and ItemCnt; counts for the same rank and item add up.
			if(userRankUpDic == null){
				userRankUpDic = new Dictionary<int, Dictionary<int, int>>();
			}
			userRankUpDic.Clear();
			
			string key = ((int) Type.USERLV_UP).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int userLv = subDic["Rank"].DecodeInt();			// 0 or 1
					int itemCnt = subDic["ItemCnt"].DecodeInt();	// 0,   1~19
					int itemID = subDic["ItemID"].DecodeInt();	// 70%, EXP
					
					if(userRankUpDic.ContainsKey(userLv)){
						if(userRankUpDic[userLv].ContainsKey(itemID)){
							userRankUpDic[userLv][itemID] += itemCnt;
						}else{
							userRankUpDic[userLv].Add(itemID, itemCnt);
						}
					}else{
						userRankUpDic.Add(userLv, new Dictionary<int, int>());
						userRankUpDic[userLv].Add(itemID, itemCnt);
					}
				}
			}
			
			return userRankUpDic;
		}

		/// <summary>
		///  get piece of hero prob event
		/// </summary>
		/// <returns>
		/// The piece of hero prob event.
		/// </returns>
		public Dictionary<int, int> GetPieceOfHeroProbEvent(){
			// Keyed by Hero, values summed; IsEventApplied treats -1 as every hero.
			if(pieceOfHeroProbDic == null){
				pieceOfHeroProbDic = new Dictionary<int, int>();
			}
			pieceOfHeroProbDic.Clear();
			
			string key = ((int) Type.CHAR_PIECE_PROB).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int charID = subDic["Hero"].DecodeInt();			// 0,   1~19
					int charValue = subDic["Value"].DecodeInt();	// 70%, EXP
					
					if(pieceOfHeroProbDic.ContainsKey(charID)){
						pieceOfHeroProbDic[charID] += charValue;
					}else{
						pieceOfHeroProbDic.Add(charID, charValue);
					}
				}
			}
			return pieceOfHeroProbDic;
		}

		/// <summary>
		///  get AP cost event
		/// </summary>
		/// <returns>
		/// The AP cost event.
		/// </returns>
		public Dictionary<BaseData.PvEDungeon.Key, int> GetAPCostEvent(){
			// Besides the table, rebuilds stageTypeList from AP rows so EventApplyChecker then
			// matches AP entries.
			if(aPCostDic == null){
				aPCostDic = new Dictionary<BaseData.PvEDungeon.Key, int>();
			}
			aPCostDic.Clear();
			
			string key = ((int) Type.AP_COST).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				if(stageTypeList == null){
					stageTypeList = new List<string>();
				}
				stageTypeList.Clear();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					BaseData.PvEDungeon.Key stageKey = new BaseData.PvEDungeon.Key();
					int stageType = subDic["StageType"].DecodeInt();			// a_0, h_1, 1~3 dif_t
					int apCost = subDic["Value"].DecodeInt();	// a_0, h_1, 1~3 dif_t
					
					string[] stageAct = subDic["Stage"].DecodeStr().Split('_');
					stageKey.ActID = System.Convert.ToInt32(stageAct[0]);			// ActID, a_0
					stageKey.DungeonID = System.Convert.ToInt32(stageAct[1]);		// dataID, h_0, 1~3
					stageKey.Difficulty = (BaseData.PvEDungeon.EDIFFICULTY)System.Convert.ToInt32(stageAct[2]);			// difficulty_type, a_0, h_1, 11~19 dif_t
					
					#region check and insert to stageTypeList
					if(!stageTypeList.Contains(subDic["Stage"].DecodeStr()+"_"+stageType.ToString())){
						stageTypeList.Add(subDic["Stage"].DecodeStr()+"_"+stageType.ToString());
					}
					#endregion
					// Rows for the same stage add their values.
					if(aPCostDic.ContainsKey(stageKey)){
						aPCostDic[stageKey] += apCost;
					}else{
						aPCostDic.Add(stageKey, apCost);
					}
				}
			}
			
			return aPCostDic;
		}

		/// <summary>
		/// Gets the AP cost value.
		/// </summary>
		/// <returns>
		/// The AP cost value.
		/// </returns>
		/// <param name='key'>
		/// Key.
		/// </param>
		public int GetAPCostValue(BaseData.PvEDungeon.Key key){
			
			// GetAPCostEvent runs first as the loop source, so stageTypeList holds AP entries when
			// EventApplyChecker is called. Values of every applying stage add up; none gives 0.
			int value = 0;
			
			foreach(KeyValuePair<BaseData.PvEDungeon.Key, int> kvp in GetAPCostEvent()){
				if(EventApplyChecker(kvp.Key, key)){
					value += kvp.Value;
				}
			}
			
			return value;
		}

		/// <summary>
		/// Gets the battle item cost event.
		/// 
		/// get battle item cost reduce
		/// </summary>
		/// <returns>
		/// The battle item cost event.
		/// </returns>
		public Dictionary<BaseData.PvEDungeon.Key, Dictionary<int, int>> GetBattleItemCostEvent(){
			// Built like the battle buff table but keyed by BattleItem; the stage string is handed
			// to the Key constructor rather than split here.
			if(battleItemCostDic == null){
				battleItemCostDic = new Dictionary<BaseData.PvEDungeon.Key, Dictionary<int, int>>();
			}
			battleItemCostDic.Clear();
			
			string key = ((int) Type.BATTLEITEM_COST).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				if(stageTypeList == null){
					stageTypeList = new List<string>();
				}
				stageTypeList.Clear();
				
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					int stageType = subDic["StageType"].DecodeInt();			// a_0, h_1, 1~3 dif_t
					
					BaseData.PvEDungeon.Key stageKey = new BaseData.PvEDungeon.Key(subDic["Stage"].DecodeStr());
					int apCost = subDic["Value"].DecodeInt();	// a_0, h_1, 1~3 dif_t
					int battelItemKey = subDic["BattleItem"].DecodeInt();
					
					if(battleItemCostDic.ContainsKey(stageKey)){
						if(battleItemCostDic[stageKey].ContainsKey(battelItemKey)){
							battleItemCostDic[stageKey][battelItemKey] += apCost;
						}else{
							battleItemCostDic[stageKey].Add(battelItemKey, apCost);
						}
					}else{
						battleItemCostDic.Add(stageKey, new Dictionary<int, int>());
						battleItemCostDic[stageKey].Add(battelItemKey, apCost);
					}
					#region check and insert to stageTypeList
					if(!stageTypeList.Contains(subDic["Stage"].DecodeStr()+"_"+stageType.ToString())){
						stageTypeList.Add(subDic["Stage"].DecodeStr()+"_"+stageType.ToString());
					}
					#endregion
				}
			}
			return battleItemCostDic;
		}

		/// <summary>
		///  get battle item cost up value dictionary
		/// </summary>
		/// <returns>
		/// The battle item cost value dic.
		/// </returns>
		/// <param name='key'>
		/// Key.
		/// </param>
		public Dictionary<int, int> GetBattleItemCostValueDic(BaseData.PvEDungeon.Key key){
			Dictionary<int, int> dic = new Dictionary<int, int>();
			
			// The three slots start at 0. Rows whose item key is 0 or below add to allCasesValue,
			// later added to all three; a positive key must be one of the three seeded items,
			// since += needs an existing entry. A key-0 row of 10 plus 5 for one item gives that
			// item 15 and the others 10.
			int allCasesValue = 0;
			dic.Add((int)BaseData.EBattleItem.E_BATTLE_ITEM_BLACK_CAT_RECOVER, 0);
			dic.Add((int)BaseData.EBattleItem.E_BATTLE_ITEM_BLACK_CAT_IMMUNE, 0);
			dic.Add((int)BaseData.EBattleItem.E_BATTLE_ITEM_COUGAR_RECOVER, 0);
			
			foreach(KeyValuePair<BaseData.PvEDungeon.Key, Dictionary<int, int>> kvp in GetBattleItemCostEvent()){
				if(EventApplyChecker(kvp.Key, key)){
					foreach(KeyValuePair<int, int> kvp2 in kvp.Value){
						if(kvp2.Key <= 0){
							allCasesValue += kvp2.Value;
						}else{
							dic[kvp2.Key] += kvp2.Value;
						}
					}
				}
			}
			
			dic[(int)BaseData.EBattleItem.E_BATTLE_ITEM_BLACK_CAT_RECOVER] += allCasesValue;
			dic[(int)BaseData.EBattleItem.E_BATTLE_ITEM_BLACK_CAT_IMMUNE] += allCasesValue;
			dic[(int)BaseData.EBattleItem.E_BATTLE_ITEM_COUGAR_RECOVER] += allCasesValue;
			
			return dic;
		}//get battle item cost up value dictionary

		/// <summary>
		/// Gets the dungeon reward prob event.
		/// 
		/// get Reward  probability
		/// </summary>
		/// <returns>
		/// The dungeon reward prob event.
		/// </returns>
		public Dictionary<BaseData.PvEDungeon.Key, Dictionary<BaseData.PvEDungeon.EREWARD, int>> GetDungeonRewardProbEvent(){
			// Keyed by stage, then reward type; rows sharing both add up. Also rebuilds
			// stageTypeList from reward rows for EventApplyChecker.
			if(dungeonRewardProbDic == null){
				dungeonRewardProbDic = new Dictionary<BaseData.PvEDungeon.Key, Dictionary<BaseData.PvEDungeon.EREWARD, int>>();
			}
			dungeonRewardProbDic.Clear();
			
			string key = ((int) Type.PVE_REWARD_PROB).ToString();	// TableType
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			if(rootDic.ContainsKey(key) == true){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				if(stageTypeList == null){
					stageTypeList = new List<string>();
				}
				stageTypeList.Clear();
				
				BaseData.PvEDungeon.Key stageKey = new BaseData.PvEDungeon.Key();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					string[] stageAct = subDic["Stage"].DecodeStr().Split('_');
					int stageType = subDic["StageType"].DecodeInt();
					
					stageKey.ActID = System.Convert.ToInt32(stageAct[0]);			// ActID, a_0
					stageKey.DungeonID = System.Convert.ToInt32(stageAct[1]);		// dataID, h_0, 1~3
					stageKey.Difficulty = (BaseData.PvEDungeon.EDIFFICULTY)System.Convert.ToInt32(stageAct[2]);
					
					#region check and insert to stageTypeList
					if(!stageTypeList.Contains(subDic["Stage"].DecodeStr()+"_"+stageType.ToString())){
						stageTypeList.Add(subDic["Stage"].DecodeStr()+"_"+stageType.ToString());
					}
					#endregion
					BaseData.PvEDungeon.EREWARD rewardType = (BaseData.PvEDungeon.EREWARD)subDic["Reward"].DecodeInt();	// a_0, h_1, 1~3 dif_t
					int rewardValue = subDic["Value"].DecodeInt();	// a_0, h_1, 1~3 dif_t
					
					if(dungeonRewardProbDic.ContainsKey(stageKey)){
						if(dungeonRewardProbDic[stageKey].ContainsKey(rewardType)){
							dungeonRewardProbDic[stageKey][rewardType]+=rewardValue;
						}else{
							dungeonRewardProbDic[stageKey].Add(rewardType, rewardValue);
						}
					}else{
						dungeonRewardProbDic.Add(stageKey, new Dictionary<BaseData.PvEDungeon.EREWARD, int>());
						dungeonRewardProbDic[stageKey].Add(rewardType, rewardValue);
					}
				}
			}
			
			return dungeonRewardProbDic;
		}

		/// <summary>
		/// Gets the event attendance event.
		/// </summary>
		/// <returns>
		/// The event attendance event.
		/// </returns>
		public Dictionary<int, AdminEvent.Reward> GetEventAttendanceEvent(){
			// Maps Day to its reward; a second row for the same day throws ArgumentException from
			// Add.
			Dictionary<int, AdminEvent.Reward> dic = new Dictionary<int, AdminEvent.Reward>();
			
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			string key = ((int) Type.DAILY_BONUS).ToString();	// TableType
			if(rootDic.ContainsKey(key)){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int itemID = subDic["ItemID"].DecodeInt();
					int day = subDic["Day"].DecodeInt();
					int itemCnt = subDic["ItemCnt"].DecodeInt();
					
					// Logs each row's day, item and count to the Unity console.
					Debug.Log(day+" : "+itemID+ " "+itemCnt);
					
					dic.Add(day, new Reward(itemID, itemCnt));
				}
			}
			return dic;
		}// get attendace dictionary
		
		
		/// <summary>
		/// Gets the normal attendance event.
		/// </summary>
		/// <returns>
		/// The normal attendance event.
		/// </returns>
		public Dictionary<int, AdminEvent.Reward> GetNormalAttendanceEvent() {
			// Same as GetEventAttendanceEvent for the monthly key, without logging.
			Dictionary<int, AdminEvent.Reward> dic = new Dictionary<int, AdminEvent.Reward>();
			
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			string key = ((int) Type.MONTHLY_BONUS).ToString();	// TableType
			if(rootDic.ContainsKey(key)){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				for(int i = 0; i < subArr.Length; i++){
					Dictionary<string, HTTPResponse> subDic = subArr[i].DecodeDic();
					
					int itemID = subDic["ItemID"].DecodeInt();
					int day = subDic["Day"].DecodeInt();
					int itemCnt = subDic["ItemCnt"].DecodeInt();
					
					dic.Add(day, new Reward(itemID, itemCnt));
				}
			}
			return dic;
		}// get attendace dictionary
		
		/// <summary>
		/// Determines whether this instance is allow first purchase ad the specified view.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is allow first purchase ad the specified view; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='view'>
		/// View.
		/// </param>
		public bool IsAllowFirstPurchaseAd(ViewNo view) {
			// Only the main and shop views map to a popup location; other views keep -1 and match
			// only rows whose PopupLoc is -1.
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			string key = ((int) Type.FIRST_PURCHASE_AD).ToString();	// TableType
			if(rootDic.ContainsKey(key)){
				int popLoc = -1;
				if(view == ViewNo.kContentsMainView){
					popLoc = (int) PopupController.PopupLocType.MAIN_SCENE;
				}else if(view == ViewNo.kShopView) {
					popLoc = (int) PopupController.PopupLocType.SHOP;
				}
				
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				foreach(HTTPResponse itemRes in subArr){
					// PackageItems maps each ESN to a count that BuyPackageItems raises by one per
					// purchase.
					ulong esn = itemRes.DecodeUInt64("ESN");
					
					if(SelfInfo.Instance.PackageItems.ContainsKey(esn)){
						// A row at the location allows the ad when its ESN has no count yet or a
						// count below 1.
						if(SelfInfo.Instance.PackageItems[esn] < 1 && itemRes.DecodeInt("PopupLoc") == popLoc){
							return true;
						}
					}else if(itemRes.DecodeInt("PopupLoc") == popLoc){
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Determines whether this instance is allow package item ad the specified view.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is allow package item ad the specified view; otherwise, <c>false</c>.
		/// </returns>
		/// <param name='view'>
		/// View.
		/// </param>
		public bool IsAllowPackageItemAd(ViewNo view) {
			// Like IsAllowFirstPurchaseAd, but a bought ESN stays allowed until its count reaches
			// the row's MaxBuy: with MaxBuy 3, counts 0 to 2 allow it.
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			string key = ((int) Type.PACKAGE_ITEM_AD).ToString();	// TableType
			if(rootDic.ContainsKey(key)){
				int popLoc = -1;
				if(view == ViewNo.kContentsMainView){
					popLoc = (int) PopupController.PopupLocType.MAIN_SCENE;
				}else if(view == ViewNo.kShopView) {
					popLoc = (int) PopupController.PopupLocType.SHOP;
				}
				
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				foreach(HTTPResponse itemRes in subArr){
					ulong esn = itemRes.DecodeUInt64("ESN");
					
					if(SelfInfo.Instance.PackageItems.ContainsKey(esn)){
						if(SelfInfo.Instance.PackageItems[esn] < itemRes.DecodeInt("MaxBuy") && itemRes.DecodeInt("PopupLoc") == popLoc){
							return true;
						}
					}else if(itemRes.DecodeInt("PopupLoc") == popLoc){
						return true;
					}
					
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Buys the package items.
		/// </summary>
		/// <param name='shopID'>
		/// Shop I.
		/// </param>
		public void BuyPackageItems(int shopID){
			// Every first-purchase row's ESN gains one, whatever shopID is; an ESN not yet present
			// starts at 1.
			Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
			string key = ((int) Type.FIRST_PURCHASE_AD).ToString();	// TableType
			if(rootDic.ContainsKey(key)){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				foreach(HTTPResponse itemRes in subArr){
					ulong esn = itemRes.DecodeUInt64("ESN");
					
					if(SelfInfo.Instance.PackageItems.ContainsKey(esn)){
						SelfInfo.Instance.PackageItems[esn]++;
					}else{
						SelfInfo.Instance.PackageItems[esn] = 1;
					}
				}
			}
			
			// Only the first package row whose BaseID equals shopID is counted; the break ends the
			// loop there.
			key = ((int) Type.PACKAGE_ITEM_AD).ToString();	// TableType
			if(rootDic.ContainsKey(key)){
				HTTPResponse[] subArr = rootDic[key].DecodeArr();
				foreach(HTTPResponse itemRes in subArr){
					ulong esn = itemRes.DecodeUInt64("ESN");
					int baseID = itemRes.DecodeInt("BaseID");
					
					if(shopID == baseID){
						if(SelfInfo.Instance.PackageItems.ContainsKey(esn)){
							SelfInfo.Instance.PackageItems[esn]++;
						}else{
							SelfInfo.Instance.PackageItems[esn] = 1;
						}
						break;
					}
					
				}
			}
		}
        /// <summary>
        /// Get Char Prob event
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, int[]> GetShopCharProbEvent()
        {
            // A new dictionary on each call, not a cached table. A row with more than eight
            // probabilities throws IndexOutOfRangeException, missing ones stay 0, and a repeated
            // ID throws on Add.
            Dictionary<int, int[]> dic = new Dictionary<int, int[]>();
            string key = ((int)Type.SHOP_CHAR_TICKET_PROB).ToString();	// TableType
            Dictionary<string, HTTPResponse> rootDic = GetResDataDic();
            if (rootDic.ContainsKey(key))
            {
                HTTPResponse[] subArr = rootDic[key].DecodeArr();
                for (int i = 0; i < subArr.Length; i++)
                {
                    int ID = subArr[i].DecodeInt("ID");
                    HTTPResponse[] probs = subArr[i].DecodeArr("Probs");

                    int[] values = new int[8];
                    for (int j = 0; j < probs.Length; j++)
                    {
                        values[j] = probs[j].DecodeInt();
                    }

                    dic.Add(ID, values);
                }
            }
            return dic;
        }
	}
}
