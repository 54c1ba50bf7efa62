/*
 * Fills one of four panels of a guild member popup: member info, greeting writing, greeting
 * viewing or intro editing, chosen by INIT_TYPE. Initialize activates only the matching panel,
 * keeps usn and the parent object for Usn and ParentObj, and fills labels for MEMBER_INFO and
 * WATCH_GREETING. Greeting data comes from the visited guild when other is true, from the player's
 * own record when usn is 0, and from the player's guild member list otherwise.
 */
using System;
using UnityEngine;

namespace MELNERIO
{
	public class GuildPopup : MonoBehaviour
	{
		private ulong _usn;
		public ulong Usn 
		{
			get { return _usn; }
		}

		private GameObject _parentObj;
		public GameObject ParentObj 
		{
			get { return _parentObj; }
		}

		public void Initialize(INIT_TYPE type, GameObject parentObj, ulong usn, bool other = false)
		{
			_usn = usn;
			_parentObj = parentObj;

			// The panels are found by child name, so renaming them in the prefab breaks these
			// lookups.
			var memberInfo = transform.FindChild("MemberInfo");
			var watchGreeting = transform.FindChild("WatchGreeting");

			memberInfo.gameObject.SetActive(type == INIT_TYPE.MEMBER_INFO);
			transform.FindChild("WriteGreeting").gameObject.SetActive(type == INIT_TYPE.WRITE_GREETING);
			watchGreeting.gameObject.SetActive(type == INIT_TYPE.WATCH_GREETING);
			transform.FindChild("ModifyIntro").gameObject.SetActive(type == INIT_TYPE.MODIFY_INTRO);

			if (type == INIT_TYPE.MEMBER_INFO)
			{
				var member = SelfInfo.Instance.GuildInfo.GetMember(usn);

				memberInfo.FindChild("Name").GetComponent<UILabel>().text = member.Nick;
				memberInfo.FindChild("RankValue").GetComponent<UILabel>().text = member.Level.ToString();
				// Status NORMAL selects string 76 after the label text; any other status selects
				// string 77.
				memberInfo.FindChild("BtnHelper/Label").GetComponent<UILabel>().text = Util.StringFormat(_Lang.Str(75), " ", (member.Status == Guild.EMEMBER_STATUS.NORMAL) ? _Lang.Str(76) : _Lang.Str(77));
			}
			else if(type == INIT_TYPE.WATCH_GREETING)
			{
				var nick = string.Empty;
				var level = string.Empty;
				var playTimeReward = Util.StringFormat(_Lang.Str(753), ": ");
				var greeting = string.Empty;

				if (other)
				{
					var visitGuild = SelfInfo.Instance.GuildInfo.VisitGuildInfo.Value;
					// Indexes MemberDic directly, so usn must be a key of the visited guild.
					var visitMember = visitGuild.MemberDic[usn];

					nick = visitMember.Nick;
					level = visitMember.Level.ToString();
					// No play time is shown for a member of another guild.
					playTimeReward = string.Empty;
                    greeting = string.IsNullOrEmpty(visitMember.Greeting) ? "[A59682]" + _Lang.Str(813) : visitMember.Greeting;
				}
				else
				{
					var attendanceTime = ServerTime.Now;

					// A usn of 0 stands for the local player, whose data comes from UserInfo and
					// MyMemberInfo.
					if (usn == 0ul)
					{
						nick = SelfInfo.Instance.UserInfo.Nick;
						level = SelfInfo.Instance.UserInfo.Lv.ToString();
						attendanceTime = SelfInfo.Instance.GuildInfo.MyMemberInfo.AttendanceTime;
						greeting = SelfInfo.Instance.GuildInfo.MyMemberInfo.Greeting;
					}
					else
					{
						var member = SelfInfo.Instance.GuildInfo.GetMember(usn);

						nick = member.Nick;
						level = member.Level.ToString();
						attendanceTime = member.AttendanceTime;
						greeting = member.Greeting;
					}

					// Play time shows only for an attendance dated today. Attending at 09:15 and
					// viewing at 11:40 gives "02" hours and "25" minutes.
					if (ServerTime.Now.Date == attendanceTime.Date)
					{
						TimeSpan interval = ServerTime.Now - attendanceTime;
						playTimeReward = Util.StringFormat(playTimeReward, interval.Hours.ToString("00"), _Lang.Str(69), " ", interval.Minutes.ToString("00"), _Lang.Str(210));
					}
					else
					{
						// On other days the time shows "-". The greeting is replaced by default
						// string 813 with its color prefix, even if the member wrote one.
						playTimeReward = Util.StringFormat(playTimeReward, "-");
						greeting = Util.StringFormat("[A59682]", _Lang.Str(813));
					}
				}
				
				watchGreeting.FindChild("Name").GetComponent<UILabel>().text = nick;
				watchGreeting.FindChild("RankValue").GetComponent<UILabel>().text = level;
				watchGreeting.FindChild("PlayTimeText").GetComponent<UILabel>().text = playTimeReward;
				watchGreeting.FindChild("GreetingMessage").GetComponent<UILabel>().text = greeting;
			}
		}

		public enum INIT_TYPE
		{
			MEMBER_INFO = 0,
			WRITE_GREETING,
			WATCH_GREETING,
			MODIFY_INTRO
		}
	}
}
