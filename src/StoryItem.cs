/*
 * Parses a line-based story script into a StoryItem and later plays it back.
 * CreateStoryBasedOnScript feeds each usable line to ParseRoot, ParsePrecondition or
 * ParseStoryTelling according to a static parse state. These build StoryCondition checks and
 * StoryTelling blocks whose StoryAction steps, including SpeechBuilder dialogue groups, keep
 * script order. At run time the StoryManager parent asks CheckActivePrecondition and
 * IsThereAvailableStory about an event entry, then runs OnEventEntry, which steps through the
 * matching block's actions frame by frame. The story's status is stored in player prefs under a
 * key derived from its name, and actions can change the level used to pick blocks.
 */
using System;
using System.Xml.Serialization;
using static MELNERIO.BaseData;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// Story와 관련된 모든 정보를 들고 있는 항목
	/// </summary>
	public class StoryItem
	{
		/// <summary>
		/// Story가 처리될 우선순위 
		/// </summary>
		public int priority;

		/// <summary>
		/// 现在选择了difficulty
		/// </summary>
		int currentLevel;
		/// <summary>
		/// Hosts every coroutine this item starts (OnEventEntry and WaitForSec), so Initialize must
		/// set it before any playback.
		/// </summary>
		public StoryManager parent;

		/// <summary>
		/// 用于scenario解析
		/// </summary>
		static StoryItem currentStoryItem;
		/// <summary>
		/// Block being built between DoStoryTellingWhen and EndStoryTelling; it is static because
		/// the parse helpers are static.
		/// </summary>
		static StoryTelling currentStoryTelling;
		/// <summary>
		/// Set between StartSpeechSequence and EndSpeechSequence; while true, ParseStoryTelling
		/// sends lines to the current SpeechBuilder instead of making plain actions.
		/// </summary>
		static bool isSpeechReading;
		/// <summary>
		/// Dialogue group collecting SetSpeechInfo and Speech lines until EndSpeechSequence adds it
		/// to the current block as one action.
		/// </summary>
		static SpeechBuilder currentSpeechBuilder;

		/// <summary>
		/// 存储Story的名字
		/// </summary>
		string storyName = "None";

		/// <summary>
		/// Precondition lines in script order; ConditionAvailable needs every one to pass.
		/// </summary>
		StoryItem.StoryCondition condition =  new StoryItem.StoryCondition();
		/// <summary>
		/// Blocks are matched by entry and level at run time; several blocks may share the same
		/// pair.
		/// </summary>
		List<StoryTelling> storyTellingList = new List<StoryTelling>();

		enum ParseSequence
		{
			Invalid = 0,
			ReadingRoot,
			ReadingPreCondition,
			ReadingStoryTellingSequence,				
		}

		/// <summary>
		/// Each parse starts at root level; the StartPrecondition/EndPrecondition and
		/// DoStoryTellingWhen/EndStoryTelling lines move the state in and out.
		/// </summary>
		static ParseSequence currentParseSequence = ParseSequence.ReadingRoot;

		public StoryItem()
		{
		}

		/// <summary>
		/// Reads and writes the key that Util.StringFormat builds from "Story_", the story name and
		/// "_Status", so items with the same name share one status. A missing key reads as
		/// NotStarted, and a stored int is cast back as is.
		/// </summary>
		public Status CurrStat
		{
			get
			{
				if(DGWPlayerPrefs.HasKey(Util.StringFormat("Story_",storyName,"_Status")))
				{
					int token = DGWPlayerPrefs.GetInt(Util.StringFormat("Story_",storyName,"_Status"), 0);
					return (Status)token;
				}
				else
				{
					return Status.NotStarted;
				}
			}
			set
			{
				DGWPlayerPrefs.SetInt(Util.StringFormat("Story_",storyName,"_Status"), (int)value);
			}
		}

		public string StoryName
		{
			get{return storyName;}
		}

		/// <summary>
		/// The persisted int follows this order: Invalid 0, NotStarted 1, Active 2, Ended 3.
		/// </summary>
		public enum Status
		{
			Invalid = 0,
			NotStarted,
			Active,
			Ended,
		}

		#region ACCESS functions

		/// <summary>
		/// Level returns to 1 here, so blocks marked Level=1 are picked until a SetLevel action
		/// changes it.
		/// </summary>
		public void Initialize(StoryManager temParent)
		{
			parent = temParent;
			currentLevel = 1;
		}

		/// <summary>
		/// 현재 이벤트 엔트리가 Precondition과 일치하는지 확인한다
		/// </summary>
		/// <returns><c>true</c>, if active precondition was checked, <c>false</c> otherwise.</returns>
		public bool CheckActivePrecondition(StoryManager.EventEntry entryValue)
		{
			return condition.ConditionAvailable(entryValue);
		}

		/// <summary>
		/// 해당되는 이벤트 엔트리와 현재의 레벨 상태로 GetItem을 하고 존재하면 true, 없으면 false를 리턴한다
		/// </summary>
		/// <returns><c>true</c>, if there is available story was ised, <c>false</c> otherwise.</returns>
		public bool IsThereAvailableStory(StoryManager.EventEntry entry)
		{
			StoryTelling storyItem = null;
			// The loop never stops early, so when several blocks share entry and level the last
			// one added wins. OnEventEntry uses the same rule, so both methods agree on which
			// block runs.
			for(int i=0; i < storyTellingList.Count; ++i)
			{
				StoryTelling temp = storyTellingList[i];
				if(temp == null) continue;
				if(temp.entry == entry && temp.level == currentLevel)
				{
					storyItem = temp;
				}
			}

			if(storyItem == null)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// 해당되는 item을 검색하여 그 action sequence를 실행하는 IEnumerator
		/// </summary>
		/// <param name="entry">Entry.</param>
		public IEnumerator OnEventEntry(StoryManager.EventEntry entry)
		{
			// Precondition: IsThereAvailableStory returned true for this entry, because the
			// started block is the one found here.
			StoryTelling storyItem = null;
			for(int i=0; i < storyTellingList.Count; ++i)
			{
				StoryTelling temp = storyTellingList[i];
				if(temp == null) continue;
				if(temp.entry == entry && temp.level == currentLevel)
				{
					storyItem = temp;
				}
			}


			// process the job
			yield return parent.StartCoroutine(storyItem.PerformActionSequence());
		}
		#endregion


		#region MODIFIER

		public void AddStoryTelling(StoryTelling item)
		{
			// The back-reference lets actions reach this item (FinishStory, SetLevel) and through
			// it the StoryManager.
			item.parent = this;
			storyTellingList.Add(item);
		}

		#endregion

		#region PARSING FUNC
		/// <summary>
		/// Lines are split on '\n'. Util.GetFuncAndParamFromString cuts each line into a function
		/// name and optional parameter text, which becomes a key/value map split on ',' and '='.
		/// Only currentStoryItem and the parse state are reset here.
		/// </summary>
		public static StoryItem CreateStoryBasedOnScript(string scriptText)
		{
			currentStoryItem = new StoryItem();
			currentParseSequence = ParseSequence.ReadingRoot;

			string[] strs = scriptText.Split('\n');
			foreach(string item in strs)
			{
				// Every tab is removed, inside values too, and Trim also drops the '\r' that
				// Windows line endings leave after the '\n' split.
				string tempItem = item.Replace("\t", string.Empty).Trim();
				if(tempItem.Length <= 0) continue;
				if(tempItem.Length >= 2 && tempItem[0] == '/' && tempItem[1] == '/') continue;

				List<string> funcParam = Util.GetFuncAndParamFromString(tempItem);
				string func = null;
				string param = null;
				// Any other result count leaves func and param null, and the line still reaches
				// the current parser with a null name.
				if(funcParam.Count == 1)
				{
					func = funcParam[0];
				}
				else if(funcParam.Count == 2)
				{
					func = funcParam[0];
					param = funcParam[1];
				}

				Dictionary<string, string> paramMap = null;
				// An empty map lets the parsers call ContainsKey without null checks.
				if(param != null)
				{
					paramMap = Util.MakeParamAsKeyAndValueForm(param, ',', '=');
				}
				else
				{
					paramMap = new Dictionary<string, string>();
				}


				switch(currentParseSequence)
				{
				case ParseSequence.ReadingRoot:
					ParseRoot(func, paramMap);					
					break;
				case ParseSequence.ReadingPreCondition:
					ParsePrecondition(func, paramMap);
					break;
				case ParseSequence.ReadingStoryTellingSequence:
					ParseStoryTelling(func, paramMap);
					break;
				}
			}
			return currentStoryItem;
		}

		/// <summary>
		/// Unknown root functions are ignored. DoStoryTellingWhen needs EntryEvent to name an
		/// EventEntry member and Level to be an integer. A missing key throws KeyNotFoundException,
		/// and a bad name throws from Enum.Parse.
		/// </summary>
		static void ParseRoot(string function, Dictionary<string, string> param)
		{
			switch(function)
			{
			case "StartPrecondition":
				currentParseSequence = ParseSequence.ReadingPreCondition;
				break;
			case "DoStoryTellingWhen":
				currentStoryTelling = new StoryTelling();
				currentStoryTelling.entry = (StoryManager.EventEntry)Enum.Parse(typeof(StoryManager.EventEntry), param["EntryEvent"]);
				currentStoryTelling.level = Convert.ToInt32(param["Level"]);
				currentParseSequence = ParseSequence.ReadingStoryTellingSequence;
				break;
			case "StoryName":
				currentStoryItem.storyName = param["Name"];
				break;
			case "Priority":
				currentStoryItem.priority = Convert.ToInt32(param["Priority"]);
				break;
			}
		}

		/// <summary>
		/// Every line other than EndPrecondition becomes a condition, even names that
		/// CheckCondition does not know; those evaluate to false.
		/// </summary>
		static void ParsePrecondition(string function, Dictionary<string, string> param)
		{
			switch(function)
			{
			case "EndPrecondition":
				currentParseSequence = ParseSequence.ReadingRoot;
				break;
			default:
				currentStoryItem.condition.AddCondition(function, param);
				break;
			}
		}


		static void ParseStoryTelling(string function, Dictionary<string, string> param)
		{
			if(isSpeechReading)
			{
				switch(function)
				{
				// Direction Left gives true and Right gives false; a missing or other value keeps
				// true. Size defaults to 1.0. Flip changes only on exactly "true" or "false". Name
				// must be an integer text id for _Lang.Str, and Texture is required.
				case "SetSpeechInfo":
					bool direction = true;
					if(param.ContainsKey("Direction"))
					{
						switch(param["Direction"])
						{
						case "Left":
							direction = true;
							break;
						case "Right":
							direction = false;
							break;
						}
					}
					float size = 1.0f;
					if(param.ContainsKey("Size"))
					{
						size = (float)Convert.ToDouble(param["Size"]);
					}

					bool shouldFlip = false;
					if(param.ContainsKey("Flip"))
					{
						switch(param["Flip"])
						{
						case "true":
							shouldFlip = true;
							break;
						case "false" :
							shouldFlip = false;
							break;
						}
					}

					currentSpeechBuilder.SetSpeechInfo(_Lang.Str(Convert.ToInt32(param["Name"])), param["Texture"], direction, size, shouldFlip);
					break;
				// Rebuilds the parameter text by joining entries as key=value with commas, with no
				// comma after the last one, then reads the result as an integer text id. For
				// example, a map with the single key "57" and a null value yields "57", which
				// becomes text id 57.
				case "Speech":
					int count = 0;
					int countMax = param.Count;
					StringBuilder combinedText = new StringBuilder();
					foreach(KeyValuePair<string, string> kvp in param)
					{
						if(count < countMax -1)
						{
							if(kvp.Key != null)
								combinedText.Append(kvp.Key);
							if(kvp.Value != null)
								combinedText.Append("=" + kvp.Value+",");
						}
						else if(count == countMax -1)
						{
							if(kvp.Key != null)
								combinedText.Append(kvp.Key);
							if(kvp.Value != null)
								combinedText.Append("=" + kvp.Value);
						}

						count++;
					}

					currentSpeechBuilder.Speech(_Lang.Str(Convert.ToInt32(combinedText.ToString())));
					break;
				// The finished builder joins the block as a single action, placed after any plain
				// actions parsed before it.
				case "EndSpeechSequence":
					currentStoryTelling.AddStoryAction(currentSpeechBuilder);
					currentSpeechBuilder = null;
					isSpeechReading = false;
					break;
				}
			}
			else
			{
				switch(function)
				{
				// Optional; without it storyType keeps its default, Serial (0).
				case "StoryType":
					if(param.ContainsKey("Type"))
					{
						currentStoryTelling.storyType = (StoryTelling.ScriptType)Enum.Parse(typeof(StoryTelling.ScriptType), param["Type"]);
					}
					break;
				case "StartSpeechSequence":
					currentSpeechBuilder = new SpeechBuilder();
					isSpeechReading = true;
					break;
				// The block joins the item only here, and parsing returns to root level.
				case "EndStoryTelling":
					currentStoryItem.AddStoryTelling(currentStoryTelling);
					currentStoryTelling = null;
					currentParseSequence = ParseSequence.ReadingRoot;
					break;
				// Any other line becomes a generic action whose name PerformAction resolves at run
				// time.
				default:
					StoryAction tempAction = new StoryAction();
					tempAction.SetFuncAndParam(function, param);					
					currentStoryTelling.AddStoryAction(tempAction);					
					break;
				}
			}
		}

		#endregion



		#region CLASS DEFINITON
		public class StoryTelling : System.Object
		{
			public enum ScriptType
			{
				Serial = 0,
				Parallel = 1,
				Ignore = 2,
			}

			public StoryItem parent;
			public StoryManager.EventEntry entry; // entryevent
			public int level;
			public ScriptType storyType;
			public List<StoryAction> storyActionList = new List<StoryAction>();


			/// <summary>
			/// 依次执行action
			/// </summary>
			/// <returns>The action sequence.</returns>
			public IEnumerator PerformActionSequence()
			{
				// Each pass of the loop yields one frame. A NotStarted step is started, a
				// Processing step is waited on, and an Ended step advances the index. An action
				// that ends at once still takes two frames: the start frame, then the frame that
				// sees Ended.
				int currentIndex = 0;
				StoryAction currAction = null;
				while(currentIndex < storyActionList.Count)
				{
					if(currAction == null)
					{	
						currAction =  storyActionList[currentIndex];
					}

					// A step stays Processing until something sets it to Ended: PerformAction
					// itself, WaitForSecond, or the SpeechPanel callback.
					switch(currAction.currStat)
					{
					case StoryAction.Status.NotStarted:
						currAction.PerformAction();
						break;
					case StoryAction.Status.Processing:
						break;
					case StoryAction.Status.Ended:
						currAction = null;
						currentIndex++;
						break;
					}

					yield return null;
				}
			}

			public void AddStoryAction(StoryAction item)
			{
				item.parent = this;
				storyActionList.Add(item);
			}
		}

		/// <summary>
		/// 这是个storyaction，story的基本执行单位。
		/// 写在Script里的一行就是这个
		/// </summary>
		public class StoryAction
		{
			public enum Status
			{
				NotStarted,
				Processing,
				Ended,
			}

			public StoryTelling parent;
			public Status currStat;
			protected string func;
			protected Dictionary<string, string> param;

			public StoryAction()
			{

			}

			/// <summary>
			/// Resetting the status to NotStarted makes the action run again the next time its
			/// block plays.
			/// </summary>
			public void SetFuncAndParam(string funcValue, Dictionary<string, string> paramValue, System.Action endDelegateValue = null)
			{
				this.func = funcValue;
				this.param = paramValue;
				currStat = Status.NotStarted;
			}

			/// <summary>
			/// Status becomes Processing first. Most cases set Ended at once, while WaitForSec ends
			/// later. parent.parent reaches the owning StoryItem.
			/// </summary>
			public virtual void PerformAction()
			{
				currStat = Status.Processing;

				switch(func)
				{
				case "FinishStory":
					parent.parent.CurrStat = StoryItem.Status.Ended;					
					currStat = Status.Ended;
					break;
				case "CancelStory":
					StoryManager.CancelCurrentStory();
					currStat = Status.Ended;
					break;
				case "DontRunEntryDelegate":
					StoryManager.DontRunEntryDelegate();
					currStat = Status.Ended;
					break;
				case "SetLevel":
					if(param.ContainsKey("Level"))
					{
						// Changes which blocks later event entries pick. Without a Level key the
						// step still ends.
						parent.parent.currentLevel = Convert.ToInt32(param["Level"]);
					}					
					currStat = Status.Ended;
					break;
				case "RunFriendCallTutorial":	
					PanelBattle.initialGameMode =  PanelBattle.GameMode.FriendHelpingTeaching;
					SceneChanger.ChangeScene(SceneList.Battle, ViewNo.kNone);
					currStat = Status.Ended;
					break;
				case "EnableTacticsUI":	
					currStat = Status.Ended;
					break;
				case "WaitForSec":
					// StoryAction is not a MonoBehaviour, so the wait runs on the StoryManager.
					// TimeVal is read as a double and narrowed to float.
					parent.parent.parent.StartCoroutine(WaitForSecond((float)Convert.ToDouble(param["TimeVal"])));
					break;
				case "ChangeScene":
					ViewNo viewNoVal;
					// Scene is upper-cased and parsed without regard to case into a ViewNo, and
					// that view is opened.
					viewNoVal = (ViewNo)Enum.Parse(typeof(ViewNo), param["Scene"].ToUpper(), true);
					Debug.Log("ChangingScene!=" + viewNoVal.ToString());
					ContentsViewBase.GetView(viewNoVal).OpenView();
					currStat = Status.Ended;
					break;
				case "EventBlockerOn":
					StoryManager.SetEventBlocker(true);
					currStat = Status.Ended;
					break;
				case "EventBlockerOff":
					StoryManager.SetEventBlocker(false);
					currStat = Status.Ended;
					break;
				case "HideBackgroundChar":
					GameObject obj = null;
					// Acts only in the cubic room view. There it finds the CubicEnergyLobby object
					// and hides its NPC; if the object is missing, the step ends without hiding
					// anything.
					ViewNo viewNo = ContentsViewBase.CurrentView.ViewNo;
					if(ViewNo.kCubicRoomView != viewNo)
					{
						
					}
					else
					{
						obj = GameObject.Find("CubicEnergyLobby");
						if(null == obj)
						{
							currStat = Status.Ended;
							return;
						}

						var panelCubicRoom = obj.GetComponent<PanelCubicRoom>();
						panelCubicRoom.SetNPCVisual(false);
					}
					
					currStat = Status.Ended;
					break;
				case "ShowBackgroundChar" :
					currStat = Status.Ended;
					break;
				case "DisableNextDungeonBtn":
					PanelBattle.Instance.disableNextDungeonBtn = true;
					currStat = Status.Ended;
					break;
				case "EraseFiveDungeonVictoryData":
					DGWGameRule_FriendVisual.shouldShowFriendHelpingScene = false;
					currStat = Status.Ended;
					break;
				}
			}

			IEnumerator WaitForSecond(float timeValue)
			{
				yield return new WaitForSeconds(timeValue);
				currStat = Status.Ended;
			}
		}

		/// <summary>
		/// 包含说话的信息
		/// </summary>
		public class SpeechBuilder : StoryAction
		{
			/// <summary>
			/// Parallel lists with one entry per Speech call; index i in every list describes
			/// spoken line i.
			/// </summary>
			List<string> nameList = new List<string>();
			List<string> textureList = new List<string>();
			List<bool> directionList = new List<bool>();
			List<float> sizeList = new List<float>();
			List<string> speechList = new List<string>();

			string currentName = string.Empty;
			string currentTexture = string.Empty;
			bool currentDirection = true;
			float currentSize = 1.0f;
			bool shouldFlip = false;
			List<bool> shouldFlipList = new List<bool>();

			public SpeechBuilder() : base()
			{

			}

			/// <summary>
			/// These speaker settings apply to every following Speech call until the next
			/// SetSpeechInfo.
			/// </summary>
			public void SetSpeechInfo(string name, string texture, bool isLeft, float size, bool shouldFlipValue)
			{
				currentName = name;
				currentTexture = texture;
				currentDirection = isLeft;
				currentSize = size;
				shouldFlip = shouldFlipValue;
			}

			public void Speech(string speechValue)
			{
				nameList.Add(currentName);
				textureList.Add(currentTexture);
				directionList.Add(currentDirection);
				sizeList.Add(currentSize);
				speechList.Add(speechValue);
				shouldFlipList.Add(shouldFlip);
			}

			/// <summary>
			/// The action stays Processing until SpeechPanel calls SpeechEnded, which lets
			/// PerformActionSequence move on.
			/// </summary>
			public override void PerformAction()
			{
				currStat = Status.Processing;
				SpeechPanel.Instance.SetSpeech(
					SpeechPanel.Type.Normal,
					speechList.ToArray(),
					SpeechEnded,
					textureList.ToArray(),
					nameList.ToArray(),
					directionList.ToArray(),					
					sizeList.ToArray(),
					shouldFlipList.ToArray());
			}

			void SpeechEnded()
			{
				currStat = Status.Ended;
			}
		}

		public class StoryCondition : System.Object
		{
			List<string> funcList = new List<string>();
			/// <summary>
			/// Kept parallel to funcList; AddCondition appends to both so each index pairs a name
			/// with its parameters.
			/// </summary>
			List<Dictionary<string, string> > paramDicList = new List<Dictionary<string, string>>();

			public StoryCondition()
			{
			}

			/// <summary>
			/// Logical AND of all conditions, stopping at the first failure; an empty list returns
			/// true.
			/// </summary>
			public bool ConditionAvailable(StoryManager.EventEntry currentEntry)
			{
				for(int i=0; i < funcList.Count; ++i)
				{
					if(CheckCondition(currentEntry, funcList[i], paramDicList[i]) == false)
						return false;
				}

				return true;
			}

			public void AddCondition(string func, Dictionary<string, string> param)
			{
				funcList.Add(func);
				paramDicList.Add(param);
			}

			/// <summary>
			/// Unknown names fall through to false. Each case indexes its required keys directly,
			/// so a missing key throws.
			/// </summary>
			static bool CheckCondition(StoryManager.EventEntry currentEntry, string func, Dictionary<string, string> param)
			{
				switch(func)
				{
				case "IsAtEntryEvent":
					return IsAtEntryEvent(currentEntry, param["EntryEvent"]);
				case "DidClearedDungeon":
					return DidClearedDungeon(param["Act"], param["Difficulty"], param["Index"]);
				case "DidNotClearedDungeon":
					return !DidClearedDungeon(param["Act"], param["Difficulty"], param["Index"]);
				case "DidClearedFiveDungeonBefore":
					return DGWGameRule_FriendVisual.shouldShowFriendHelpingScene;
				case "IsAtStage":
					return IsAtStage(param["Act"], param["Difficulty"], param["Index"]);
				}

				return false;
			}

			static bool IsAtEntryEvent(StoryManager.EventEntry currentEntry, string entryEvent)
			{
				// Compares the enum member's name with the script text, case-sensitively.
				if(currentEntry.ToString() == entryEvent)
				{
					return true;
				}

				return false;
			}

			static bool DidClearedDungeon(string act, string difficulty, string index)
			{
				// Act, index and difficulty are parsed as ints, and difficulty is cast to
				// EDIFFICULTY. The dungeon must exist in SelfInfo and have a clear count above
				// zero.
				if(SelfInfo.Instance.HasPvEDungeon(Convert.ToInt32(act), Convert.ToInt32(index), (PvEDungeon.EDIFFICULTY)Convert.ToInt32(difficulty))
					&& SelfInfo.Instance.GetPvEDungeon(Convert.ToInt32(act), Convert.ToInt32(index), (PvEDungeon.EDIFFICULTY)Convert.ToInt32(difficulty)).ClrCnt > 0)
					return true;

				return false;
			}

			static bool IsAtStage(string act, string difficulty, string index)
			{
				// All three parts of the selected dungeon key must match the script values.
				if(SelfInfo.Instance.SelDungeonKey.ActID != Convert.ToInt32(act))
					return false;
				if((int)SelfInfo.Instance.SelDungeonKey.Difficulty != Convert.ToInt32(difficulty))
					return false;
				if(SelfInfo.Instance.SelDungeonKey.DungeonID != Convert.ToInt32(index))
					return false;
				return true;
			}
		}
		#endregion
	}
}
