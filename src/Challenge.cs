/*
 * Holds the player's dungeon challenge progress as read from the server: the Hades floor, the
 * daily dungeon state, the honor dungeon's next key and clear progress for each equipment part.
 * InitData reads the floor from response row 0 and passes the given row index to
 * DailyDungeonResponse, which feeds DailyDungeon.SetData. DailyDungeon resets itself whenever its
 * clear time falls on an earlier calendar day than ServerTime.Now. Its Difficulty falls back to
 * SelfInfo's daily level while no dungeon ID is set. EquipDungeon decides whether a dungeon key is
 * open or cleared by comparing it with the stored next key for the part encoded in the key's act
 * ID.
 */
using System;
using System.Collections.Generic;

namespace MELNERIO
{
  public class Challenge
  {
    public class DailyDungeon
    {
      public int DungeonID = 0;
      private BaseData.PvEDungeon.EDIFFICULTY difficulty;

      /// <summary>
      /// LastClearTime starts at the current server time, so a new instance counts as same-day
      /// until the date changes.
      /// </summary>
      public DailyDungeon()
      {
		    LastClearTime = ServerTime.Now;
	    	TriedDifficulty = new List<BaseData.PvEDungeon.EDIFFICULTY>();
      }

      /// <summary>
      /// Resets and returns false when the last clear time is earlier than now and on a different
      /// date. A time later than now, or one on the same date, keeps the data and returns true.
      /// Date compares calendar days only, so 23:59 followed by 00:01 the next day triggers a
      /// reset.
      /// </summary>
      public bool CompareTime()
      {
        DateTime newTime = ServerTime.Now;

        if (LastClearTime < newTime
            && LastClearTime.Date != newTime.Date)
        {
            Initialize();
            return false;
        }

        return true;
      }

      public void Initialize()
      {
        SetFirst();

        TriedDifficulty.Clear();
      }

      public void SetFirst()
      {
        DungeonID = 0;
        // The Difficulty setter turns NONE into EASY, so the stored field becomes EASY; reads
        // still go to SelfInfo while DungeonID is 0.
        Difficulty = BaseData.PvEDungeon.EDIFFICULTY.NONE;
        LastClearTime = ServerTime.Now;
      }

      public void SetData(int dungeonID, int difficulty, string lastClearTime, string triedDifficulty)
      {
        // With no clear time from the server there is no daily progress, so everything is reset.
        if (string.IsNullOrEmpty(lastClearTime))
        {
          Initialize();
          return;
        }

        DateTime oldTime = DateTime.Parse(lastClearTime).ToUniversalTime();

        // Compares the previously stored date with the incoming one before overwriting it; a
        // different date resets SelfInfo's daily dungeon level to NONE.
        if (LastClearTime.Date != oldTime.Date)
        {
          SelfInfo.Instance.SetDailyDungeonLevel(BaseData.PvEDungeon.EDIFFICULTY.NONE);
        }

        LastClearTime = DateTime.Parse(lastClearTime).ToUniversalTime();
        
        // Server values are applied only if the incoming time is still today; otherwise
        // CompareTime has already reset the state.
        if (CompareTime())
        {
					SetTriedDifficulty(triedDifficulty);

					DungeonID = dungeonID;
					Difficulty = (BaseData.PvEDungeon.EDIFFICULTY)difficulty;
        }
      }

      /// <summary>
      /// A non-empty input does not clear the list: existing entries are kept and new values are
      /// appended.
      /// </summary>
      public void SetTriedDifficulty(string triedDifficulty)
      {
        if (string.IsNullOrEmpty(triedDifficulty))
        {
          TriedDifficulty.Clear();
          return;
        }

        // Takes '|'-separated numbers; for example, "1|1|x" adds difficulty 1 once. Duplicates,
        // values not strictly between NONE and NUM, and tokens that fail to convert are skipped.
        string[] triedDifficultyArray = triedDifficulty.Split('|');
        for (int i = 0; i < triedDifficultyArray.Length; i++)
        {
          try
          {
            int difficulty = Convert.ToInt32(triedDifficultyArray[i]);
            BaseData.PvEDungeon.EDIFFICULTY ediffculty 
                                = (BaseData.PvEDungeon.EDIFFICULTY)difficulty;

            if (TriedDifficulty.IndexOf(ediffculty) == -1
                && ediffculty > BaseData.PvEDungeon.EDIFFICULTY.NONE
                && ediffculty < BaseData.PvEDungeon.EDIFFICULTY.NUM)
            {
                TriedDifficulty.Add(ediffculty);
            }
          }
          catch (OverflowException) { }
          catch (FormatException) { }
        }
      }

      public BaseData.PvEDungeon.Key DungeonKey
      {
        get
        {
          // The act ID encodes the weekday as 200 plus DayOfWeek, so Sunday gives 200 and Saturday
          // 206.
          return new BaseData.PvEDungeon.Key(200 + (int)ServerTime.Now.DayOfWeek, DungeonID, Difficulty);
        }
      }

      public BaseData.PvEDungeon.EDIFFICULTY Difficulty
      {
        get
        {
          // Without a dungeon ID the difficulty comes from SelfInfo instead of the stored field.
          if (DungeonID <= 0)
          {
            return SelfInfo.Instance.GetDailyDungeonLevel();
          }
          return difficulty;
        }
        set
        {
          // Any value not strictly between NONE and NUM is stored as EASY.
          if(value > BaseData.PvEDungeon.EDIFFICULTY.NONE
              && value < BaseData.PvEDungeon.EDIFFICULTY.NUM)
          {
            difficulty = value;
          }
          else
          {
              difficulty = BaseData.PvEDungeon.EDIFFICULTY.EASY;
          }
        }
      }
      public DateTime LastClearTime { get; private set; }
      public List<BaseData.PvEDungeon.EDIFFICULTY> TriedDifficulty { get; private set; }

    }

    /// <summary>
    /// Read from row 0 of the init response under HadesDungeonID.
    /// </summary>
    public int NowHadesFloor = 0;

    public Challenge()
    {
      DailyDungeonInfo = new DailyDungeon();
      HonorDungeonInfo = new HonorDungeon();
      EquipDungeonInfo = new EquipDungeon();
    }

    public DailyDungeon DailyDungeonInfo { get; private set; }
    public void InitData(HTTPResponse res, int resIdx)
    {
      NowHadesFloor = res.DecodeInt(0, "HadesDungeonID");

      DailyDungeonResponse(res, resIdx);
    }

    public void DailyDungeonResponse(HTTPResponse res, int resIdx)
    {
      if (res.IsEmpty(resIdx))
      {
        DailyDungeonInfo.SetData(0, 0, string.Empty, string.Empty);
      }
      else
      {
        DailyDungeonInfo.SetData(
            res.DecodeInt(resIdx, "NextDungeonID"),
            res.DecodeInt(resIdx, "Difficulty"),
            res.DecodeStr(resIdx, "LastUpdateTime"),
            res.DecodeStr(resIdx, "TriedDiff"));
      }
    }

    public class HonorDungeon
    {
      private BaseData.PvEDungeon.Key _honorDungeonNextKey;
      private bool _noMoreNextDungeon = false;


      public BaseData.PvEDungeon.Key HonorDungeonNextKey
      {
          get { return _honorDungeonNextKey; }
      }

      public void SetNextDungeon(int actId, int dungeonId, int difficulty)
      {
        BaseData.PvEDungeon.Key nextKey = new BaseData.PvEDungeon.Key(actId, dungeonId, (BaseData.PvEDungeon.EDIFFICULTY)difficulty);

        // A next key equal to the currently selected dungeon key, by the Key == operator, marks
        // that there is no further dungeon.
        if (nextKey == SelfInfo.Instance.SelDungeonKey)
        {
          _noMoreNextDungeon = true;
        }
        else
        {
          _noMoreNextDungeon = false;
        }

        _honorDungeonNextKey = nextKey;
      }

      public bool NoMoreNextDungeon
      {
        get { return _noMoreNextDungeon; }
      }
    }

    public HonorDungeon HonorDungeonInfo { get; private set; }

    public class EquipDungeon
    {
      /// <summary>
      /// Both dictionaries are keyed by part; reading a part that was never set throws
      /// KeyNotFoundException.
      /// </summary>
      private Dictionary<Item.EPART, bool> _lastClearList = new Dictionary<Item.EPART, bool>();
      private Dictionary<Item.EPART, BaseData.PvEDungeon.Key> _equipDungeonNextKeyList = new Dictionary<Item.EPART, BaseData.PvEDungeon.Key>();

      public bool LastClear(Item.EPART part)
      {
        return _lastClearList[part];
      }

      /// <summary>
      /// The int overloads cast to Item.EPART and behave like the enum versions.
      /// </summary>
      public bool LastClear(int part)
      {
        return _lastClearList[(Item.EPART)part];
      }

      public void SetLastClear(Item.EPART part, bool isClear)
      {
        _lastClearList[part] = isClear;
      }

      public void SetLastClear(int part, bool isClear)
      {
        _lastClearList[(Item.EPART)part] = isClear;
      }

      public BaseData.PvEDungeon.Key EquipDungeonNextKey(Item.EPART part)
      {
          return _equipDungeonNextKeyList[part];
      }

      public BaseData.PvEDungeon.Key EquipDungeonNextKey(int part)
      {
          return _equipDungeonNextKeyList[(Item.EPART)part];
      }
      
      public void SetEquipDungeonNextKey(Item.EPART part, BaseData.PvEDungeon.Key nextKey)
      {
        _equipDungeonNextKeyList[part] = nextKey;
      }

      public void SetEquipDungeonNextKey(int part, BaseData.PvEDungeon.Key nextKey)
      {
          _equipDungeonNextKeyList[(Item.EPART)part] = nextKey;
      }

      public bool IsClear(BaseData.PvEDungeon.Key key)
      {
          // The part comes from the key as act ID minus 500; for example, act 502 gives part 2.
          Item.EPART part = (Item.EPART)(key.ActID - 500);

          bool isClear = false;

          // Once the part's last dungeon is cleared, every key counts as clear. Otherwise a key is
          // clear if its difficulty is lower than the next key's, or equal with a lower dungeon
          // ID. Example: with a next key at difficulty d and dungeon 3, dungeon 2 at d is clear
          // and dungeon 3 is not.
          if (_lastClearList[part] == false)
          {
            if (key.Difficulty == _equipDungeonNextKeyList[part].Difficulty)
            {
              if (key.DungeonID < _equipDungeonNextKeyList[part].DungeonID)
              {
                  isClear = true;
              }
            }
            if (key.Difficulty < _equipDungeonNextKeyList[part].Difficulty)
            {
                isClear = true;
            }
          }
          else
          {
              isClear = true;
          }

          return isClear;
      }

      public bool IsOpen(BaseData.PvEDungeon.Key key)
      {
          Item.EPART part = (Item.EPART)(key.ActID - 500);

          bool isOpen = false;

          if (_lastClearList[part] == false)
          {
              if (key.Difficulty == _equipDungeonNextKeyList[part].Difficulty)
              {
                  // Uses <= where IsClear uses <, so the next dungeon itself is open but not yet
                  // cleared.
                  if (key.DungeonID <= _equipDungeonNextKeyList[part].DungeonID)
                  {
                      isOpen = true;
                  }
              }
              if (key.Difficulty < _equipDungeonNextKeyList[part].Difficulty)
              {
                  isOpen = true;
              }
          }
          else
          {
              isOpen = true;
          }
          
          return isOpen;
      }
    }

    public EquipDungeon EquipDungeonInfo { get; private set; }
  }
}
