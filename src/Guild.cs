/*
 * Keeps the local player's guild state in memory and rebuilds it from decoded server responses.
 * Guild holds the player's own guild (GuildInfo), the player's own membership (MyInfo), the other
 * members and the applicants, each keyed by USN. It also holds recommended guilds, the last search
 * hit and a visited guild's details. OnResponse or CreatedGuild fill the core state, and the
 * Set/Update/Accept/Delete methods then patch the dictionaries as later responses arrive. Init
 * drops the guild and the roster so HasGuild reads false again; the lookup results are left
 * untouched.
 */
#region using

using System;
using System.Collections.Generic;

#endregion

namespace MELNERIO
{
    public class Guild
    {
        #region 상수

        public const int MAX_INTRO_LENGTH = 50;
        public const int MIN_GREETING_LENGTH = 1;
        public const int MAX_GREETING_LENGTH = 40;
        public const int CREATE_DIA_PRICE = 1000;
        public const int MAX_MEMBER = 60;
        public const int MAX_HELPER = 5;

        #endregion //상수

        /// <summary>
        /// The dictionaries are created once here and only cleared later, never replaced.
        /// SearchedGuild and VisitGuildInfo start as key 0 with empty objects, so reading them
        /// before any search or visit gives defaults rather than failing.
        /// </summary>
        public Guild()
        {
            ApplicantDic = new Dictionary<ulong, Applicant>();
            MemberDic = new Dictionary<ulong, Member>();
            RecommendedGuildDic = new Dictionary<ulong, OtherGuild>();
            SearchedGuild = 
                new KeyValuePair<ulong, OtherGuild>(0UL, new OtherGuild());
            VisitGuildInfo = 
                new KeyValuePair<ulong, VisitGuild>(0UL, new VisitGuild());
            Init();
        }

        /// <summary>
        /// Nulling Info and MyMemberInfo is what makes HasGuild false. RecommendedGuildDic,
        /// SearchedGuild and VisitGuildInfo are not reset here.
        /// </summary>
        public void Init()
        {
            Info = null;
            MyMemberInfo = null;
            ApplicantDic.Clear();
            MemberDic.Clear();
        }

        #region 상태 Property

        public bool HasGuild
        {
            // Both parts are required: OnResponse assigns MyMemberInfo before Info, and either can
            // be null after Init.
            get { return Info != null && MyMemberInfo != null; }
        }

        public bool IsManager
        {
            // Any status other than NORMAL counts, so both LEADER and HELPER read as managers.
            get { return HasGuild && MyMemberInfo.Status != EMEMBER_STATUS.NORMAL; }
        }

        /// <summary>
        ///     길드원 수
        /// </summary>
        public int MemberCount
        {
            // MemberDic holds the other members, while the local player is tracked in
            // MyMemberInfo, so one is added. For example, 3 entries in MemberDic give a count of
            // 4.
            get
            {
                return MemberDic.Count + 1;
            }
        }

        public int HelperCount
        {
            // Counts HELPER entries in MemberDic only, so the local player is never included here,
            // even when MyMemberInfo.Status is HELPER.
            get
            {
                var helpers = new List<Member>(MemberDic.Values)
                    .FindAll(finder => finder.Status == EMEMBER_STATUS.HELPER);
                return helpers.Count;
            }
        }

        #endregion //상태 Property

        #region 생성 메서드

        /// <summary>
        /// Reuses existing Info and MyMemberInfo objects if present, so references held elsewhere
        /// stay valid. MyInfo.CreatedGuild makes the local player LEADER, and a new guild starts as
        /// not entered in guild battle, with score 0.
        /// </summary>
        public void CreatedGuild(HTTPResponse guildRes)
        {
            if (Info == null)
            {
                Info = new GuildInfo();
            }
            Info.CreatedGuild(guildRes);

            if (MyMemberInfo == null)
            {
                MyMemberInfo = new MyInfo();
            }
            MyMemberInfo.CreatedGuild();

            IsGuildBattleNotEntry = true;
            GuildBattleScore = 0;
        }

        #endregion //생성 메서드

        #region Property

        /// <summary>
        /// Info and MyMemberInfo are null whenever no guild is loaded. Check HasGuild before
        /// reading them.
        /// </summary>
        public GuildInfo Info { get; private set; }
        public MyInfo MyMemberInfo { get; private set; }
        public Dictionary<ulong, Applicant> ApplicantDic { get; private set; }
        public Dictionary<ulong, Member> MemberDic { get; private set; }
        public Dictionary<ulong, OtherGuild> RecommendedGuildDic { get; private set; }
        /// <summary>
        /// Stays false after a search that returned nothing. SearchedGuild then keeps whatever it
        /// held before.
        /// </summary>
        public bool SearchOK { get; private set; }
        public KeyValuePair<ulong, OtherGuild> SearchedGuild { get; private set; }
        public KeyValuePair<ulong, VisitGuild> VisitGuildInfo { get; private set; }
        /// <summary>
        /// True means no guild-battle entry. It is set true on creation and recomputed by
        /// SetGuildBattleScore.
        /// </summary>
        public bool IsGuildBattleNotEntry { get; private set; }
        public int GuildBattleScore { get; private set; }

        #endregion //Property

        /// <summary>
        /// The new leader's entry is promoted only if that USN is in MemberDic. The local player's
        /// status is set unconditionally, so MyMemberInfo must not be null here.
        /// </summary>
        public void Transfer(ulong leaderUsn, EMEMBER_STATUS myStatus)
        {
            if (MemberDic.ContainsKey(leaderUsn))
            {
                MemberDic[leaderUsn].Status = EMEMBER_STATUS.LEADER;
            }
            MyMemberInfo.Status = myStatus;
        }

        /// <summary>
        /// An unknown USN is ignored. A false flag sets NORMAL, whatever status the member had
        /// before.
        /// </summary>
        public void ChangeHelper(ulong usn, bool helper)
        {
            if (MemberDic.ContainsKey(usn))
            {
                MemberDic[usn].Status = helper ? EMEMBER_STATUS.HELPER : EMEMBER_STATUS.NORMAL;
            }
        }

        public Member GetMember(ulong usn)
        {
            if (MemberDic.ContainsKey(usn))
            {
                return MemberDic[usn];
            }

            return null;
        }

        public Applicant GetApplicant(ulong usn)
        {
            if (ApplicantDic.ContainsKey(usn))
            {
                return ApplicantDic[usn];
            }

            return null;
        }

        /// <summary>
        /// Moves an applicant into the roster. Nick and level come from the stored Applicant;
        /// status and login time come from the response. An unknown USN leaves everything
        /// unchanged. If the USN is already a member, the existing entry is kept, but the applicant
        /// is still removed.
        /// </summary>
        public void AcceptRequest(HTTPResponse res)
        {
            var usn = res.DecodeUInt64("USN");
            Applicant applicant = GetApplicant(usn);
            if (applicant == null)
            {
                return;
            }
            var member = new Member();
            // LoginTime goes through DateTime.Parse inside Member.AcceptRequest, so the response
            // must carry a parseable time string.
            member.AcceptRequest(applicant.Nick, applicant.Level, (EMEMBER_STATUS)res.DecodeInt("Status"), res.DecodeStr("LoginTime"));

            if (!MemberDic.ContainsKey(usn))
            {
                MemberDic.Add(usn, member);
            }
            DeleteApplicant(usn);
        }

        public void DeleteApplicant(ulong usn)
        {
            if (ApplicantDic.ContainsKey(usn))
            {
                ApplicantDic.Remove(usn);
            }
        }

        public void DeleteMember(ulong usn)
        {
            if (MemberDic.ContainsKey(usn))
            {
                MemberDic.Remove(usn);
            }
        }

        #region 서버 응답 데이터 처리

        /// <summary>
        /// Replaces Info and gives the player a fresh MyInfo with default fields: null greeting,
        /// default time and status LEADER (0). MemberDic is not touched.
        /// </summary>
        public void OnGuildResponse(HTTPResponse res)
        {
            Info = new GuildInfo();
            Info.OnResponse(res);
            MyMemberInfo = new MyInfo();
        }

        /// <summary>
        /// The array decoded via keys is expected to hold the player's own member record at index
        /// 0, the guild record at index 1 and an optional member list at index 2. If either of the
        /// first two is missing or empty, the method returns before changing any state.
        /// </summary>
        public void OnResponse(HTTPResponse res, bool login = true, params object[] keys)
        {
            var arr = res.DecodeArr(keys);
            if (arr.Length < 2 || arr[0].IsEmpty() || arr[1].IsEmpty())
            {
                return;
            }

            MyMemberInfo = new MyInfo();
            // The login flow reads greeting, attendance and status from the record. A fresh join
            // keeps only the status and uses the default greeting and attendance.
            if (login)
            {
                MyMemberInfo.OnResponse(arr[0]);
            }
            else
            {
                MyMemberInfo.Joined(arr[0]);
            }
            // The player's own record also carries the guild-battle fields.
            SetGuildBattleScore(arr[0]);

            Info = new GuildInfo();
            Info.OnResponse(arr[1]);

            if (arr.Length >= 3 && !arr[2].IsEmpty())
            {
                // Dictionary.Add throws when a USN is already present. This loop therefore expects
                // MemberDic to contain none of the listed USNs, as after Init.
                var memberList = arr[2].DecodeArr();
                for (var i = 0; i < memberList.Length; i++)
                {
                    var member = new Member();
                    member.LoginResponse(memberList[i]);
                    MemberDic.Add(memberList[i].DecodeUInt64("USN"), member);
                }
            }

            // GuildInfo.OnResponse does not decode a leader name. It is filled here: from the
            // local nick when the player leads, otherwise from the first LEADER found among the
            // members. If none is found, the name keeps its empty default.
            if (MyMemberInfo.Status == EMEMBER_STATUS.LEADER)
            {
                Info.LeaderName = SelfInfo.Instance.UserInfo.Nick;
            }
            else
            {
                var memberList = new List<Member>(MemberDic.Values);
                var leaderIdx = memberList.FindIndex(finder => finder.Status == EMEMBER_STATUS.LEADER);
                if (leaderIdx != -1)
                {
                    Info.LeaderName = memberList[leaderIdx].Nick;
                }
            }
        }

        /// <summary>
        /// Merges applicants without clearing first. A USN that is already an applicant or already
        /// a member is skipped, so accepted players are not shown again as applicants.
        /// </summary>
        public void SetApplicantData(HTTPResponse res)
        {
            var applicantArr = res.DecodeArr();
            for (var i = 0; i < applicantArr.Length; i++)
            {
                var applicant = new Applicant();
                applicant.InitData(applicantArr[i]);

                var usn = applicantArr[i].DecodeUInt64("USN");
                if (!ApplicantDic.ContainsKey(usn) && !MemberDic.ContainsKey(usn))
                {
                    ApplicantDic.Add(usn, applicant);
                }
            }
        }


        /// <summary>
        /// Returns without change on a null or null-data response. Otherwise the score is always
        /// stored.
        /// </summary>
        public void SetGuildBattleScore(HTTPResponse res)
        {
            if (res == null)
            {
                return;
            }

            if (res.IsDataNull())
            {
                return;
            }

            var rank = res.DecodeInt("Rank");
            var score = res.DecodeInt("Score");
            var percent = res.DecodeInt("percent");

            GuildBattleScore = score;

            IsGuildBattleNotEntry = false;
            // The combination rank 0, score 0 and percent 100 is read as not entered. For example,
            // rank 0, score 0, percent 40 still counts as entered.
            if (rank == 0
                && score == 0
                && percent == 100)
            {
                IsGuildBattleNotEntry = true;
            }
        }

        /// <summary>
        /// Clearing first replaces the whole recommendation list. Entries are keyed by the decoded
        /// SSN, and Add throws on a repeated SSN within one response.
        /// </summary>
        public void SetRecommendGuild(HTTPResponse res)
        {
            RecommendedGuildDic.Clear();

            var recommendedArr = res.DecodeArr();
            for (var i = 0; i < recommendedArr.Length; i++)
            {
                var recommendedGuild = new OtherGuild();
                recommendedGuild.OnResponse(recommendedArr[i]);
                RecommendedGuildDic.Add(recommendedArr[i].DecodeUInt64("SSN"), recommendedGuild);
            }
        }

        /// <summary>
        /// Only the first result is used. With no results, a popup is shown and SearchOK goes
        /// false.
        /// </summary>
        public void SetSearchGuildResult(HTTPResponse res)
        {
            var searchGuild = res.DecodeArr();
            if (searchGuild.Length == 0)
            {
                SearchOK = false;
                MessagePopup.OK(
                    DGWMsg.CANNOT_SEARCH_GUILD, 
                    "확인", null, "OnOKClicked", null);
                return;
            }

            SearchOK = true;
            var tmp = new OtherGuild();
            tmp.OnResponse(searchGuild[0]);
            SearchedGuild =
                new KeyValuePair<ulong, OtherGuild>(
                    searchGuild[0].DecodeUInt64("GSN"), tmp);
        }

        /// <summary>
        /// The whole response is passed on, because VisitGuild.OnResponse decodes the array itself.
        /// The key is the GSN of the first entry.
        /// </summary>
        public void SetVisitGuildData(HTTPResponse res)
        {
            var gInfoArr = res.DecodeArr();
            if (gInfoArr.Length == 0)
            {
                MessagePopup.OK(
                    DGWMsg.CANNOT_SEARCH_GUILD, 
                    "확인", null, "OnOKClicked", null);
                return;
            }

            var visitGuild = new VisitGuild();
            visitGuild.OnResponse(res);
            VisitGuildInfo =
                new KeyValuePair<ulong, VisitGuild>(
                    gInfoArr[0].DecodeUInt64("GSN"), visitGuild);
        }

        /// <summary>
        /// Existing members get UpdateResponse, which leaves Nick and AttendanceScore as they were.
        /// Unknown USNs are added through LoginResponse. Members missing from the response are
        /// neither updated nor removed.
        /// </summary>
        public void UpdateMemberResponse(HTTPResponse res)
        {
            var memberArr = res.DecodeArr();
            for (var i = 0; i < memberArr.Length; i++)
            {
                var usn = memberArr[i].DecodeUInt64("USN");
                if (MemberDic.ContainsKey(usn))
                {
                    MemberDic[usn].UpdateResponse(memberArr[i]);
                }
                else
                {
                    var member = new Member();
                    member.LoginResponse(memberArr[i]);
                    MemberDic.Add(usn, member);
                }
            }
        }

        #endregion //데이터 처리

        #region 길드 기본 정보

        /// <summary>
        /// LeaderName is not read from the server by OnResponse. Callers set it afterwards.
        /// </summary>
        public class GuildInfo
        {
            public string Intro;
            public bool AutoJoin;
            public string LeaderName;

            public GuildInfo()
            {
                GSN = 0UL;
                Name = string.Empty;
                Intro = string.Empty;
                // Defaults to true, and CreatedGuild sets true again. Only OnResponse reads the
                // server value.
                AutoJoin = true;
                LeaderName = string.Empty;
            }

            /// <summary>
            /// Virtual so that VisitGuild can read the same fields from a nested array instead.
            /// </summary>
            public virtual void OnResponse(HTTPResponse res)
            {
                GSN = res.DecodeUInt64("GSN");
                Name = res.DecodeStr("Name");
                Intro = res.DecodeStr("Intro");
                AutoJoin = res.DecodeBool("AutoJoin");
            }

            public void CreatedGuild(HTTPResponse res)
            {
                GSN = res.DecodeUInt64("GSN");
                Name = res.DecodeStr("Name");
                Intro = res.DecodeStr("Intro");
                LeaderName = SelfInfo.Instance.UserInfo.Nick;
                AutoJoin = true;
            }

            #region Property

            public ulong GSN { get; private set; }

            public string Name { get; protected set; }

            #endregion //Property
        }

        #endregion //길드 기본 정보

        #region 나의 길드 정보

        /// <summary>
        /// The local player's own membership, kept apart from MemberDic.
        /// </summary>
        public class MyInfo
        {
            public DateTime AttendanceTime;
            public EMEMBER_STATUS Status;
            private string greeting;

            public void CreatedGuild()
            {
                Greeting = string.Empty;
                // A time one day before the server's now serves as the "no attendance yet" value
                // here and in the other fallbacks in this file.
                AttendanceTime = ServerTime.Now.AddDays(-1);
                Status = EMEMBER_STATUS.LEADER;
            }

            public void Joined(HTTPResponse res)
            {
                Greeting = string.Empty;
                AttendanceTime = ServerTime.Now.AddDays(-1);
                Status = (EMEMBER_STATUS)res.DecodeInt("Status");
            }

            public void OnResponse(HTTPResponse res)
            {
                Greeting = res.DecodeStr("Greeting");
                var time = res.DecodeStr("AttendanceTime");
                AttendanceTime = 
                    string.IsNullOrEmpty(time) 
                    ? ServerTime.Now.AddDays(-1) 
                    : DateTime.Parse(time).ToUniversalTime();

                Status = (EMEMBER_STATUS)res.DecodeInt("Status");
            }
            #region Property

            public string Greeting
            {
                get
                {
                    return greeting;
                }

                // A greeting made only of spaces is turned into underscores of the same length, so
                // "   " becomes "___". Null, empty and mixed text are stored unchanged. Member and
                // VisitGuild.Member repeat this rule.
                set
                {
                    greeting = value;

                    if (!string.IsNullOrEmpty(greeting))
                    {
                        var vanilla = new char[greeting.Length];
                        for (var i = 0; i < vanilla.Length; i++)
                        {
                            vanilla[i] = ' ';
                        }

                        if (greeting == new string(vanilla))
                        {
                            greeting = greeting.Replace(' ', '_');
                        }
                    }
                }
            }

            #endregion //Property
        }

        #endregion

        #region 길드원 정보

        /// <summary>
        /// Server status integers are cast straight to these values: 0 is LEADER, 1 is HELPER and 2
        /// is NORMAL.
        /// </summary>
        public enum EMEMBER_STATUS
        {
            LEADER = 0,
            HELPER,
            NORMAL
        }

        public class MemberBase
        {
            #region Property

            public string Nick { get; protected set; }

            public int Level { get; protected set; }

            #endregion Property
        }

        public class Applicant : MemberBase
        {
            #region Property

            public string GuildName { get; private set; }

            #endregion //Property

            public void InitData(HTTPResponse res)
            {
                Nick = res.DecodeStr("Nick");
                Level = res.DecodeInt("LV");
                // GuildName is read from the MercenaryName field.
                GuildName = res.DecodeStr("MercenaryName");
            }
        }

        public class Member : MemberBase
        {
            public EMEMBER_STATUS Status;
            private string greeting;

            /// <summary>
            /// The only path that sets Nick and AttendanceScore. It then delegates the rest to
            /// UpdateResponse, so a new member gets both sets of fields.
            /// </summary>
            public void LoginResponse(HTTPResponse res)
            {
                Nick = res.DecodeStr("Nick");
                AttendanceScore = res.DecodeInt("AttendanceScore");
                UpdateResponse(res);
            }

            public void UpdateResponse(HTTPResponse res)
            {
                Level = res.DecodeInt("Lv");
                // Unlike AttendanceTime, LoginTime has no empty-string fallback, so the field must
                // parse.
                LoginTime = DateTime.Parse(res.DecodeStr("LoginTime")).ToUniversalTime();

                Greeting = res.DecodeStr("Greeting");
                var time = res.DecodeStr("AttendanceTime");
                AttendanceTime = 
                    string.IsNullOrEmpty(time) 
                    ? ServerTime.Now.AddDays(-1) 
                    : DateTime.Parse(time).ToUniversalTime();

                Status = (EMEMBER_STATUS)res.DecodeInt("Status");
            }

            /// <summary>
            /// Builds a member from local applicant data. Greeting and attendance get the same
            /// defaults as a fresh join.
            /// </summary>
            public void AcceptRequest(string nick, int level, EMEMBER_STATUS status, string loginTime)
            {
                Nick = nick;
                Level = level;
                LoginTime = DateTime.Parse(loginTime).ToUniversalTime();
                Greeting = string.Empty;
                AttendanceTime = ServerTime.Now.AddDays(-1);
                Status = status;
            }

            #region Property

            public DateTime LoginTime { get; private set; }

            public string Greeting
            {
                get
                {
                    return greeting;
                }
                set
                {
                    greeting = value;

                    if (!string.IsNullOrEmpty(greeting))
                    {
                        var vanilla = new char[greeting.Length];
                        for (var i = 0; i < vanilla.Length; i++)
                        {
                            vanilla[i] = ' ';
                        }

                        if (greeting == new string(vanilla))
                        {
                            greeting = greeting.Replace(' ', '_');
                        }
                    }
                }
            }

            public DateTime AttendanceTime { get; private set; }

            public int AttendanceScore { get; private set; }

            #endregion //Property
        }

        #endregion //길드원 정보

        #region 길드 정보

        /// <summary>
        /// A lightweight summary used for recommendations and search results, keyed by its caller.
        /// </summary>
        public class OtherGuild
        {
            public OtherGuild()
            {
                Name = string.Empty;
                // GenDate defaults to the current server time until a response overwrites it.
                GenDate = ServerTime.Now;
                AutoJoin = false;
                MemberCount = 0;
            }

            #region Property

            public string Name { get; private set; }

            public DateTime GenDate { get; private set; }

            public bool AutoJoin { get; private set; }

            public int MemberCount { get; private set; }

            #endregion //Property

            public void OnResponse(HTTPResponse res)
            {
                Name = res.DecodeStr("Name");
                GenDate = DateTime.Parse(res.DecodeStr("GenDate")).ToUniversalTime();
                AutoJoin = res.DecodeBool("AutoJoin");
                MemberCount = res.DecodeInt("MemberCnt");
            }    
        }

        /// <summary>
        /// A read-only view of another guild. It inherits GuildInfo's text fields and keeps its own
        /// roster, using the nested Member type below.
        /// </summary>
        public class VisitGuild : GuildInfo
        {

            public VisitGuild()
            {
                MemberDic = new Dictionary<ulong, Member>();
            }

            /// <summary>
            /// Expects the guild record at index 0 and an optional member list at index 1. GSN is
            /// not decoded here; SetVisitGuildData keys the result by GSN instead.
            /// </summary>
            public override void OnResponse(HTTPResponse res)
            {
                var arr = res.DecodeArr();

                Name = arr[0].DecodeStr("Name");
                Intro = arr[0].DecodeStr("Intro");
                AutoJoin = arr[0].DecodeBool("AutoJoin");

                if (arr.Length >= 2 && !arr[1].IsEmpty())
                {
                    var memberList = arr[1].DecodeArr();
                    for (var i = 0; i < memberList.Length; i++)
                    {
                        var member = new Member();
                        member.OnResponse(memberList[i]);
                        // Add throws on a repeated USN. Calling this twice on the same instance
                        // would hit the entries left by the first call.
                        MemberDic.Add(memberList[i].DecodeUInt64("USN"), member);
                    }
                }

                // The leader name comes from the first LEADER in the visited roster. If there is
                // none, the name stays empty.
                var members = new List<Member>(MemberDic.Values);
                var leaderIdx = members.FindIndex(finder => finder.Status == EMEMBER_STATUS.LEADER);
                if (leaderIdx != -1)
                {
                    LeaderName = members[leaderIdx].Nick;
                }
            }
            #region Property

            public Dictionary<ulong, Member> MemberDic { get; private set; }

            #endregion //Property

            /// <summary>
            /// A separate, narrower member type that hides Guild.Member inside VisitGuild. Its
            /// setters are private, so only OnResponse fills it.
            /// </summary>
            public class Member
            {
                private string greeting;
                public Member()
                {
                    
                }

                #region Property

                public string Nick { get; private set; }

                public int Level { get; private set; }

                public string Greeting
                {
                    get
                    {
                        return greeting;
                    }
                    private set
                    {
                        greeting = value;

                        if (!string.IsNullOrEmpty(greeting))
                        {
                            var vanilla = new char[greeting.Length];
                            for (var i = 0; i < vanilla.Length; i++)
                            {
                                vanilla[i] = ' ';
                            }

                            if (greeting == new string(vanilla))
                            {
                                greeting = greeting.Replace(' ', '_');
                            }
                        }
                    }
                }

                public EMEMBER_STATUS Status { get; private set; }

                #endregion //Property

                public void OnResponse(HTTPResponse res)
                {
                    Nick = res.DecodeStr("Nick");
                    Level = res.DecodeInt("Lv");

                    // The greeting is shown only if attendance happened on the current server
                    // date. An empty time or any earlier day gives null. For example, an
                    // attendance time from yesterday yields a null greeting even if the response
                    // has text.
                    var time = res.DecodeStr("AttendanceTime");
                    if (string.IsNullOrEmpty(time))
                    {
                        Greeting = null;
                    }
                    else
                    {
                        var attTime = DateTime.Parse(time).ToUniversalTime();
                        Greeting = 
                            attTime.Date == ServerTime.Now.Date ? res.DecodeStr("Greeting") : null;
                    }

                    Status = (EMEMBER_STATUS)res.DecodeInt("Status");
                }
            }
        }

        #endregion //길드 정보
    }
}
