/*
 * Shows a guild's name, intro, leader and member rows, either from the player's own guild data or,
 * after a guild/visitGuild request, from the visited guild's data stored in SelfInfo. OpenView and
 * OnVisitGuildResponse set _isOther before calling ShowGuild, which rebuilds every member row from
 * scratch. Each later change therefore only updates SelfInfo and calls ShowGuild again. Clicks on
 * rows and buttons go through OpenGuildPopup, which records the chosen usn in _selectedUsn before
 * opening RenewalGuildPopup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELNERIO
{
	/// <summary>
	/// The guild screen (ViewNo.kGuildView): the player's guild (OpenView) or another guild by its GSN
	/// (OpenOtherGuild), with its name, intro, leader and members. A member's row shows the member's
	/// greeting, or to the player's guild's leader the member's popup (banish, leader transfer,
	/// helper); the player writes the player's own greeting, and the leader the guild's intro
	/// (RenewalGuildPopup, which tells this view what was done).
	/// </summary>
	public class GuildView : ContentsViewBase
	{
		private enum PART
		{
			NAME = 1,
			INTRO = 2,
			LEADER = 3,
			MEMBER_COUNT = 4,
			MEMBERS = 5,
			GREETING = 6,
			MODIFY_INTRO = 7,
		}

		/// <summary>
		/// The guild shown is another than the player's.
		/// </summary>
		private bool _isOther;
		/// <summary>
		/// Member usn last passed to OpenGuildPopup; Transfer reads it as the new leader, so it
		/// must still hold that member when the popup's answer arrives.
		/// </summary>
		private ulong _selectedUsn;

		protected override void OnInitialize()
		{
			EventDelegate.Add(GetPart<UIButton>(PART.GREETING).onClick, () => OpenGuildPopup(GuildPopup.INIT_TYPE.WRITE_GREETING, 0));
			EventDelegate.Add(GetPart<UIButton>(PART.MODIFY_INTRO).onClick, OnModifyIntroClick);
		}

		public override void OpenView()
		{
			// Cleared before ShowGuild, so a view last used for a visited guild shows the player's
			// own guild again.
			_isOther = false;
			base.OpenView();
			ShowGuild();
		}

		public void OpenOtherGuild(ulong gsn)
		{
			HTTPRequest req = new HTTPRequest("guild/visitGuild");
			req.EncodeUInt64("GSN", gsn);
			NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnVisitGuildResponse);
		}

		private void OnVisitGuildResponse(HTTPResponse res, params object[] param)
		{
			// An empty array means no guild was found: the view is not opened and _isOther keeps
			// its old value.
			if (res.DecodeArrCnt() == 0)
			{
				MessagePopup.OK(DGWMsg.CANNOT_SEARCH_GUILD, _Lang.Str(55));
				return;
			}
			// Stored before ShowGuild, which reads VisitGuildInfo.Value.
			SelfInfo.Instance.GuildInfo.SetVisitGuildData(res);
			_isOther = true;
			base.OpenView();
			ShowGuild();
		}

		private void ShowGuild()
		{
			Guild guild = SelfInfo.Instance.GuildInfo;
			Transform members = GetPart<Transform>(PART.MEMBERS);
			// Destroy is deferred to the end of the frame, so each row is also deactivated at
			// once, before the new rows are added and the grid is repositioned.
			foreach (Transform row in members)
			{
				row.gameObject.SetActive(false);
				Destroy(row.gameObject);
			}
			// The greeting and intro buttons show only on the player's own guild, and only when
			// the player is in one.
			GetPart<GameObject>(PART.GREETING).SetActive(!_isOther && guild.HasGuild);
			GetPart<GameObject>(PART.MODIFY_INTRO).SetActive(!_isOther && guild.HasGuild);

			if (_isOther)
			{
				Guild.VisitGuild other = guild.VisitGuildInfo.Value;
				ShowInfo(other.Name, other.Intro, other.LeaderName, other.MemberDic.Count);
				foreach (KeyValuePair<ulong, Guild.VisitGuild.Member> pair in other.MemberDic)
					AddMember(members, pair.Key, pair.Value.Nick, pair.Value.Level, pair.Value.Status);
			}
			else if (!guild.HasGuild)
			{
				// Without a guild, the name label carries the not-joined message and the member
				// list stays empty.
				ShowInfo(MELNERIOError.Msg(MELNERIOError.CODE.GUILD_NOT_JOINED), string.Empty, string.Empty, 0);
			}
			else
			{
				ShowInfo(guild.Info.Name, guild.Info.Intro, guild.Info.LeaderName, guild.MemberCount);
				// The player's own row is usn 0, as GuildPopup reads it.
				AddMember(members, 0, SelfInfo.Instance.UserInfo.Nick, SelfInfo.Instance.UserInfo.Lv, guild.MyMemberInfo.Status);
				foreach (KeyValuePair<ulong, Guild.Member> pair in guild.MemberDic)
					AddMember(members, pair.Key, pair.Value.Nick, pair.Value.Level, pair.Value.Status);
			}
			members.GetComponent<UIGrid>().Reposition();
		}

		private void ShowInfo(string name, string intro, string leader, int memberCount)
		{
			GetPart<UILabel>(PART.NAME).text = name;
			GetPart<UILabel>(PART.INTRO).text = intro;
			GetPart<UILabel>(PART.LEADER).text = leader;
			GetPart<UILabel>(PART.MEMBER_COUNT).text = memberCount.ToString();
		}

		private void AddMember(Transform members, ulong usn, string nick, int level, Guild.EMEMBER_STATUS status)
		{
			GameObject row = ResourceLoader.CreatePrefab("Prefab/GuildMemberItem", members);
			row.name = nick;
			row.transform.FindChild("Nick").GetComponent<UILabel>().text = nick;
			row.transform.FindChild("Level").GetComponent<UILabel>().text = level.ToString();
			row.transform.FindChild("Status").GetComponent<UILabel>().text = status.ToString();
			EventDelegate.Add(row.GetComponent<UIButton>().onClick, () => OnMemberClick(usn));
		}

		private void OnMemberClick(ulong usn)
		{
			bool isLeader = !_isOther && SelfInfo.Instance.GuildInfo.MyMemberInfo.Status == Guild.EMEMBER_STATUS.LEADER;
			// Only the own guild's leader clicking another member gets the member popup. A leader
			// clicking the own row (usn 0), or anyone else clicking any row, gets WATCH_GREETING.
			OpenGuildPopup(usn != 0 && isLeader ? GuildPopup.INIT_TYPE.MEMBER_INFO : GuildPopup.INIT_TYPE.WATCH_GREETING, usn);
		}

		private void OnModifyIntroClick()
		{
			// The button shows for every member of the own guild, so the leader check is made
			// here.
			if (SelfInfo.Instance.GuildInfo.MyMemberInfo.Status != Guild.EMEMBER_STATUS.LEADER)
			{
				MessagePopup.OK(MELNERIOError.Msg(MELNERIOError.CODE.GUILD_LEADER_ONLY), _Lang.Str(55));
				return;
			}
			OpenGuildPopup(GuildPopup.INIT_TYPE.MODIFY_INTRO, 0);
		}

		private void OpenGuildPopup(GuildPopup.INIT_TYPE type, ulong usn)
		{
			_selectedUsn = usn;
			RenewalGuildPopup popup = PopupBase.GetPopup<RenewalGuildPopup>(PopupUINo.kGuildPopup);
			// The popup gets this view's GameObject, the usn (0 for the own row, the intro or the
			// greeting) and whether the guild is another's.
			popup.Initialize(type, gameObject, usn, _isOther);
			popup.OpenDefaultPopup();
		}

		// What RenewalGuildPopup tells when the server has done what was asked.
		private void DeportMember(ulong usn)
		{
			// The member is dropped from the local data first, so the rebuild leaves out that row.
			SelfInfo.Instance.GuildInfo.DeleteMember(usn);
			ShowGuild();
		}

		private void Transfer()
		{
			Guild guild = SelfInfo.Instance.GuildInfo;
			guild.Transfer(_selectedUsn, Guild.EMEMBER_STATUS.NORMAL);
			// The leader label comes from the member chosen in OpenGuildPopup.
			guild.Info.LeaderName = guild.GetMember(_selectedUsn).Nick;
			ShowGuild();
		}

		private void SetHelper(ulong usn)
		{
			// The usn is not used; the rows are rebuilt from the current guild data.
			ShowGuild();
		}

		private void UnsetHelper(ulong usn)
		{
			ShowGuild();
		}

		private void EndGreeting(object[] param)
		{
			ShowGuild();
		}

		private void ModifiedIntro()
		{
			ShowGuild();
		}
	}
}
