/*
 * Keeps the player's achievement progress keyed by achievement ID, each entry holding accumulated
 * points and a level. InitData builds the table from a server response and derives each level from
 * the goal thresholds in BaseData, reporting one reached goal to the social service when logged
 * in. The UpdatePoint overloads add point deltas from later responses and refresh the open
 * achievement popup for each ID. Reward receipt raises a level by one, and
 * RemoveExpireAchievementNews uses the stored levels to drop completion news for levels already
 * passed.
 */
namespace MELNERIO
{
    /// <summary>
    /// 개별 업적 데이터
    /// </summary>
    public class UserAchievementData
    {
        public UserAchievementData() {}
        public UserAchievementData(ulong point)
        {
            Point = point;
            Lv = 0;
        }
        public ulong Point { get; set; }
        /// <summary>
        /// In InitData this becomes the index of the first goal the points have not reached;
        /// UpdateAchievementRewardReceive raises it by one.
        /// </summary>
        public int Lv { get; set; }
    }

    /// <summary>
    /// 업적리스트 전부 가지고 있음
    /// </summary>
    public class UserAchievementDataList
    {
        /// <summary>
        /// Entries are handed out by reference through GetAchievement and GetAchievements, so
        /// changes made by callers land directly in this table.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, UserAchievementData> achievements;

        public UserAchievementDataList()
        {
            achievements = new System.Collections.Generic.Dictionary<int, UserAchievementData>();
        }

        /// <summary>
        /// 자신보다 낮은 레벨의 업적 소켓 제거.
        /// 서버 통신 이벤트로 받은 소켓이 해당됨.
        /// </summary>
        public void RemoveExpireAchievementNews()
        {
            // Matches are collected first and removed after the loop, so the news collection isn't
            // changed while it is being enumerated.
            System.Collections.Generic.List<PopUpNewsData.SingleNews> removeNewsList = new System.Collections.Generic.List<PopUpNewsData.SingleNews>();

            foreach (System.Collections.Generic.KeyValuePair<string, PopUpNewsData.SingleNews> kvp in MonoSingleton<PopUpNewsData>.Instance.GetNewsList())
            {
                if (kvp.Value.type == PopUpNewsData.Type.AchievementComp)
                {
                    // For completion news, param[0] holds the achievement ID and param[1] the
                    // level it announces.
                    int id = (int)kvp.Value.param[0];
                    int lv = (int)kvp.Value.param[1];

                    // GetAchievement returns null for an ID not in the list, so a news item for an
                    // unknown achievement is left in place.
                    UserAchievementData data = SelfInfo.Instance.Achievements.GetAchievement(id);
                    // The comparison is strict, so news for the current level stays: with data.Lv
                    // 2, news for level 1 is removed and news for level 2 is kept.
                    if (data != null && lv < data.Lv)
                    {
                        removeNewsList.Add(kvp.Value);
                    }
                }
            }
            if (removeNewsList != null)
            {
                foreach (PopUpNewsData.SingleNews item in removeNewsList)
                {
                    int id = (int)item.param[0];
                    int lv = (int)item.param[1];

                    // The key joins ID and level with no separator, so ID 12 at level 3 gives
                    // "ACHIEVEMENT_COMP123".
                    MonoSingleton<PopUpNewsData>.Instance.RemoveNews("ACHIEVEMENT_COMP" + id + lv);
                }
            }
        }

        public void InitData(HTTPResponse res)
        {
            bool isLogin = MonoSingleton<SocialManager>.Instance.isLogin;
            // Reset for each achievement, so at most one social report goes out per ID.
            bool isSended = false;

            HTTPResponse[] resAchievements = res.DecodeArr();

            for (int i = 0; i < resAchievements.Length; i++)
            {
                int id = resAchievements[i].DecodeInt("ID");

                // IDs unknown to BaseData are logged and skipped, so they never enter the table.
                if (!Singleton<BaseData>.Instance.GetAchievementDic().ContainsKey(id))
                {
                    UnityEngine.Debug.LogError("Wrong achievement code is inside account ID=" + id);
                    continue;
                }

                // The indexer replaces any entry already stored under this ID.
                achievements[id] = resAchievements[i].Decode<UserAchievementData>();
                isSended = false;

                for (int goalLv = 0; goalLv < Singleton<BaseData>.Instance.GetAchivementTotalGoalCnt(id); goalLv++)
                {
                    // With goals 10, 50 and 100 and 60 points: 60 meets goals 0 and 1, then 60 <
                    // 100 sets Lv to 2. If the points meet every goal, no break occurs and Lv
                    // keeps its decoded value.
                    if (achievements[id].Point < System.Convert.ToUInt64(Singleton<BaseData>.Instance.GetAchievementGoal(id, goalLv)))
                    {
                        achievements[id].Lv = goalLv;
                        break;
                    }
                    // Only the first goal met, level 0, is reported, because isSended blocks the
                    // later ones.
                    if (isLogin && !isSended)
                    {
                        SendSocialAchievement(id, goalLv);
                        isSended = true;
                    }
                }
            }
        }

        public void UpdatePoint(HTTPResponse res, params object[] keys)
        {
            // Only the array at the last index of the array found under keys is decoded.
            int lastIdx = res.DecodeArrCnt(keys) - 1;            
            int lastID = 0;
            HTTPResponse[] resArr = res.DecodeArr(keys, lastIdx);

            for (int i = 0; i < resArr.Length; i++)
            {
                int id = resArr[i].DecodeInt("ID");

                // lastID starts at 0, so only adjacent repeats are skipped: IDs 5, 5, 7, 5 process
                // 5, 7 and then 5 again.
                if (lastID == id)
                    continue;
                else
                    lastID = id;

                // An existing entry gains the decoded Point as a delta and keeps its level; a new
                // ID takes the decoded point and level as they are.
                if (achievements.ContainsKey(id))
                    achievements[id].Point += resArr[i].DecodeUInt64("Point");
                else
                    achievements[id] = resArr[i].Decode<UserAchievementData>();
                
                // The popup is refreshed only while an instance exists.
                if(PopupAchievement.Instance != null)
                    PopupAchievement.Instance.UpdateTargetItem(id);
            }
        }

        /// <summary>
        /// Same loop as above, but over the array at the given index.
        /// </summary>
        public void UpdatePoint(HTTPResponse res, int index)
        {
            int lastID = 0;
            HTTPResponse[] resArr = res.DecodeArr(index);

            for (int i = 0; i < resArr.Length; i++)
            {
                int id = resArr[i].DecodeInt("ID");

                if (lastID == id)
                    continue;
                else
                    lastID = id;

                if (achievements.ContainsKey(id))
                    achievements[id].Point += resArr[i].DecodeUInt64("Point");
                else
                    achievements[id] = resArr[i].Decode<UserAchievementData>();

                if (PopupAchievement.Instance != null)
                    PopupAchievement.Instance.UpdateTargetItem(id);
            }
        }

        public void UpdatePoint(HTTPResponse res)
        {
            // Decodes only the array at the last index of the response itself.
            int lastIdx = res.DecodeArrCnt() - 1;
            int lastID = 0;
            HTTPResponse[] resArr = res.DecodeArr(lastIdx);

            for (int i = 0; i < resArr.Length; i++)
            {
                int id = resArr[i].DecodeInt("ID");

                if (lastID == id)
                    continue;
                else
                    lastID = id;
                
                if (achievements.ContainsKey(id))
                    achievements[id].Point += resArr[i].DecodeUInt64("Point");
                else
                    achievements[id] = resArr[i].Decode<UserAchievementData>();
                
                if (PopupAchievement.Instance != null)
                    PopupAchievement.Instance.UpdateTargetItem(id);
            }
        }

        /// <summary>
        /// Takes an array that is already decoded and runs the same deduplicating add loop.
        /// </summary>
        public void UpdatePoint(HTTPResponse[] resArr)
        {
            int lastID = 0;
            
            for (int i = 0; i < resArr.Length; i++)
            {
                int id = resArr[i].DecodeInt("ID");

                if (lastID == id)
                    continue;
                else
                    lastID = id;
                
                if (achievements.ContainsKey(id))
                    achievements[id].Point += resArr[i].DecodeUInt64("Point");
                else
                    achievements[id] = resArr[i].Decode<UserAchievementData>();

                if (PopupAchievement.Instance != null)
                    PopupAchievement.Instance.UpdateTargetItem(id);
            }
        }

        public void CheatMissionComplete(HTTPResponse res)
        {
            int id = res.DecodeInt("ID");

            // Unlike UpdatePoint, this overwrites Point with an absolute value instead of adding
            // to it.
            if (achievements.ContainsKey(id))
                achievements[id].Point = res.DecodeUInt64("Point");
            else
                achievements[id] = res.Decode<UserAchievementData>();

            SelfInfo.Instance.UpdateMissionPopup();
        }

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, UserAchievementData> GetAchievements()
        {
            return achievements;
        }

        public UserAchievementData GetAchievement(int id)
        {
            if (achievements.ContainsKey(id))
                return achievements[id];

            return null;
        }

        public void UpdateAchievementRewardReceive(HTTPResponse res)
        {
            int baseId = res.DecodeInt("BaseID");

            // BaseID must already be in the table, because the Dictionary indexer throws
            // KeyNotFoundException otherwise.
            achievements[baseId].Lv++;
        }

        public void SendSocialAchievement(int id, int lv)
        {
            BaseData.Achievement baseSheet = Singleton<BaseData>.Instance.GetAchievement(id);

            string tempString = string.Empty;            
            string[] tempStringArray = new string[0];

            // GooglePlayID holds one entry per goal level; a level past its end returns without
            // sending anything.
            tempStringArray = baseSheet.GooglePlayID;
            
            if (lv >= tempStringArray.Length)
                return;            

            tempString = tempStringArray[lv];            
            tempString = tempString.Trim();            
            UnityEngine.Debug.LogWarning("tempStringArray :" + tempString);
            // An entry that reads "none" after trimming means no social achievement is sent; the
            // comparison is case-sensitive.
            if(string.Compare(tempString, "none") != 0)
                MonoSingleton<SocialManager>.Instance.SendAchievement(tempString);
        }
    }
}
